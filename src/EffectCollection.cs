/*
 * Runs several effects in parallel, initialising and updating all of them together.
 */
using System.Collections.Generic;

public class EffectCollection : IEffect {

	private List<IEffect> effects;
	
	public EffectCollection(params IEffect[] effectList) {
		effects = new List<IEffect>();
		effects.AddRange(effectList);
	}

	public override void Init() {
		foreach(IEffect effect in effects) {
			effect.Init();
		}
	}

	/// <summary>
	/// Finished children are still updated on every pass; the collection is done only when all
	/// return true together, or at once if empty.
	/// </summary>
	public override bool Update() {
		int finishedCount = 0;
		for (int i = 0; i < effects.Count; ++i) {
			if (effects[i].Update()) 
				++finishedCount;
		}
		return finishedCount == effects.Count;
	}
}
