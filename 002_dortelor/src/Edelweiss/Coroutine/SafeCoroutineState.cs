/*
 * Lifecycle states of a safe coroutine, including one for a thrown exception.
 */
namespace Edelweiss.Coroutine
{
	public enum SafeCoroutineState
	{
		Created = 0,
		Running = 1,
		Paused = 2,
		Finished = 3,
		Stopped = 4,
		ThrewException = 5,
	}
}
