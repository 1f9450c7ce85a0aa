/*
 * Screen lifecycle events as bit flags stored in a short, so values can be combined with bitwise
 * OR.
 */
using System;

[Flags]
public enum ScreenListenerEvent : short
{
	OnFirstTimeInitialize = 0,
	OnPreTransitionIn = 1,
	OnTransitionInComplete = 2,
	OnPreTransitionOut = 4,
	OnTransitionOutComplete = 8,
	OnSceneBecameVisible = 16,
	OnSceneBecameInvisible = 32,
	OnPreviousScreenTransitionedOut = 64,
}
