/*
 * Adapts the SponsorPay plugin to the RewardedVideoProvider status machine. A lazily created
 * singleton builds one delegate per plugin event, so registering and unregistering use the same
 * objects. A status check sets Checking and requests brand engage offers, and the response
 * handlers then set Ready or NotAvailable. StartVideo sets Playing and disables sync-on-pause, and
 * the result handler sets Finished or Finished_Aborted and enables it again. The currency, native
 * exception and offer wall handlers only store text in fields and logs.
 */
using UnityEngine;
using SponsorPay;
using System.Collections.Generic;

namespace dalnevex.soccer
{
		public class BBSponsorPay :  RewardedVideoProvider
		{
				/// <summary>
				/// Holds the text of the last currency response or currency failure, built for the
				/// log.
				/// </summary>
				private string coinsLabel = string.Empty;
				private string actionId = string.Empty;

				private bool viewIsShowing = false;
				private string mbeOffersStatus = "NO";
				private string interstitialAdStatus = "No ads available";
				private bool mbeShowNotification = false;
				private bool mbeToggleOn = false;

				private string credentialsToken  = string.Empty;
				private bool overrideCredentials = false;
				private bool mbeVCSshowNotification = false;
				private bool mbeVCStoggleOn = false;

				private bool showNotification = true;
				private bool toggleOn = true;

				//Dialog variables
				private string dialogTitle;
				/// <summary>
				/// Set by the native exception handler and the offer wall handler, together with
				/// showDialog.
				/// </summary>
				private string dialogMessage;
				private bool showDialog = false;

				// Event handler variables
				private SponsorPay.SuccessfulCurrencyResponseReceivedHandler successfulCurrencyResponseReceivedHandler = null;
				/// <summary>
				/// Built once in the constructor, so RegisterEventHandlers and
				/// UnregisterEventHandlers add and remove the very same delegate instances.
				/// </summary>
				private SponsorPay.ErrorHandler errorHandler = null;
				private SponsorPay.BrandEngageRequestResponseReceivedHandler brandEngageRequestResponseReceivedHandler = null;
				private SponsorPay.BrandEngageRequestErrorReceivedHandler brandEngageRequestErrorReceivedHandler = null;
				private SponsorPay.NativeExceptionHandler nativeExceptionHandler = null;
				private SponsorPay.OfferWallResultHandler offerWallResultHandler = null;
				private SponsorPay.BrandEngageResultHandler brandEngageResultHandler  = null;

				private static BBSponsorPay _instance = null;
				public static BBSponsorPay Instance
				{
						get {
								// Created on first access with optimisticEnabled switched on. The
								// constructor is public, so an instance built directly does not
								// get that flag.
								if (_instance == null) {
										_instance = new BBSponsorPay ();
										_instance.optimisticEnabled = true;
								}
								return _instance;
						}
				}

				public BBSponsorPay ()
				{
						// Only binds handlers to this instance; no plugin subscription happens
						// until RegisterEventHandlers is called.
						successfulCurrencyResponseReceivedHandler = new SponsorPay.SuccessfulCurrencyResponseReceivedHandler (OnSuccessfulCurrencyRequestReceived);
						errorHandler = new SponsorPay.ErrorHandler (OnSPDeltaOfCoinsRequestFailed);
						brandEngageRequestResponseReceivedHandler = new SponsorPay.BrandEngageRequestResponseReceivedHandler (OnSPBrandEngageResponseReceived);
						brandEngageRequestErrorReceivedHandler = new SponsorPay.BrandEngageRequestErrorReceivedHandler (OnSPBrandEngageErrorReceived);
						nativeExceptionHandler = new SponsorPay.NativeExceptionHandler (OnNativeExceptionReceivedFromSDK);
						offerWallResultHandler = new SponsorPay.OfferWallResultHandler (OnOFWResultReceived);
						brandEngageResultHandler = new SponsorPay.BrandEngageResultHandler (OnMBEResultReceived);
				}

				protected override string GetRewardedVideoProviderName()
				{
						return "SponsorPay";
				}

                protected override void CheckVideoStatusImpl(string rewardType, string videoHash = "", string currencyAmount = "")
                {
                    // A new check starts only from Unknown, NotAvailable, Finished or
                    // Finished_Aborted; in any other status, such as Checking, Ready or Playing,
                    // the call does nothing.
                    if ((VideoStatus == RewardedVideoProvider.VideoStates.Unknown || VideoStatus == RewardedVideoProvider.VideoStates.NotAvailable || VideoStatus == RewardedVideoProvider.VideoStates.Finished || VideoStatus == VideoStates.Finished_Aborted) )
                    {
                        // SponsorPay will not no our offers in the editor, they mock it up instead
                        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                        {
                            VideoStatus = VideoStates.NotAvailable;

                        }
                        else
                        {
                            // The status stays Checking until OnSPBrandEngageResponseReceived or
                            // OnSPBrandEngageErrorReceived sets Ready or NotAvailable.
                            VideoStatus = RewardedVideoProvider.VideoStates.Checking;

                            Dictionary<string, string> parameters = new Dictionary<string, string>();
                            // The reward type, video hash and currency amount go to the plugin as
                            // custom parameters under the keys pub0, pub1 and pub2 before the
                            // offer request.
                            parameters.Add("pub0", rewardType);
                            parameters.Add("pub1", videoHash);
                            parameters.Add("pub2", currencyAmount);
                            dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.AddParameters(parameters);

                            // rewardType is passed twice, once as given and once lowercased.
                            dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.RequestBrandEngageOffers(null, rewardType, false, rewardType.ToLower(), null);
                        }
                    }
                }

