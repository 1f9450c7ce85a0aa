using System;

/// <summary>
/// Interstitial ads shown between screens.
/// </summary>
public class InterstitialManager
{
	/// <summary>
	/// An ad network that can show an interstitial. callback gets whether an ad could be shown and
	/// the placement; it is called with false when nothing is shown within timeoutMilliseconds.
	/// </summary>
	public interface InterstitialPlayer
	{
		void TryToShowAd(string adPlacement, Action<bool, string> callback, int timeoutMilliseconds);
	}
}
