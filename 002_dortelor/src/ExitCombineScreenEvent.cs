/// <summary>
/// Raised when the upgrade screen leaves its combine mode for a player card.
/// </summary>
public class ExitCombineScreenEvent : EventManager.BaseEvent
{
	public string PlayerId;
	public bool Viewed;
}
