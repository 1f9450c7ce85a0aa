namespace Interactivity
{
	/// <summary>
	/// The throw animation is about to let go of the ball.
	/// </summary>
	public delegate void BallAboutToThrownEventHandler();
}
