namespace dalnevex.soccer
{
	/// <summary>
	/// Raised to restart the game: ManagerBehaviour tears its managers down and builds them again.
	/// </summary>
	public class RebootEvent : EventManager.BaseEvent
	{
	}
}
