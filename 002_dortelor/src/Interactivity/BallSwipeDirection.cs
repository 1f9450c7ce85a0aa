namespace Interactivity
{
	/// <summary>
	/// Direction a swipe sends the ball in the pass knockdown game.
	/// </summary>
	public enum BallSwipeDirection
	{
		LowLeft,
	}
}
