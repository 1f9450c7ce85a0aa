// Stand-in for the SponsorPay (Fyber) ad plugin: rewarded videos (Brand Engage), interstitials,
// offer wall and virtual currency. The service is there and idle: it starts, and every request for
// an ad or video answers that none is available.
using System.Collections.Generic;

namespace SponsorPay
{
	public class SponsorPayPlugin
	{
		public event SuccessfulCurrencyResponseReceivedHandler OnSuccessfulCurrencyRequestReceived;
		public event ErrorHandler OnDeltaOfCoinsRequestFailed;
		public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
		public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
		public event BrandEngageResultHandler OnBrandEngageResultReceived;
		public event NativeExceptionHandler OnNativeExceptionReceived;
		public event OfferWallResultHandler OnOfferWallResultReceived;
		public event InterstitialRequestResponseReceivedHandler OnInterstitialRequestResponseReceived;
		public event InterstitialRequestErrorReceivedHandler OnInterstitialRequestErrorReceived;
		public event InterstitialStatusCloseHandler OnInterstitialStatusCloseReceived;
		public event InterstitialStatusErrorHandler OnInterstitialStatusErrorReceived;

		public bool LoggingEnabled { get; private set; }
		public string AppId { get; private set; }
		public string UserId { get; private set; }
		public readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

		public void EnableLogging(bool shouldEnableLogging)
		{
			LoggingEnabled = shouldEnableLogging;
		}

		/// <summary>
		/// Starts the SDK for the app and user; returns the credentials token later calls may name.
		/// </summary>
		public string Start(string appId, string userId, string securityToken)
		{
			AppId = appId;
			UserId = userId;
			return appId + "_" + userId;
		}

		public void AddParameters(Dictionary<string, string> parameters)
		{
			foreach (var kv in parameters)
				Parameters[kv.Key] = kv.Value;
		}

		public void RequestBrandEngageOffers(string currencyName, string placementId, bool queryVCS, string currencyId, string credentialsToken)
		{
			if (OnBrandEngageRequestResponseReceived != null)
				OnBrandEngageRequestResponseReceived(false);
		}

		/// <summary>
		/// With no offer loaded the video closes at once without being watched.
		/// </summary>
		public void StartBrandEngage()
		{
			if (OnBrandEngageResultReceived != null)
				OnBrandEngageResultReceived("CLOSE_ABORTED");
		}

		public void RequestInterstitialAds()
		{
			if (OnInterstitialRequestResponseReceived != null)
				OnInterstitialRequestResponseReceived(false);
		}

		public void ShowInterstitialAd()
		{
			if (OnInterstitialStatusErrorReceived != null)
				OnInterstitialStatusErrorReceived("No interstitial ad available");
		}
	}
}
