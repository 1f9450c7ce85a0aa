namespace dalnevex.soccer
{
	/// <summary>
	/// Carries the custom action string of a Swrve message button.
	/// </summary>
	public class SwrveDeeplinkEvent : EventManager.BaseEvent
	{
		public string EventString;
	}
}
