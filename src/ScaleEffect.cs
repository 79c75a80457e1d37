/*
 * Scales a target linearly to a fixed scale over effectTime seconds, starting from its scale at
 * Init, then runs the optional callback.
 */
using UnityEngine;

public class ScaleEffect<T> : IEffect where T : DisplayObject {
	private T target;
	
	private Vector2 startValue;
	private Vector2 targetValue;
	
	private float timePassed;
	private float effectTime;
	private EffectCallback callback;

	public ScaleEffect(T target, Vector2 targetValue, float effectTime, EffectCallback callback = null) {
		this.target = target;
		startValue = target.Scale;
		this.targetValue = targetValue;
		this.effectTime = effectTime;
		this.callback = callback;
	}
	
	public override void Init() {
		// Replaces the start captured in the constructor, so scale changes made before the effect
		// starts are picked up.
		startValue = target.Scale;
	}

	public override bool Update() {
		timePassed += Time.deltaTime;
		
		// Example: from 1 to 1.1 over 0.2s, at 0.1s the factor is 0.5 and the scale is 1.05 on
		// both axes.
		float animFactor = (timePassed/effectTime);
		animFactor = Mathf.Clamp01(animFactor);
		
		target.Scale = Vector2.Lerp(startValue, targetValue, animFactor);
		
		if(timePassed >= effectTime) {
			if(callback != null) {
				callback.Invoke();
			}
			return true;
		}
		return false;
	}
}
