using dortelor.tech;

namespace dalnevex.soccer
{
	/// <summary>
	/// Starts and stops the third-party services. The analytics and game-service bridges are hooked
	/// up at once; the SDKs are started once the player's team is known, since they are keyed by the
	/// team id. Pause and resume are passed on to every SDK.
	/// </summary>
	public class ThirdPartyManager : Manager<ThirdPartyManager>
	{
		private bool _sdksStarted;

		public override void Init()
		{
			Analytics.Initialize();
			GameServices.Initialize();
		}

		public override void Update()
		{
			if (!_sdksStarted && Manager<GameStateManager>.Initialized && Manager<GameStateManager>.Instance.GetLocalTeamId() != null)
			{
				StartSDKs(Manager<GameStateManager>.Instance.GetLocalTeamId());
			}
		}

		private void StartSDKs(string teamId)
		{
			_sdksStarted = true;

			ThirdPartySwrve.Initialize(teamId);
			ThirdPartyFacebook.Initialize();
			ThirdPartyKochava.Initialize();
			ThirdPartyKiip.Initialize();
			ThirdPartyTapjoy.Initialize(BBTapjoy.Instance.RegisterEventHandlers);
			ThirdPartySponsorPay.Initialize(BBSponsorPay.Instance.RegisterEventHandlers);
		}

		public override void OnApplicationPause(bool enteringPause)
		{
			if (!_sdksStarted)
				return;

			if (enteringPause)
			{
				ThirdPartySwrve.OnApplicationPause();
				ThirdPartyFacebook.OnApplicationPause();
				ThirdPartyKochava.OnApplicationPause();
				ThirdPartyTapjoy.OnApplicationPause();
				ThirdPartySponsorPay.OnApplicationPause();
			}
			else
			{
				ThirdPartySwrve.OnApplicationResume();
				ThirdPartyFacebook.OnApplicationResume();
				ThirdPartyKochava.OnApplicationResume();
				ThirdPartyTapjoy.OnApplicationResume();
				ThirdPartySponsorPay.OnApplicationResume();
			}
		}

		public override void OnDestroy()
		{
			if (_sdksStarted)
			{
				ThirdPartySponsorPay.Terminate(BBSponsorPay.Instance.UnregisterEventHandlers);
				ThirdPartyTapjoy.Terminate(BBTapjoy.Instance.UnregisterEventHandlers);
				ThirdPartyKiip.Terminate();
				ThirdPartyKochava.Terminate();
				ThirdPartyFacebook.Terminate();
				ThirdPartySwrve.Terminate();
				_sdksStarted = false;
			}

			GameServices.Terminate();
			Analytics.Terminate();
		}
	}
}
