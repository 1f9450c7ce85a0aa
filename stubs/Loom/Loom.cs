// Replacement of the Loom threading helper: RunAsync runs work on a worker thread, and
// QueueOnMainThread keeps an action for the main thread, where the Loom object's Update runs it
// on the next frame.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private static Loom _current;
    private static bool _initialized;
    private static readonly object _lock = new object();
    private static readonly List<Action> _actions = new List<Action>();
    private readonly List<Action> _currentActions = new List<Action>();

    void Awake()
    {
        _current = this;
        _initialized = true;
    }

    void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
            _initialized = false;
        }
    }

    // Creates the Loom object that drains the queue; only from the main thread.
    private static void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        GameObject go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        _current = go.AddComponent<Loom>();
    }

    /// <summary>Queues action to run on the main thread during the next frame's Update.</summary>
    public static void QueueOnMainThread(Action action)
    {
        if (!_initialized && !Thread.CurrentThread.IsThreadPoolThread)
        {
            Initialize();
        }
        lock (_lock)
        {
            _actions.Add(action);
        }
    }

    /// <summary>Runs action on a worker thread; returns at once.</summary>
    public static void RunAsync(Action action)
    {
        Initialize();
        ThreadPool.QueueUserWorkItem(RunAction, action);
    }

    private static void RunAction(object action)
    {
        try
        {
            ((Action)action)();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void Update()
    {
        lock (_lock)
        {
            _currentActions.Clear();
            _currentActions.AddRange(_actions);
            _actions.Clear();
        }
        foreach (Action a in _currentActions)
        {
            a();
        }
    }
}
