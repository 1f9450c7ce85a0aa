namespace Interactivity
{
	/// <summary>
	/// The throw animation let go of the ball.
	/// </summary>
	public delegate void BallThrownEventHandler();
}
