/*
 * Fades a target's alpha linearly to a fixed value over effectTime seconds, keeping RGB, then runs
 * the optional callback.
 */
using UnityEngine;

public class FadeEffect<T> : IEffect where T : DisplayObject{
	private T target;
	
	private float startAlpha;
	private float targetAlpha;
	
	private float timePassed;
	private float effectTime;
	private EffectCallback callback;

	public FadeEffect(T target, float targetValue, float effectTime, EffectCallback callback = null) {
		this.target = target;
		startAlpha = target.Colour.a;
		targetAlpha = targetValue;
		this.effectTime = effectTime;
		this.callback = callback;
	}
	
	/// <summary>
	/// Re-reading alpha here lets a sequence continue from whatever the previous effect left.
	/// </summary>
	public override void Init() {
		startAlpha = target.Colour.a;
	}

	public override bool Update() {
		timePassed += Time.deltaTime;
		
		// Example: 0.3s into a 0.5s fade from 1 to 0 gives a factor of 0.6 and alpha 0.4.
		float animFactor = timePassed/effectTime;
		animFactor = Mathf.Clamp01(animFactor);
		
		target.Colour = new Color(target.Colour.r, target.Colour.g, target.Colour.b, Mathf.Lerp(startAlpha, targetAlpha, animFactor));
		
		if(timePassed >= effectTime) {
			if(callback != null) {
				callback.Invoke();
			}
			return true;
		}
		return false;
	}
}
