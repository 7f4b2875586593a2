using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls put off by game time or by frames, each kept under an owner so a mode or screen can run
/// or drop its own. A hidden object made on first use checks them once a frame.
/// </summary>
public class Delayed : MonoBehaviour
{
	class Entry
	{
		public Delegate key;
		public Action call;
		public string owner;
		public int frame = -1;
		public float time;
	}

	static List<Entry> entries = new List<Entry>();
	static Delayed runner;

	static void Queue(Delegate key, Action call, string owner, int frames, float seconds)
	{
		if (runner == null)
		{
			// No runner means a fresh scene: anything left belongs to the old one.
			entries.Clear();
			GameObject go = new GameObject("Delayed");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<Delayed>();
		}
		Entry e = new Entry();
		e.key = key;
		e.call = call;
		e.owner = owner;
		if (frames >= 0)
			e.frame = Time.frameCount + frames;
		else
			e.time = Time.time + seconds;
		entries.Add(e);
	}

	public static void Add(Action action, float delay, string owner)
	{
		Queue(action, action, owner, -1, delay);
	}

	public static void Add<T>(Action<T> action, T arg, float delay, string owner)
	{
		Queue(action, () => action(arg), owner, -1, delay);
	}

	public static void Add<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, float delay, string owner)
	{
		Queue(action, () => action(arg1, arg2), owner, -1, delay);
	}

	public static void Skip(Action action, int delay, string owner)
	{
		Queue(action, action, owner, delay, 0);
	}

	public static void Skip<T>(Action<T> action, T arg, int delay, string owner)
	{
		Queue(action, () => action(arg), owner, delay, 0);
	}

	public static void RemoveAll()
	{
		entries.Clear();
	}

	public static void RemoveAll(string owner)
	{
		entries.RemoveAll(e => e.owner == owner);
	}

	public static void RemoveAll(Action action)
	{
		entries.RemoveAll(e => Equals(e.key, action));
	}

	/// <summary>
	/// Runs the matching calls now, in the order they were added, and drops them from the queue.
	/// </summary>
	public static void RunAll(string owner)
	{
		Run(entries.FindAll(e => e.owner == owner));
	}

	public static void RunAll(Action<int> action)
	{
		RunKey(action);
	}

	public static void RunAll(Action<int, int> action)
	{
		RunKey(action);
	}

	static void RunKey(Delegate key)
	{
		Run(entries.FindAll(e => Equals(e.key, key)));
	}

	static void Run(List<Entry> due)
	{
		foreach (Entry e in due)
			entries.Remove(e);
		foreach (Entry e in due)
		{
			try
			{
				e.call();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}

	void Update()
	{
		Run(entries.FindAll(e => e.frame >= 0 ? Time.frameCount >= e.frame : Time.time >= e.time));
	}
}
