namespace Interactivity
{
	/// <summary>
	/// The quarterback released the ball: the flat launch direction and the launch speed.
	/// </summary>
	public delegate void BallLaunchedEventHandler(UnityEngine.Vector3 launchDirection, float launchSpeed);
}
