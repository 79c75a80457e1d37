/*
 * Plays looping music through two audio sources that crossfade into each other, a looping ambient
 * track, and one-shot effects on a pool of four sources. PlayMusic loads the clip into the idle
 * music source and starts FadeMusic, which swaps currentSource once the fade ends. ToggleMusic
 * calls PlayMusic again near each clip's end to switch tracks. The enabled setting is read from
 * PlayerPrefs in Awake and written back whenever SoundEnabled is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	
    public bool soundEnabled;
	
	private const int NUM_EFFECT_SOURCES = 4;
	
	private static SoundManager instance;
	
	private Dictionary<string, AudioClip> sounds;
	private Dictionary<string, AudioClip> effects;
	
	private AudioSource[] sources;
	private AudioSource ambientSource;
	private AudioSource[] effectSources;
	
	private float[] effectStartTimes;
	
	private int currentSource;
	
	private string currentMusic;
	
	private IEnumerator toggleMusic;
	
	void Awake(){
		
		Load();
		
		instance = this;
		
		sounds = new Dictionary<string, AudioClip>();
		effects = new Dictionary<string, AudioClip>();
		
		sources = new AudioSource[2];
		sources[0] = gameObject.AddComponent<AudioSource>();
		sources[1] = gameObject.AddComponent<AudioSource>();
		
		ambientSource = gameObject.AddComponent<AudioSource>();
		
		effectSources = new AudioSource[NUM_EFFECT_SOURCES];
		for(int i = 0; i < NUM_EFFECT_SOURCES; ++i){
			effectSources[i] = gameObject.AddComponent<AudioSource>();
			effectSources[i].loop = false;
		}
		effectStartTimes = new float[NUM_EFFECT_SOURCES];
		
		sources[0].loop = sources[1].loop = true;
		// Only sources[0] is heard at first; since currentSource starts at 0, the second source is
		// the first to receive an incoming track.
		sources[1].volume = 0f;
		
		ambientSource.loop = true;
	}
	
	public bool SoundEnabled {
		set {
			soundEnabled = value;
			
			if(soundEnabled){
				// A null clip means no music has started yet, for example when PlayMusic ran while
				// sound was off and only stored currentMusic.
				if(sources[currentSource].clip == null){
					PlayMusic(currentMusic, 2f);
				} else {
					sources[currentSource].Play();
				}
				ambientSource.Play();
			} else {
				// Both music sources are paused, since a crossfade may be playing the incoming one.
				sources[0].Pause();
				sources[1].Pause();
				ambientSource.Pause();
			}
			
	        Save();
	    }
	}
	
	public static SoundManager Instance {
		get { return instance; }
	}
	
	public void PlayMusic(string sound, float fadeSpeed){
		
		// A new track ends any alternating music, ToggleMusic's own calls included.
		if(toggleMusic != null){
			StopCoroutine(toggleMusic);
		}
		
		if(!soundEnabled){
			currentMusic = sound;
			
			return;
		}
		
		if(!sounds.ContainsKey(sound)){
			sounds.Add(sound, (AudioClip)Resources.Load("Music/" + sound));
		}
		
		// The clip goes to the source that is not current; it starts silent and FadeMusic raises
		// it while lowering the current one.
		sources[currentSource == 0 ? 1 : 0].clip = sounds[sound];
		
		sources[currentSource == 0 ? 1 : 0].Play();
		sources[currentSource].volume = 1f;
		sources[currentSource == 0 ? 1 : 0].volume = 0f;
		
		// Started by name so this string form of StopCoroutine can end a fade that is still
		// running.
		StopCoroutine("FadeMusic");
		StartCoroutine("FadeMusic", fadeSpeed);
	}
	
	public void PlayToggleMusic(string firstSound, string secondSound, float toggleTime, float startFade = .5f){
		if(!soundEnabled){
			return;
		}
		
		PlayMusic(firstSound, startFade);
		
		StartCoroutine(toggleMusic = ToggleMusic(firstSound, secondSound, toggleTime));
	}
	
	public void PlayAmbientSound(string sound){
		if(!soundEnabled){
			return;
		}
		
		ambientSource.clip = (AudioClip)Resources.Load("Music/" + sound);
		ambientSource.Play();
	}
	
	public void PlaySound(string effect){
		
		if(!soundEnabled){
			return;
		}
		
		if(!effects.ContainsKey(effect)){
			effects.Add(effect, (AudioClip)Resources.Load("SoundEffects/" + effect));
		}
		
		for(int i = 0; i < effectSources.Length; ++i){
			if(effectSources[i].isPlaying){
				continue;
			}
			
			effectSources[i].clip = effects[effect];
			effectSources[i].Play();
			
			effectStartTimes[i] = Time.realtimeSinceStartup;
			
			return;
		}
		
		// Every source is busy, so the one started earliest is replaced: start times 3.0, 1.2, 2.5
		// and 4.1 pick index 1.
		int oldestIndex = 0;
		float oldestStart = effectStartTimes[0];
		for(int i = 1; i < effectStartTimes.Length; ++i){
			if(effectStartTimes[i] < oldestStart){
				oldestStart = effectStartTimes[i];
				oldestIndex = i;
			}
		}
		
		effectSources[oldestIndex].clip = effects[effect];
		effectSources[oldestIndex].Play();
		
		effectStartTimes[oldestIndex] = Time.realtimeSinceStartup;
	}
	
	private IEnumerator ToggleMusic(string firstSound, string secondSound, float toggleTime){
		// The body runs up to here as soon as it starts, while currentSource still names the
		// outgoing source. The wait is therefore the just-started clip's length minus toggleTime,
		// and the next crossfade begins toggleTime seconds before that clip ends.
		yield return new WaitForSeconds(sources[currentSource == 0 ? 1 : 0].clip.length - toggleTime);
		
		// Picks firstSound when currentSource is 0, else secondSound; a fade speed of 1/toggleTime
		// moves volume by 1 over toggleTime seconds, e.g. 0.5 per second for a 2 s toggle.
		PlayMusic(currentSource == 0 ? firstSound : secondSound, 1f / toggleTime);
		
		StartCoroutine(toggleMusic = ToggleMusic(firstSound, secondSound, toggleTime));
	}
	
	private IEnumerator FadeMusic(float fadeSpeed){
		while(sources[currentSource].volume > 0f){
			sources[currentSource].volume -= Time.deltaTime * fadeSpeed;
			sources[currentSource == 0 ? 1 : 0].volume += Time.deltaTime * fadeSpeed;
			yield return 0;
		}
		sources[currentSource].volume = 0f;
		
		currentSource = (currentSource == 0) ? 1 : 0;
		sources[currentSource].volume = 1f;
	}
	
	private void Save(){
		PlayerPrefs.SetInt("sound", soundEnabled ? 1 : 0);
	}
	
	private void Load(){
		soundEnabled = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetInt("sound") == 1 : true;
	}
}
