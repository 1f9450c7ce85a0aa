namespace Interactivity
{
	/// <summary>
	/// The throwing swipe is done and the throw starts; goodUserInput is false when the throw was
	/// made for the player because no swipe came in time.
	/// </summary>
	public delegate void SwipeStartedEventHandler(bool goodUserInput);
}
