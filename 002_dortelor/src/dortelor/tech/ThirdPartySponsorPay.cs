/*
 * Drives SponsorPay interstitial ads for the game's interstitial manager. Initialize must run
 * first: it creates a GameObject hosting the plugin, stores the plugin instance in a static field,
 * runs the caller's registration delegate and starts the plugin with dev or production credentials
 * chosen by SkyConfig.isDevServer. Each instance's constructor then subscribes its own handlers to
 * the plugin's interstitial events. TryToShowAd records a callback and placement and requests ads.
 * The response handler reports availability through that callback once and, when an ad exists,
 * suspends sync-on-pause and shows it; close or error events raise the matching enable event.
 * Terminate runs the unregister delegate and destroys the plugin object.
 */
using System;
using UnityEngine;
using SponsorPay;
using dortelor.game;

namespace dortelor.tech
{
	public  class ThirdPartySponsorPay : InterstitialManager.InterstitialPlayer
	{
		bool _adAvailable = false;

		public delegate void RegisterEventHandlers();
		public delegate void UnregisterEventHandlers();

		/// <summary>
		/// Static, so all instances share one plugin object and instance, set by Initialize and
		/// used by every instance method.
		/// </summary>
		static GameObject goSponsorPayPlugin;
		public static SponsorPayPlugin sponsorPayPlugin = null;
		
		public ThirdPartySponsorPay()
		{
			InterstitialRegisterEventHandlers();
		}
		
		/// <summary>
		/// Handlers are kept in fields so InterstitialUnregisterEventHandlers can remove the same
		/// delegate instances that were added.
		/// </summary>
		SponsorPay.InterstitialRequestResponseReceivedHandler interstitialRequestResponseReceivedHandler;
		SponsorPay.InterstitialRequestErrorReceivedHandler interstitialRequestErrorReceivedHandler;
		SponsorPay.InterstitialStatusCloseHandler interstitialStatusCloseHandler;
		SponsorPay.InterstitialStatusErrorHandler interstitialStatusErrorHandler;

		System.Action<bool, string> _showCallback;
		string _adPlacement;

        /// <summary>
        /// Only one request is tracked: a second call before the response arrives replaces the
        /// stored callback and placement.
        /// </summary>
        public void TryToShowAd(string adPlacement, Action<bool, string> callback, int timeoutMilliseconds)
		{
			_showCallback = callback;
			_adPlacement = adPlacement;
			sponsorPayPlugin.RequestInterstitialAds();
        }

        public static void Initialize(RegisterEventHandlers registerEventHandlers)
		{				
			goSponsorPayPlugin = new GameObject("SponsorPay");
			goSponsorPayPlugin.AddComponent<SponsorPayPluginMonoBehaviour>();
			
			sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;

			sponsorPayPlugin.EnableLogging(false);
			
			// Register the event handlers
			registerEventHandlers();

			// Start the plugin service with the appID and security token
			string appID = SkyConfig.isDevServer ? "YOUR_SPONSORPAY_DEV_APP_ID" : "YOUR_SPONSORPAY_PRODUCTION_APP_ID";
			string securityToken = SkyConfig.isDevServer ? "YOUR_SPONSORPAY_DEV_SECURITY_TOKEN" : "YOUR_SPONSORPAY_PRODUCTION_SECURITY_TOKEN";
			string startMsg = sponsorPayPlugin.Start(appID, ThirdPartyConfig.GetTeamId(), securityToken);
		}
		
		/// <summary>
		/// A null delegate is allowed here and simply skipped before the plugin object is
		/// destroyed.
		/// </summary>
		public static void Terminate(UnregisterEventHandlers unregisterEventHandlers)
		{
			if( unregisterEventHandlers != null )
			{
				unregisterEventHandlers();
			}
			UnityEngine.Object.Destroy(goSponsorPayPlugin);
		}

    public static void OnApplicationPause()
    {
    }

    public static void OnApplicationResume()
    {
    }

