/*
 * Singleton component that runs effects in LateUpdate; AddEffect only queues, and the queue is
 * moved in and initialised at the next LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour {

	private static EffectManager instance;
	public static EffectManager Instance {
		get { return instance; }
	}
	
	private List<IEffect> effectList;
	private List<IEffect> effectQueue;
	
	void Awake() {
		instance = this;
		effectList = new List<IEffect>();
		effectQueue = new List<IEffect>();
	}
	
	public void AddEffect(IEffect effect) {
		effectQueue.Add(effect);
	}

	public void Clear() {
		effectQueue.Clear();
		effectList.Clear();
	}

	/// <summary>
	/// Inserting at index 0 together with the backward loop means older effects update first, then
	/// newer ones in queue order.
	/// </summary>
	void FlushQueue() {
		for (int i = 0; i < effectQueue.Count; ++i) {
			effectList.Insert(0, effectQueue[i]);
			effectQueue[i].Init();
		}
		effectQueue.Clear();
	}

	void LateUpdate() {
		FlushQueue();

		// Iterating backwards lets RemoveAt drop finished effects without skipping the next one.
		for (int i = effectList.Count - 1; i >= 0; --i) {
			if (effectList[i].Update()) 
				effectList.RemoveAt(i);
		}
	}
}
