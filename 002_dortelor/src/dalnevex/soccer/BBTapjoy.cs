/*
 * Wraps the Tapjoy plugin as one lazily created provider reached through Instance. The connect
 * callbacks hooked by RegisterEventHandlers decide availability: success creates directPlayEvent,
 * failure marks video unavailable, and until a connect succeeds every status check reports
 * NotAvailable.
 */
using UnityEngine;

namespace dalnevex.soccer
{
	/// <summary>
	/// Tapjoy as a rewarded-video provider: once Tapjoy connects, its direct-play video event is
	/// created; checking for a video sends that event, and TapjoyDirectPlayEventHandler turns
	/// Tapjoy's answers into VideoStatus.
	/// </summary>
	public class BBTapjoy : RewardedVideoProvider
	{
		public const string DirectPlayEventName = "video_unit";

		private static BBTapjoy _instance = null;
		public static BBTapjoy Instance
		{
			get
			{
				if (_instance == null)
					_instance = new BBTapjoy();
				return _instance;
			}
		}

		public TapjoyEvent directPlayEvent;

		private TapjoyDirectPlayEventHandler directPlayEventHandler = new TapjoyDirectPlayEventHandler();

		protected override string GetRewardedVideoProviderName()
		{
			return "Tapjoy";
		}

		/// <summary>
		/// A new check starts only from an idle or finished status, so repeated calls while
		/// Checking or Playing send nothing.
		/// </summary>
		protected override void CheckVideoStatusImpl(string rewardType, string videoHash = "", string currencyAmount = "")
		{
			if (directPlayEvent == null)
			{
				VideoStatus = VideoStates.NotAvailable;
				return;
			}

			if (VideoStatus == VideoStates.Unknown || VideoStatus == VideoStates.NotAvailable || VideoStatus == VideoStates.Finished || VideoStatus == VideoStates.Finished_Aborted)
			{
				VideoStatus = VideoStates.Checking;
				directPlayEvent.Send();
			}
		}

		/// <summary>
		/// Needs the directPlayEvent that a successful connect creates. GameStateManager keeps
		/// syncing on pause off until an enable event with the same reason, "TapjoyVideo", arrives.
		/// </summary>
		public override void StartVideo()
		{
			VideoStatus = VideoStates.Playing;
			Debug.Log(">>> Tapjoy Video Start");

			// Enabled again by TapjoyDirectPlayEventHandler.ContentDidDisappear.
			EventManager.Raise(new DisableSyncOnPauseEvent() { Reason = "TapjoyVideo" });

			directPlayEvent.Show();
		}

		/// <summary>
		/// Calling this twice without UnregisterEventHandlers subscribes each handler twice.
		/// </summary>
		public void RegisterEventHandlers()
		{
			TapjoyPlugin.connectCallSucceeded += OnConnectSucceeded;
			TapjoyPlugin.connectCallFailed += OnConnectFailed;
		}

		public void UnregisterEventHandlers()
		{
			TapjoyPlugin.connectCallSucceeded -= OnConnectSucceeded;
			TapjoyPlugin.connectCallFailed -= OnConnectFailed;
		}

		private void OnConnectSucceeded()
		{
			Debug.Log(">>> Tapjoy: connected");
			// Each successful connect replaces the event with a new one that reuses the same
			// handler.
			directPlayEvent = new TapjoyEvent(DirectPlayEventName, directPlayEventHandler);
		}

		private void OnConnectFailed()
		{
			Debug.Log(">>> Tapjoy: connect failed");
			VideoStatus = VideoStates.NotAvailable;
		}
	}
}
