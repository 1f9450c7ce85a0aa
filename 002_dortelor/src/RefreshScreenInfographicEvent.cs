/// <summary>
/// Asks the screen infographic to show again from the current state.
/// </summary>
public class RefreshScreenInfographicEvent : EventManager.BaseEvent
{
}
