/*
 * Switches between cached screen objects with a fade through black, and drives the active screen's
 * per-frame Update and OnGUI Render. EnterScreen starts the FadeScreen coroutine. That coroutine
 * leaves the old screen once fadeTimer reaches zero, activates the new one, runs the caller's
 * callback, then fades back up. Meanwhile the fading flag keeps Update from reaching the screen.
 * ShakeScreen fills the shared shake fields, which OnGUI turns into an offset of the GUI matrix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour {
	
	private static ScreenManager instance;
	
	public delegate void EnterScreenCallback();
	private EnterScreenCallback callback;
	
	private Texture2D screenSide;
	private const float FADE_SPEED = 2f;
	private Dictionary<int, BaseScreen> screens;
	private BaseScreen activeScreen;
	private float fadeTimer;
	
	private float shakeTimer;
	private float shakeIntensity;
	private float shakeSpeed;
	private IEnumerator shaking;
	
	private bool fading;
	
	void Awake(){
		instance = this;
		
		screenSide = new Texture2D(1, 1);
		screenSide.SetPixel(0, 0, Color.black);
		screenSide.Apply();
		
		screens = new Dictionary<int, BaseScreen>();
	}
	
	public static ScreenManager Instance {
		get { return instance; }
	}
	
	public BaseScreen CurrentScreen { get { return activeScreen; } }
	
	/// <summary>
	/// Keeps one instance per screen type, created on first request, so a later EnterScreen of the
	/// same type reuses the object returned here.
	/// </summary>
	public T GetScreen<T>() where T : BaseScreen, new() {
        int hash = typeof(T).GetHashCode();
		
		if(!screens.ContainsKey(hash)){
			screens.Add(hash, new T());
		}
		return (T)screens[hash];
	}
	
	public T EnterScreen<T>(EnterScreenCallback callback = null) where T : BaseScreen, new(){
		this.callback = callback;
		
		int hash = typeof(T).GetHashCode();
		
		if(!screens.ContainsKey(hash)){
			screens.Add(hash, new T());
		}
		
		fading = true;
        StartCoroutine(FadeScreen(screens[hash]));
		return (T)screens[hash];
	}
	
	private IEnumerator FadeScreen(BaseScreen screen){
		
		if(activeScreen != null) {
			while(fadeTimer > 0f){
				// Frame time is capped at 1/30 s, so each frame moves the fade by at most 1/15; at
				// 60 fps a full fade takes about 0.5 s, and on slower frames it takes longer.
				fadeTimer -= Mathf.Min(Time.deltaTime, 1f / 30f) * FADE_SPEED;
				yield return 0;
			}
			activeScreen.Leave();
		}
		EffectManager.Instance.Clear();
		
		activeScreen = screen;
		activeScreen.Activate();
		
		// The callback runs after Activate, on the fresh screen but before it has faded in.
		if(callback != null){
			callback();
		}
		
		while(fadeTimer < 1f){
			fadeTimer = Mathf.Clamp01(fadeTimer + Mathf.Min(Time.deltaTime, 1f / 30f) * FADE_SPEED);
			yield return 0;
		}
		
		activeScreen.FadedIn();
		
		fading = false;
	}
	
	public void ShakeScreen(float time, float intensity = 1f, float speed = 100f){
		// A new shake replaces one still running, so only one coroutine counts the timer down.
		if(shaking != null){
			StopCoroutine(shaking);
		}
		StartCoroutine(shaking = ScreenShaking(time, intensity, speed));
	}
	
	private IEnumerator ScreenShaking(float time, float intensity, float speed){
		shakeTimer = time;
		shakeIntensity = intensity;
		shakeSpeed = speed;
		
		// Each call overwrites the shared shake fields; ShakeScreen has stopped the earlier shake.
		while((shakeTimer -= Time.deltaTime) > 0){
			yield return 0;
		}
		
		shakeTimer = shakeIntensity = shakeSpeed = 0;
	}
	
	private void OnGUI(){
		
		Screen.Matrix = Screen.DEFAULT_MATRIX * Matrix4x4.TRS(new Vector3(Mathf.Sin(shakeTimer * shakeSpeed), Mathf.Sin(shakeTimer * shakeSpeed), 0) * shakeIntensity, Quaternion.identity, Vector3.one);
		
		// Darkens by tint, not transparency: fadeTimer 0.5 gives grey (0.5, 0.5, 0.5) at full
		// alpha.
		Color fadeColor = Color.white * fadeTimer;
		fadeColor.a = 1f;
		
		GUI.color = fadeColor;
		GUI.skin.label.font = Screen.Instance.gameFont;
		
		activeScreen.Render();
		
		GUI.color = Color.white;
		
		Screen.Matrix = Matrix4x4.identity;
	}
	
	private void Update(){
		
		if(!fading){
			Screen.Matrix = Screen.DEFAULT_MATRIX;
		
			activeScreen.Update();
			
			Screen.Matrix = Matrix4x4.identity;
		}
	}
}
