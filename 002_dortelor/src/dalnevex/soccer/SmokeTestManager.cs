using System;
using UnityEngine;

namespace dalnevex.soccer
{
	/// <summary>
	/// Automated check of a build: when the app is started with "-smoketest" on its command line,
	/// it waits for the boot to finish (tuning and team state loaded), logs PASS and quits, or logs
	/// FAIL and quits when that takes longer than TimeoutSeconds. Without the flag it does nothing.
	/// </summary>
	public class SmokeTestManager : Manager<SmokeTestManager>
	{
		public const string CommandLineFlag = "-smoketest";
		public const float TimeoutSeconds = 120f;

		private bool _running;
		private float _elapsed;

		public override void Init()
		{
			_running = Array.IndexOf(Environment.GetCommandLineArgs(), CommandLineFlag) >= 0;
			_elapsed = 0f;
		}

		public override void Update()
		{
			if (!_running)
				return;

			_elapsed += Time.unscaledDeltaTime;

			if (Manager<GameStateManager>.Initialized && Manager<GameStateManager>.Instance.GetLocalTeamId() != null)
			{
				Finish(true, "booted with team " + Manager<GameStateManager>.Instance.GetLocalTeamId());
			}
			else if (_elapsed > TimeoutSeconds)
			{
				Finish(false, "boot did not finish in " + TimeoutSeconds + " seconds");
			}
		}

		private void Finish(bool passed, string detail)
		{
			_running = false;
			Debug.Log("SmokeTest: " + (passed ? "PASS" : "FAIL") + " (" + detail + ")");
			Application.Quit();
		}
	}
}
