/*
 * Parameterless delegate types for ball-hit-ground and cutscene-over events.
 */
namespace Interactivity
{
	public delegate void BallHitGroundEventHandler();
	public delegate void CutsceneOverEventHandler();
}
