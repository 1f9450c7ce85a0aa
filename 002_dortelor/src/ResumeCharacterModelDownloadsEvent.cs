/// <summary>
/// Raised when the match no longer needs the bandwidth, so character model downloads may go on.
/// </summary>
public class ResumeCharacterModelDownloadsEvent : EventManager.BaseEvent
{
}
