/// <summary>
/// Screen transition points that can trigger a tutorial; transition-in start has value 2.
/// </summary>
public enum TutorialTrigger
{
	Trigger_OnScreenTransitionInComplete = 0,
	Trigger_OnScreenTransitionOutComplete = 1,
	Trigger_OnScreenTransitionInStart = 2,
}
