using UnityEngine;
using dalnevex.soccer;

using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// Shows a Kiip moment as an interstitial. Handlers are static, so only one request is tracked
	/// at a time; a new request overwrites the pending callback and placement.
	/// </summary>
	public class ThirdPartyKiip : InterstitialManager.InterstitialPlayer {

		static string _adPlacement;
		static GameObject goKiip;
		
		static private Action<bool, string> _showCallback = null;

		static int _requestId = 0;

		static bool sessionStarted = false;

		public void TryToShowAd(string adPlacement, Action<bool, string> callback, int timeoutMilliseconds)
		{	
			Debug.Log(">>>>> Kiip: saveMoment: " + adPlacement);

			// Until Kiip reports a started session, requests fail at once through the callback
			// instead of reaching Kiip.
			if (false == sessionStarted)
			{
				Debug.Log(">>>>> Kiip: session didn't start - IGNORING!");

				// We cannot currently display an ad so we will call the method
				// that handles failure, a callback may have been passed in
				if(null != callback)
				{
					callback(false, adPlacement);
				}

				return;
			}

			// Stored before saveMoment so any Kiip event raised for this moment finds the
			// callback.
			_showCallback = callback;
			_adPlacement = adPlacement;
			_requestId++;

			Debug.Log(">>>>> Kiip: Timeout: " + timeoutMilliseconds);
			// The timer is not cancelled when Kiip answers first; it still fires, but does
			// nothing if a newer request has started, and otherwise InvokeShowCallback finds the
			// callback cleared and does nothing. If the timer wins, a
			// later Kiip answer is ignored the same way.
			CoroutineManager.StartCoroutine(TimeoutCallback(timeoutMilliseconds));
			Kiip.saveMoment( adPlacement );
		}

		IEnumerator TimeoutCallback(int timeoutMilliseconds)
		{
			Debug.Log(">>>>> Kiip: TimeoutCallback Start");
			int requestId = _requestId;

			// Milliseconds to seconds, e.g. 2500 ms waits 2.5 s.
			yield return new WaitForSeconds(0.001f * timeoutMilliseconds);

			Debug.Log(">>>>> Kiip: Timer Expired Start");
			if (requestId == _requestId)
			{
				InvokeShowCallback(false);
			}
			Debug.Log(">>>>> Kiip: Timer Expired End");
		}
			
		/// <summary>
		/// Each call adds another subscription, so calling it twice without UnRegister makes every
		/// handler run twice.
		/// </summary>
		public static void Register()
		{		
			// Subscribe to the events that are fired during the initialize process.
			Kiip.sessionFailedToStartEvent += sessionFailedToStartEvent;
			Kiip.sessionStartedEvent += sessionStartedEvent;
			
			// Subscribe to the events that can happen if Kiip has content to show.
			Kiip.onSaveMomentFailedEvent += onSaveMomentFailedEvent;
			Kiip.onSaveMomentFinishedEvent += onSaveMomentFinishedEvent;
			Kiip.onContentEvent += onContentEvent;
			Kiip.onShowNotificationEvent += onShowNotificationEvent;
			Kiip.onClickNotificationEvent += onClickNotificationEvent;
			Kiip.onDismissNotificationEvent += onDismissNotificationEvent;
			Kiip.onShowModalEvent += onShowModalEvent;
			Kiip.onDismissModalEvent += onDismissModalEvent;
			Kiip.onShowPoptartEvent += onShowPoptartEvent;
			Kiip.onDismissPoptartEvent += onDismissPoptartEvent;
			Kiip.onVideoShowEvent += onVideoShowEvent;
			Kiip.onVideoDismissEvent += onVideoDismissEvent;
		}
		
		public static void UnRegister()
		{
			// Unsubscribe from the events that are fired during the initialize process.
			Kiip.sessionFailedToStartEvent -= sessionFailedToStartEvent;
			Kiip.sessionStartedEvent -= sessionStartedEvent;
			
			// Unsubscribe from the events that can happen if Kiip has content to show.
			Kiip.onSaveMomentFailedEvent -= onSaveMomentFailedEvent;
			Kiip.onSaveMomentFinishedEvent -= onSaveMomentFinishedEvent;
			Kiip.onContentEvent -= onContentEvent;
			Kiip.onShowNotificationEvent -= onShowNotificationEvent;
			Kiip.onClickNotificationEvent -= onClickNotificationEvent;
			Kiip.onDismissNotificationEvent -= onDismissNotificationEvent;
			Kiip.onShowModalEvent -= onShowModalEvent;
			Kiip.onDismissModalEvent -= onDismissModalEvent;
			Kiip.onShowPoptartEvent -= onShowPoptartEvent;
			Kiip.onDismissPoptartEvent -= onDismissPoptartEvent;
			Kiip.onVideoShowEvent -= onVideoShowEvent;
			Kiip.onVideoDismissEvent -= onVideoDismissEvent;
		}
		
		public static void Initialize()
		{
			Debug.Log(">>>>> Kiip init");
			
			// Keys are set while the object is inactive so they are in place before the
			// component's Awake runs on SetActive(true).
			goKiip = new GameObject ("Kiip");
			goKiip.SetActive (false);
			
			Kiip kiip = goKiip.AddComponent<Kiip> ();
			kiip.iOSappKey = "YOUR_KIIP_IOS_APP_KEY";
			kiip.iOSappSecret = "YOUR_KIIP_IOS_APP_SECRET";
			kiip.androidAppKey = "YOUR_KIIP_ANDROID_APP_KEY";
			kiip.androidAppSecret = "YOUR_KIIP_ANDROID_APP_SECRET";
			
			goKiip.SetActive (true);
			
			Register ();
		}
		
		public static void Terminate()
		{
			UnRegister ();
			UnityEngine.Object.Destroy(goKiip);
		}
		
		private static void sessionFailedToStartEvent(string param)
		{
			Debug.Log(">>>>> Kiip: sessionFailedToStartEvent: " + param);
			// Later show requests fail immediately until a session starts.
			sessionStarted = false;
		}
		
		//An event to indicate that a session successfully started with Kiip.
		private static void sessionStartedEvent()
		{
			Debug.Log(">>>>> Kiip: sessionStartedEvent");
			sessionStarted = true;
		}
		
		private static void onSaveMomentFailedEvent(string param)
		{
			Debug.Log(">>>>> Kiip: onSaveMomentFailedEvent: " + param);
			InvokeShowCallback(false);
		}
		
		private static void onSaveMomentFinishedEvent(bool result)
		{
			Debug.Log(">>>>> Kiip: onSaveMomentFinishedEvent: " + result);
			InvokeShowCallback(result);
		}
		
		private static void onContentEvent(Kiip.Content content)
		{
			Debug.Log(">>>>> Kiip: onContentEvent: " + content);
			// Reward fields go to the game server; Kiip's own reward presentation is not used for
			// this content.
			CoroutineManager.StartCoroutine(SkyApiSports.ProcessKiipReward(content.momentId, content.quantity, content.transactionId, content.signature, null));
		}
		
		private static void onShowNotificationEvent()
		{
			Debug.Log(">>>>> Kiip: onShowNotificationEvent");
		}

		private static void onClickNotificationEvent()
		{
			Debug.Log(">>>>> Kiip: onClickNotificationEvent");
		}

		private static void onDismissNotificationEvent()
		{
			Debug.Log(">>>>> Kiip: onDismissNotificationEvent");
		}

		private static void onShowModalEvent()
		{
			Debug.Log(">>>>> Kiip: onShowModalEvent");
		}

		private static void onDismissModalEvent()
		{
			Debug.Log(">>>>> Kiip: onDismissModalEvent");
			AndroidImmersiveMode.Refresh();
		}

		private static void onShowPoptartEvent()
		{
			Debug.Log(">>>>> Kiip: onShowPoptartEvent");
		}

		private static void onDismissPoptartEvent()
		{
			Debug.Log(">>>>> Kiip: onDismissPoptartEvent");
			// Pairs with the DisableSyncOnPauseEvent raised when the poptart is shown, using the
			// same Reason.
			EventManager.Raise (new EnableSyncOnPauseEvent () { 
				Reason = "KiipInterstitial"
			}, null);
			AndroidImmersiveMode.Refresh();
		}

		private static void onVideoShowEvent()
		{
			Debug.Log(">>>>> Kiip: onVideoShowEvent");
		}
		
		private static void onVideoDismissEvent()
		{
			Debug.Log(">>>>> Kiip: onVideoDismissEvent");
			AndroidImmersiveMode.Refresh();
		}

		/// <summary>
		/// Runs at most once per request: the callback is cleared before it is invoked, so the
		/// timeout and Kiip events cannot both deliver a result.
		/// </summary>
		private static void InvokeShowCallback(bool available)
		{
			Debug.Log(">>>>> Kiip: InvokeShowCallback: " + available);
			if( null != _showCallback)
			{
				Debug.Log(">>>>> Kiip: InvokeShowCallback: have callback");
				Action<bool, string> callback = _showCallback;
				
				_showCallback = null;
				Debug.Log(">>>>> Kiip: InvokeShowCallback: CLEARED");
				// _adPlacement is read after clearing, so a new request started inside the
				// callback passes its own placement here.
				callback(available, _adPlacement);

				// "showPoptart" signals to Kiip that the normal Kiip
				// reward presentation system should be invoked. We
				// never call "showReward" to invoke the Kiip content
				// we provide our own Kiip reward presentation.
				if(available)
				{
					// Sync on pause stays off while the poptart is up and is turned back on by
					// onDismissPoptartEvent.
					EventManager.Raise (new DisableSyncOnPauseEvent () { 
						Reason = "KiipInterstitial"
					}, null);
					Kiip.showPoptart();
				}
			}
			else
			{
				Debug.Log(">>>>> Kiip: InvokeShowCallback: no callback");
			}
			Debug.Log(">>>>> Kiip: InvokeShowCallback: END");
		}
	}
}
