// Stand-in for the Kiip rewards plugin: the service is there and idle, so its session starts and
// every saved moment finishes without a reward to show.
using System;
using UnityEngine;

public class Kiip : MonoBehaviour
{
	/// <summary>
	/// A reward Kiip hands to the game for its own presentation.
	/// </summary>
	public class Content
	{
		public string momentId;
		public int quantity;
		public string transactionId;
		public string signature;

		public override string ToString()
		{
			return string.Format("{0} x{1} ({2})", momentId, quantity, transactionId);
		}
	}

	public string iOSappKey;
	public string iOSappSecret;
	public string androidAppKey;
	public string androidAppSecret;

	public static event Action<string> sessionFailedToStartEvent;
	public static event Action sessionStartedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action<bool> onSaveMomentFinishedEvent;
	public static event Action<Content> onContentEvent;
	public static event Action onShowNotificationEvent;
	public static event Action onClickNotificationEvent;
	public static event Action onDismissNotificationEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;
	public static event Action onShowPoptartEvent;
	public static event Action onDismissPoptartEvent;
	public static event Action onVideoShowEvent;
	public static event Action onVideoDismissEvent;

	public static bool SessionStarted { get; private set; }

	void Start()
	{
		SessionStarted = true;
		if (sessionStartedEvent != null)
			sessionStartedEvent();
	}

	void OnDestroy()
	{
		SessionStarted = false;
	}

	/// <summary>
	/// Records a moment; with no reward for it the save finishes with nothing to show.
	/// </summary>
	public static void saveMoment(string momentId)
	{
		if (!SessionStarted)
		{
			if (onSaveMomentFailedEvent != null)
				onSaveMomentFailedEvent("Kiip session not started");
			return;
		}

		if (onSaveMomentFinishedEvent != null)
			onSaveMomentFinishedEvent(false);
	}

	/// <summary>
	/// Shows the reward notification of the last saved moment; there is none.
	/// </summary>
	public static void showPoptart()
	{
	}
}
