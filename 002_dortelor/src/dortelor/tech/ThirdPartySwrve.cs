/*
 * Sets up the Swrve SDK for the signed-in user and bridges its events into the game. Initialize
 * builds a config with the user id, push and background settings, installs a button listener, and
 * then starts the SDK with dev or production ids chosen by SkyConfig.isDevServer. After start-up
 * it installs a message listener, enables automatic campaign download and subscribes to the
 * refresh event. The message listener switches global input off while an in-app message is on
 * screen and back on when it is dismissed. Custom button actions are forwarded as deeplink events.
 */
using UnityEngine;
using Swrve;
using dortelor.game;
using Swrve.Messaging;

namespace dortelor.tech
{
    public static class ThirdPartySwrve
    {
        private const int SwrveDevAppId = 0;
        private const int SwrveProductionAppId = 0;
        private const string SwrveDevApiKey = "YOUR_SWRVE_DEV_API_KEY";
        private const string SwrveProductionApiKey = "YOUR_SWRVE_PRODUCTION_API_KEY";

        public static void Initialize(string swrveId)
        {
            SwrveConfig config = new SwrveConfig();
            config.UserId = swrveId;
            config.DefaultBackgroundColor = Color.black;
            // The config is attached before Init, and the following lines change that same object
            // through Instance.Config.
            SwrveComponent.Instance.Config = config;
            SwrveComponent.Instance.Config.PushNotificationEnabled = true;
            SwrveComponent.Instance.Config.GCMSenderId = "YOUR_GCM_SENDER_ID"; 
            SwrveComponent.Instance.Config.GCMPushNotificationTitle = "Boom Boom Football";
			SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new CustomButtonListener();

            SwrveComponent.Instance.Init(
				SkyConfig.isDevServer ? SwrveDevAppId : SwrveProductionAppId,
				SkyConfig.isDevServer ? SwrveDevApiKey : SwrveProductionApiKey);

            SwrveComponent.Instance.SDK.GlobalMessageListener = new CustomMessageListener();

            SwrveComponent.Instance.Config.AutoDownloadCampaignsAndResources = true;

			EventManager.AddListener<ForceSwrveRefreshUserResourcesAndCampaigns>(OnForceSwrveRefreshUserResourcesAndCampaigns);
			// A manual refresh is requested only when automatic download is off.
			if(!SwrveComponent.Instance.Config.AutoDownloadCampaignsAndResources)
			{
				EventManager.Raise(new ForceSwrveRefreshUserResourcesAndCampaigns());
			}
        }

		static void OnForceSwrveRefreshUserResourcesAndCampaigns(ForceSwrveRefreshUserResourcesAndCampaigns e, object target)
		{
			// Checks every link, so a refresh event raised before start-up or after teardown does
			// nothing.
			var isInitialised = SwrveComponent.Instance != null && SwrveComponent.Instance.SDK != null && SwrveComponent.Instance.SDK.Initialised;
			if(isInitialised)
			{
            	SwrveComponent.Instance.SDK.RefreshUserResourcesAndCampaigns();
			}
		}

        /// <summary>
        /// Drops the refresh listener Initialize registered, so a reboot's Initialize does not add a second one.
        /// </summary>
        public static void Terminate()
        {
            EventManager.RemoveListener<ForceSwrveRefreshUserResourcesAndCampaigns>(OnForceSwrveRefreshUserResourcesAndCampaigns);
        }

        public static void OnApplicationPause()
        {
        }

        public static void OnApplicationResume()
        {
        }

        private class CustomButtonListener : ISwrveCustomButtonListener
        {
            public void OnAction(string customAction)
            {
				// Passes the raw action string on unchanged; interpreting it is left to whatever
				// handles the deeplink event.
				EventManager.Raise(new dalnevex.soccer.SwrveDeeplinkEvent { EventString = customAction });
            }
        }

        private class CustomMessageListener : Swrve.Messaging.ISwrveMessageListener
        {
            #region ISwrveMessageListener implementation

            /// <summary>
            /// Both OnShow and OnShowing disable input; repeating the false call leaves input off
            /// until OnDismiss.
            /// </summary>
            public void OnShow(SwrveMessageFormat format)
            {
                ScreenManager.Instance.ToggleGlobalInput(false);
            }

            public void OnShowing(SwrveMessageFormat format)
            {
                ScreenManager.Instance.ToggleGlobalInput(false);
            }

            public void OnDismiss(SwrveMessageFormat format)
            {
                ScreenManager.Instance.ToggleGlobalInput(true);
            }

            #endregion
        }
    }
}
