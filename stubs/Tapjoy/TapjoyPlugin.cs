// Stand-in for the Tapjoy plugin (offers, rewarded video events): the service is there and idle,
// so a connect request succeeds and there is never content to show (the offer wall closes at once).
using System;
using System.Collections.Generic;
using UnityEngine;

public class TapjoyPlugin : MonoBehaviour
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action offersClosed;

	public static bool IsConnected { get; private set; }
	public static bool IsPaused { get; private set; }
	public static string AppId { get; private set; }

	public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, object> flags)
	{
		AppId = appID;
		IsConnected = true;
		if (connectCallSucceeded != null)
			connectCallSucceeded();
	}

	/// <summary>
	/// Shows Tapjoy's offer wall; the idle service has no offers, so nothing appears and the wall
	/// closes at once.
	/// </summary>
	public static void ShowOffers()
	{
		if (offersClosed != null)
			offersClosed();
	}

	public static void AppPause()
	{
		IsPaused = true;
	}

	public static void AppResume()
	{
		IsPaused = false;
	}
}
