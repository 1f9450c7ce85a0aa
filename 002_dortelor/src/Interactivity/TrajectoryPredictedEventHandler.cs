/*
 * Delegate type whose handlers get a TrajectoryPredictor3D instance as their only argument.
 */
namespace Interactivity {
	public delegate void TrajectoryPredictedEventHandler(TrajectoryPredictor3D trajPredictorScript);
}
