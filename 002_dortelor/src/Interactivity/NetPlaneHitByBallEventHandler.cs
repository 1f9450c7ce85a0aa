/*
 * Delegate type for handlers that take a single Vector3 argument, hitPos.
 */
namespace Interactivity
{
	public delegate void NetPlaneHitByBallEventHandler(UnityEngine.Vector3 hitPos);
}
