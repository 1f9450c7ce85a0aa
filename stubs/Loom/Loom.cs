// Stand-in for the Loom threading helper: runs work on a worker thread and runs the main-thread
// part on the next frame, from the Update of a hidden object.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Loom : MonoBehaviour
{
	private static Loom _current;
	private static readonly object _lock = new object();
	private static List<Action> _queued = new List<Action>();
	private List<Action> _running = new List<Action>();

	/// <summary>
	/// The object that runs the queued main-thread work, created on first use.
	/// </summary>
	public static Loom Current
	{
		get
		{
			if (_current == null)
			{
				var go = new GameObject("Loom");
				DontDestroyOnLoad(go);
				_current = go.AddComponent<Loom>();
			}
			return _current;
		}
	}

	/// <summary>
	/// Runs action on a worker thread; an exception is logged.
	/// </summary>
	public static void RunAsync(Action action)
	{
		var unused = Current;
		Task.Run(() =>
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		});
	}

	/// <summary>
	/// Queues action to run on the main thread in the next Update.
	/// </summary>
	public static void QueueOnMainThread(Action action)
	{
		lock (_lock)
		{
			_queued.Add(action);
		}
	}

	void Update()
	{
		lock (_lock)
		{
			_running.Clear();
			_running.AddRange(_queued);
			_queued.Clear();
		}

		foreach (var action in _running)
		{
			action();
		}
	}

	void OnDestroy()
	{
		if (_current == this)
			_current = null;
	}
}
