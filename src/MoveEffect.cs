/*
 * Moves a target's Position linearly to a fixed point over effectTime seconds, starting from where
 * it is at Init, then runs the optional callback.
 */
using UnityEngine;

public class MoveEffect<T> : IEffect where T : DisplayObject{
	private T target;
	
	private Vector2 startValue;
	private Vector2 targetValue;
	
	private float timePassed;
	private float effectTime;
	private EffectCallback callback;

	public MoveEffect(T target, Vector2 targetValue, float effectTime, EffectCallback callback = null) {
		this.target = target;
		startValue = target.Position;
		this.targetValue = targetValue;
		this.effectTime = effectTime;
		this.callback = callback;
	}
	
	public override void Init() {
		// Replaces the start captured in the constructor, so moves made before the effect starts
		// are picked up.
		startValue = target.Position;
	}

	public override bool Update() {
		timePassed += Time.deltaTime;
		
		float animFactor = (timePassed/effectTime);
		// Clamping makes the last frame, which usually passes effectTime, land exactly on
		// targetValue.
		animFactor = Mathf.Clamp01(animFactor);
		
		target.Position = Vector2.Lerp(startValue, targetValue, animFactor);
		
		if(timePassed >= effectTime) {
			if(callback != null) {
				callback.Invoke();
			}
			return true;
		}
		
		return false;
	}
}
