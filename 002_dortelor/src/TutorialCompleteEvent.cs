/// <summary>
/// Raised by TutorialManagerBehaviour when a tutorial is completed.
/// </summary>
public class TutorialCompleteEvent : EventManager.BaseEvent
{
	public string TutorialName;
}
