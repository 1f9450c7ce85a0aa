/*
 * Internal lifecycle interface whose methods mirror Unity callbacks, plus Init and Terminate;
 * OnApplicationPause receives the entering-pause flag.
 */
namespace dalnevex.soccer
{
	interface IManager
	{
		void Init();
		void OnStart();
		void FixedUpdate();
		void Update();
		void LateUpdate();
		void OnApplicationQuit();
		void OnApplicationPause( bool enteringPause );
		void OnDestroy();
		void Terminate();
	};
}
