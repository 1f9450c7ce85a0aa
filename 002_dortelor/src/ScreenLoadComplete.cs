/// <summary>
/// Raised by ScreenManager once the loaded scenes are bound to their screens.
/// </summary>
public class ScreenLoadComplete : EventManager.BaseEvent
{
}
