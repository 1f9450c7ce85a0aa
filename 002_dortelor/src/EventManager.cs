using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus. Listeners register per event type and are called with the event and the
/// target given to Raise; a listener added or removed while an event is raised takes effect from
/// the next Raise.
/// </summary>
public static class EventManager
{
	/// <summary>
	/// Base of every event sent through the bus.
	/// </summary>
	public class BaseEvent
	{
	}

	/// <summary>
	/// Returned by AddListener; Remove unregisters that one listener.
	/// </summary>
	public class EventListenerHandle
	{
		private readonly Type _eventType;
		private readonly Delegate _listener;

		internal EventListenerHandle(Type eventType, Delegate listener)
		{
			_eventType = eventType;
			_listener = listener;
		}

		public void Remove()
		{
			EventManager.Remove(_eventType, _listener);
		}
	}

	private class Entry
	{
		public Delegate listener;
		public Action<BaseEvent, object> invoke;
	}

	private static Dictionary<Type, List<Entry>> _listeners = new Dictionary<Type, List<Entry>>();

	public static EventListenerHandle AddListener<T>(Action<T, object> listener) where T : BaseEvent
	{
		List<Entry> list;
		if (!_listeners.TryGetValue(typeof(T), out list))
		{
			list = new List<Entry>();
			_listeners[typeof(T)] = list;
		}
		list.Add(new Entry { listener = listener, invoke = (evt, target) => listener((T)evt, target) });

		return new EventListenerHandle(typeof(T), listener);
	}

	public static void RemoveListener<T>(Action<T, object> listener) where T : BaseEvent
	{
		Remove(typeof(T), listener);
	}

	private static void Remove(Type eventType, Delegate listener)
	{
		List<Entry> list;
		if (_listeners.TryGetValue(eventType, out list))
		{
			int index = list.FindIndex(e => e.listener.Equals(listener));
			if (index >= 0)
				list.RemoveAt(index);
		}
	}

	/// <summary>
	/// Calls every listener registered for the event's type, in the order they were added.
	/// </summary>
	public static void Raise(BaseEvent evt, object target = null)
	{
		List<Entry> list;
		if (evt == null || !_listeners.TryGetValue(evt.GetType(), out list))
			return;

		foreach (Entry entry in list.ToArray())
		{
			entry.invoke(evt, target);
		}
	}
}
