/// <summary>
/// Raised when the user's currency balances changed, so currency displays read them again.
/// </summary>
public class SyncCurrencyEvent : EventManager.BaseEvent
{
}