    /// <summary>
    /// Reads the static sponsorPayPlugin, so an instance must not be created before Initialize has
    /// set it.
    /// </summary>
    void InterstitialRegisterEventHandlers()
		{
			// init the delegates to their Impl functions
			interstitialRequestResponseReceivedHandler = OnSPInterstitialRequestResponseReceived;
			interstitialRequestErrorReceivedHandler = OnSPInterstitialRequestErrorReceived;
			
			interstitialStatusCloseHandler = OnSPInterstitialStatusCloseReceived;
			interstitialStatusErrorHandler = OnSPInterstitialStatusErrorReceived;

			// Suscribe the event triggered delegates to their Impl
			sponsorPayPlugin.OnInterstitialRequestResponseReceived	+= interstitialRequestResponseReceivedHandler;
			sponsorPayPlugin.OnInterstitialRequestErrorReceived		+= interstitialRequestErrorReceivedHandler;

			sponsorPayPlugin.OnInterstitialStatusCloseReceived	+= interstitialStatusCloseHandler;
			sponsorPayPlugin.OnInterstitialStatusErrorReceived	+= interstitialStatusErrorHandler;
		}
		
		void InterstitialUnregisterEventHandlers()
		{
			// unsuscribe the event triggered delegates to their impl
			sponsorPayPlugin.OnInterstitialRequestResponseReceived	-= interstitialRequestResponseReceivedHandler;
			sponsorPayPlugin.OnInterstitialRequestErrorReceived		-= interstitialRequestErrorReceivedHandler;
			
			sponsorPayPlugin.OnInterstitialStatusCloseReceived	-= interstitialStatusCloseHandler;
			sponsorPayPlugin.OnInterstitialStatusErrorReceived	-= interstitialStatusErrorHandler;
		}
		
		/// <summary>
		/// Raises the enable event with the same Reason string used when the ad was shown, pairing
		/// it with the earlier disable.
		/// </summary>
		public void OnSPInterstitialStatusCloseReceived(string closeReason)
		{
			Debug.Log(">>>>>>>>>>>>> Interstitial Status Close: " + closeReason);

			EventManager.Raise(new dalnevex.soccer.EnableSyncOnPauseEvent { Reason = "SponsorPayInterstitial" });
		}
		
		public void OnSPInterstitialStatusErrorReceived(string message)
		{
			Debug.Log(">>>>>>>>>>>>> Interstitial Status Error: " + message);

			EventManager.Raise(new dalnevex.soccer.EnableSyncOnPauseEvent { Reason = "SponsorPayInterstitial" });
		}
		
		public void OnSPInterstitialRequestResponseReceived(bool adsAvailable)
		{
			Debug.Log(">>>>>>>>>>>>> OnSPInterstitialRequestResponseReceived: " + adsAvailable);

			// The callback fires before the ad is shown, and it fires even when no ad is
			// available.
			InvokeShowCallback(adsAvailable);

			if (adsAvailable)
			{
				// Sync-on-pause is turned off just before showing, since the ad takes over the
				// app; the close or error handler turns it back on.
				EventManager.Raise(new dalnevex.soccer.DisableSyncOnPauseEvent { Reason = "SponsorPayInterstitial" });
				sponsorPayPlugin.ShowInterstitialAd();
			}
		}
		
		public void OnSPInterstitialRequestErrorReceived(string message)
		{
			Debug.Log(">>>>>>>>>>>>> OnSPInterstitialRequestErrorReceived: " + message);
			InvokeShowCallback(false);
		}

		/// <summary>
		/// Clears the stored callback before invoking it, so each request reports at most once and
		/// later responses with nothing pending are ignored.
		/// </summary>
		private void InvokeShowCallback(bool available)
		{
			if (_showCallback != null)
			{
				System.Action<bool, string> callback = _showCallback;
				_showCallback = null;
				callback(available, _adPlacement);
			}
		}

	}
}
