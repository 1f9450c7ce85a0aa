/// <summary>
/// Raised when the upgrade screen leaves its swap mode for a player card.
/// </summary>
public class ExitSwapScreenEvent : EventManager.BaseEvent
{
	public string PlayerId;
	public bool Viewed;
}
