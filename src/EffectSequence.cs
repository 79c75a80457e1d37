/*
 * Runs effects one after another; when the current one finishes, the next is initialised at once
 * so it starts from the state the previous one left.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectSequence : IEffect {

	private List<IEffect> effects;
	private int currentEffect;
	
	public EffectSequence(params IEffect[] effectList) {
		effects = new List<IEffect>();
		effects.AddRange(effectList);
	}
	
	/// <summary>
	/// Requires at least one effect; later children are initialised only as they become current.
	/// </summary>
	public override void Init() {
		effects[0].Init();
	}

	public override bool Update() {
		if(effects[currentEffect].Update()) {
			++currentEffect;
			if(currentEffect==effects.Count) {
				return true;
			} 
			effects[currentEffect].Init();
		}
		return false;
	}
	
	#region Static helpers
	/// <summary>
	/// Scales to 1.1 over 0.2s, to 0.95 over 0.05s, then settles at 1 over 0.05s before the
	/// callback.
	/// </summary>
	public static EffectSequence CreatePopUp<T>(T target, EffectCallback callback = null) where T : DisplayObject {
		return new EffectSequence(new ScaleEffect<T>(target, new Vector2(1.1f, 1.1f),  0.2f), new ScaleEffect<T>(target, new Vector2(0.95f, 0.95f),  0.05f), new ScaleEffect<T>(target, Vector2.one,  0.05f, callback));
	}
	
	/// <summary>
	/// Grows to 1.1 over 0.05s, then shrinks to 0.001 over 0.2s.
	/// </summary>
	public static EffectSequence CreatePopDown<T>(T target, EffectCallback callback = null) where T : DisplayObject {
		return new EffectSequence(new ScaleEffect<T>(target, new Vector2(1.1f, 1.1f),  0.05f), new ScaleEffect<T>(target, new Vector2(0.001f, 0.001f),  0.2f, callback));
	}
	#endregion
}
