namespace ScreenEvent
{
	/// <summary>
	/// Base of the screen transition events: the scene whose screen moves.
	/// </summary>
	public class ScreenEvent : EventManager.BaseEvent
	{
		public Scenes id;
	}
}
