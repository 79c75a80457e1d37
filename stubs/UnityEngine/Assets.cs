// Stand-in for the Unity engine's asset API (Resources, TextAsset, Texture2D, Material, Font,
// AudioClip, AudioSource): only the members the game calls. Resources reads the Resources folder
// copied beside the build output; audio is printed, not played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Font : Object { }

    public class Material : Object
    {
        internal readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();
        public void SetColor(string property, Color color) { colours[property] = color; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        private float startTime = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>True from Play until the clip has run its length, or for good when it loops.</summary>
        public bool isPlaying {
            get { return clip != null && (loop ? startTime > float.NegativeInfinity : Time.realtimeSinceStartup < startTime + clip.length); }
        }

        public void Play() {
            if (clip == null) { return; }
            startTime = Time.realtimeSinceStartup;
            Console.Out.WriteLine("audio play " + clip.name);
        }

        public void Pause() {
            if (clip == null) { return; }
            startTime = float.NegativeInfinity;
            Console.Out.WriteLine("audio pause " + clip.name);
        }
    }

    /// <summary>
    /// Loads files from the Resources folder beside the build output by path without extension:
    /// .xml/.txt give a TextAsset, .png a Texture2D (size from the PNG header), .mat a Material,
    /// .wav an AudioClip (length from the WAV header); no file gives null. Each file is read once.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) {
            return Load<Object>(path);
        }

        /// <summary>The first file at the path, whatever its extension, whose asset is a T.</summary>
        public static T Load<T>(string path) where T : Object {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) { return null; }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .Select(LoadFile).OfType<T>().FirstOrDefault();
        }

        public static T[] LoadAll<T>(string folder) where T : Object {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) { return new T[0]; }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(LoadFile).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file) {
            if (!cache.TryGetValue(file, out Object asset)) { cache[file] = asset = Read(file); }
            return asset;
        }

        private static Object Read(string file) {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant()) {
                case ".xml":
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".png":
                    // Width and height are the big-endian ints at bytes 16 and 20 of the IHDR chunk.
                    byte[] png = File.ReadAllBytes(file);
                    return new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = name };
                case ".mat":
                    return new Material { name = name };
                case ".wav":
                    return new AudioClip { name = name, length = WavLength(File.ReadAllBytes(file)) };
            }
            return null;
        }

        private static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        /// <summary>Seconds of sound: the data chunk's size over the fmt chunk's byte rate.</summary>
        private static float WavLength(byte[] wav) {
            int byteRate = 0;
            for (int i = 12; i + 8 <= wav.Length;) {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int size = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt ") { byteRate = BitConverter.ToInt32(wav, i + 16); }
                if (id == "data" && byteRate > 0) { return (float)size / byteRate; }
                i += 8 + size + (size & 1);
            }
            return 0f;
        }
    }
}
