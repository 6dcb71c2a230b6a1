// Part of the stand-ins for outside SDKs (not their code): runs their callbacks on a later frame,
// the way the native SDKs answer on Unity's main thread after a call returns.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StandInRunner : MonoBehaviour
{
	static StandInRunner instance;
	readonly Queue<Action> pending = new Queue<Action>();

	/// <summary>Queues the callback for the next frame's Update.</summary>
	public static void Later(Action callback)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("StandInRunner");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<StandInRunner>();
		}
		instance.pending.Enqueue(callback);
	}

	void Update()
	{
		int count = pending.Count;
		for (int i = 0; i < count; i++)
		{
			pending.Dequeue()();
		}
	}
}