                public override void StartVideo()
                {
                    // Playing lasts until OnMBEResultReceived sets a finished status and raises
                    // the enable event with the same Reason.
                    VideoStatus = RewardedVideoProvider.VideoStates.Playing;
                    Debug.Log(">>> SponsorPay Video Start");

                    /// Force single call to end point by not allow pause timer to restart on pause
                    EventManager.Raise(new DisableSyncOnPauseEvent() { Reason = "SponsorPayVideo"});

                    dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.StartBrandEngage();
                }

				/// <summary>
				/// Must run before status checks, or no response handler runs and the status stays
				/// Checking.
				/// </summary>
				public void RegisterEventHandlers()
				{
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived += successfulCurrencyResponseReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnDeltaOfCoinsRequestFailed += errorHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageRequestResponseReceived += brandEngageRequestResponseReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageRequestErrorReceived += brandEngageRequestErrorReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnNativeExceptionReceived += nativeExceptionHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnOfferWallResultReceived += offerWallResultHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageResultReceived += brandEngageResultHandler;
				}

				public void UnregisterEventHandlers()
				{
						Debug.Log ("C#: Disabling and removing SponsorPay Events");
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived -= successfulCurrencyResponseReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnDeltaOfCoinsRequestFailed -= errorHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageRequestResponseReceived -= brandEngageRequestResponseReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageRequestErrorReceived -= brandEngageRequestErrorReceivedHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnNativeExceptionReceived -= nativeExceptionHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnOfferWallResultReceived -= offerWallResultHandler;
						dortelor.tech.ThirdPartySponsorPay.sponsorPayPlugin.OnBrandEngageResultReceived -= brandEngageResultHandler;			
				}


				// Event handlers
				public void OnNativeExceptionReceivedFromSDK(string message)
				{
						// Stores the native error as dialog text and flags it for display.
						dialogTitle = "Error";
						dialogMessage = message;
						showDialog = true;
				}

				public void OnOFWResultReceived (string message)
				{
						// Stores the offer wall result as dialog text and flags it for display.
						dialogTitle = "OfferWall return status";
						dialogMessage = message;
						showDialog = true;
				}

				public void OnMBEResultReceived (string message)
				{
						Debug.Log ("OnMBEResultReceived:" + message);
						// Only the exact message CLOSE_FINISHED counts as a completed view; any
						// other message, including an empty one, marks the video aborted.
						switch (message) {
						case "CLOSE_FINISHED":
								VideoStatus = RewardedVideoProvider.VideoStates.Finished;
								break;
						default:
								VideoStatus = RewardedVideoProvider.VideoStates.Finished_Aborted;
								break;
						}

                        Debug.Log(">>> SponsorPay Video End");

                        // Uses the same Reason that StartVideo used to disable sync-on-pause.
                        EventManager.Raise(new EnableSyncOnPauseEvent() { Reason = "SponsorPayVideo" });
				}

				public void OnSuccessfulCurrencyRequestReceived (SponsorPay.SuccessfulCurrencyResponse response)
				{
						coinsLabel = "Delta of coins: " + response.DeltaOfCoins + ". Transaction ID: " + response.LatestTransactionId + ".\nCurreny ID: " + response.CurrencyId + ". Currency Name: " + response.CurrencyName;
						Debug.Log ("OnSuccessfulCurrencyRequestReceived:" + coinsLabel);
				}

				public void OnSPDeltaOfCoinsRequestFailed(SponsorPay.RequestError error)
				{
						// Puts the error type, code and message on separate lines for the log.
						coinsLabel = string.Format("Delta of coins request failed.\nError Type: {0}\nError Code: {1}\nError Message: {2}", error.Type, error.Code, error.Message);
						Debug.Log ("OnSPDeltaOfCoinsRequestFailed:" + coinsLabel);
				}

				public void OnSPBrandEngageResponseReceived(bool offersAvailable)
				{
						// Ready when the request found offers; otherwise NotAvailable, which lets
						// a later CheckVideoStatusImpl call request again.
						if (offersAvailable) {
								VideoStatus = RewardedVideoProvider.VideoStates.Ready;
						} else {
								VideoStatus = RewardedVideoProvider.VideoStates.NotAvailable;
						}
				}

				public void OnSPBrandEngageErrorReceived(string message)
				{
						// Any request error counts as no video available, so the next status check
						// retries.
						VideoStatus = RewardedVideoProvider.VideoStates.NotAvailable;
				}
				
		}
}
