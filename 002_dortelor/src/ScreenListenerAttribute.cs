using System;

/// <summary>
/// Marks a component that hears the screen events it names from the UIScreen above it: each
/// event reaches the component's public method of the event's name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class ScreenListenerAttribute : Attribute
{
	public ScreenListenerEvent Events { get; private set; }

	public ScreenListenerAttribute(ScreenListenerEvent events)
	{
		Events = events;
	}
}
