/// <summary>
/// A rewarded-video ad network. VideoStatus follows the network's answers: checked for a video,
/// ready, playing, finished or aborted.
/// </summary>
public abstract class RewardedVideoProvider
{
	public enum VideoStates
	{
		Unknown,
		NotAvailable,
		Checking,
		Ready,
		Playing,
		Finished,
		Finished_Aborted,
	}

	public VideoStates VideoStatus = VideoStates.Unknown;

	/// <summary>
	/// When set, a finished video's reward is granted before the server confirms it.
	/// </summary>
	public bool optimisticEnabled;

	public string ProviderName
	{
		get { return GetRewardedVideoProviderName(); }
	}

	/// <summary>
	/// Asks the network whether a video for rewardType can be shown; the answer arrives in
	/// VideoStatus.
	/// </summary>
	public void CheckVideoStatus(string rewardType, string videoHash = "", string currencyAmount = "")
	{
		CheckVideoStatusImpl(rewardType, videoHash, currencyAmount);
	}

	protected abstract string GetRewardedVideoProviderName();

	protected abstract void CheckVideoStatusImpl(string rewardType, string videoHash = "", string currencyAmount = "");

	public abstract void StartVideo();
}
