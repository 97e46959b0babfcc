using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions on the main thread in its Update. The object is made on first use and kept
/// across scenes.
/// </summary>
public class Loom : MonoBehaviour {

	private static Loom current;
	private List<Action> queue = new List<Action>();

	public static void QueueOnMainThread(Action action)
	{
		if(current == null)
		{
			current = new GameObject("Loom").AddComponent<Loom>();
		}

		lock(current.queue)
		{
			current.queue.Add(action);
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		Action[] actions;
		lock(queue)
		{
			actions = queue.ToArray();
			queue.Clear();
		}

		for(int i=0; i<actions.Length; i++)
		{
			actions[i]();
		}
	}
}
