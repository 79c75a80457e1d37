/*
 * Does nothing for waitTime seconds, then runs the optional callback and reports done.
 */
using UnityEngine;

public class WaitEffect : IEffect {

	private float timePassed;
	private float effectTime;
	private EffectCallback callback;

	public WaitEffect(float waitTime, EffectCallback callback = null) {
		effectTime = waitTime;
		this.callback = callback;
	}
	
	public override void Init() {
	}

	public override bool Update() {
		timePassed += Time.deltaTime;
		// A zero or negative waitTime finishes on the first Update.
		if(timePassed>=effectTime) {
			if(callback != null) {
				callback.Invoke();
			}
			return true;
		} 
		return false;
	}
}
