namespace dalnevex.soccer
{
	/// <summary>
	/// Turns syncing on application pause off while an outside flow (ad, video, purchase) has the
	/// app paused; Reason names that flow.
	/// </summary>
	public class DisableSyncOnPauseEvent : EventManager.BaseEvent
	{
		public string Reason;
	}
}
