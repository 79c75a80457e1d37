/*
 * Builds a sprite-name lookup from XML spritesheet descriptions under Resources/Spritesheets. The
 * lazy singleton's constructor runs LoadXML, so the first access to Instance parses every sheet,
 * and GetTextureInfo then reads the shared dictionary.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;

public class TextureManager {
	public class TextureInfo {
		public string texture;
		public Rect texRect;
	}

	private static TextureManager instance;
	Dictionary<string, TextureInfo> textureInfos;

	private TextureManager() {
		textureInfos = new Dictionary<string, TextureInfo>();
		LoadXML();
	}

	public static TextureManager Instance {
		get { // lazy singleton 
			return instance ?? (instance = new TextureManager());
		}
	}

	/// <summary>
	/// Calling this again re-reads every sheet and overwrites matching names, but it keeps entries
	/// that are no longer present.
	/// </summary>
	public void LoadXML() {
		TextAsset [] textAssets = Resources.LoadAll<TextAsset> ("Spritesheets");

		foreach (TextAsset asset in textAssets) {
			string xmlText = asset.text;
			XmlReader reader = XmlReader.Create(new StringReader(xmlText));
			var root = XDocument.Load(reader);
			// The sheet path is imagePath with ".png" removed, so "ui/icons.png" becomes
			// "ui/icons".
			var texture = root.Root.Attribute("imagePath").Value.Replace(".png", string.Empty);
			var sprites = root.Root.Elements();
			foreach (var sprite in sprites) {
				TextureInfo info = new TextureInfo();
				info.texture = texture;
				// InvariantCulture makes "1.5" parse the same on every device locale.
				float x = float.Parse(sprite.Attribute("x").Value, CultureInfo.InvariantCulture);
				float y = float.Parse(sprite.Attribute("y").Value, CultureInfo.InvariantCulture);
				float width = float.Parse(sprite.Attribute("width").Value, CultureInfo.InvariantCulture);
				float height = float.Parse(sprite.Attribute("height").Value, CultureInfo.InvariantCulture);
				info.texRect = new Rect(x, y, width, height);
				var spriteName = sprite.Attribute("name").Value;
				// The indexer replaces an entry, so a name repeated in a later sheet wins instead
				// of throwing.
				textureInfos[spriteName] = info;
			}
		}
	}

	public TextureInfo GetTextureInfo(string name) {
		if (!textureInfos.ContainsKey (name)) {
			Debug.LogError (string.Format("Texture info not available: {0}", name));
			// Callers get null for an unknown name and must check for it.
			return null;
		}
		return textureInfos [name];
	}
	
	[Obsolete]
	public class TextureWrapper {
		public uint count;
		public Texture2D texture;

		public TextureWrapper(string name) {
			texture = (Texture2D) Resources.Load(name);
			texture.name = name;
		}
	}
}
