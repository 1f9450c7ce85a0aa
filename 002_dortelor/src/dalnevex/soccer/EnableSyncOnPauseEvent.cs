namespace dalnevex.soccer
{
	/// <summary>
	/// Turns syncing on application pause back on; Reason names the flow that turned it off.
	/// </summary>
	public class EnableSyncOnPauseEvent : EventManager.BaseEvent
	{
		public string Reason;
	}
}
