/*
 * Sends transform transactions to the server and reacts to server errors. When TransformManager
 * reports a send as Queued, its reason and client callback accumulate, and they are flushed as one
 * combined send after the next valid, error-free response. Disabled or not-connected sends report
 * success to the caller's callback immediately. Server errors open a localized message box whose
 * default handler either reboots or disables further sending. The reboot waits for screen loads,
 * stops coroutines, recycles pools and reloads audio, then raises RebootEvent a frame later.
 */
using Newtonsoft.Json.Linq;
using SportsData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System.Linq;
using dortelor.tech.ui;

namespace dalnevex.soccer
{
	public class TransactionManager
	{
		/// <summary>
		/// Once DisableSend sets this, nothing in this class clears it, so every later SendToServer
		/// takes the Disabled path.
		/// </summary>
		private bool disableSend;
		private List<string> queuedSendReasons = new List<string>();
		/// <summary>
		/// Multicast delegate: each queued send adds its callback, and the flushed send invokes
		/// them all together.
		/// </summary>
		private event Action<int, bool, string> queuedClientCallbacks;

		public void Init()
		{
			EventManager.AddListener<MissingCharacterModelError>(OnMissingCharacterModelError);
		}

		public void Reset()
		{
			EventManager.RemoveListener<MissingCharacterModelError>(OnMissingCharacterModelError);
			queuedSendReasons.Clear();
			queuedClientCallbacks = null;
		}

		void OnMissingCharacterModelError(MissingCharacterModelError e, object target)
		{
			ShowServerErrorMessageBox(SkyApiSports.ErrorCode.Network);
		}
		
        #region SendTransaction
		public bool SendToServer(TransformManager tm, string postReason, bool retry = true, Action<int, bool, string> clientCallback = null)
		{
			// Stays Disabled when sending is off or tm is null, and the branch below treats that
			// the same as NotConnected.
			TransformManager.SendResult sendResult = TransformManager.SendResult.Disabled;
			
			if (disableSend == false && tm != null)
			{
				Action <TransactionData, Action<bool, JObject>> sendDataToSkyAPI = (sendData, senderCB) =>
				{
					Debug.Log(string.Format("SendToServer:[{0,4}] SubmitTransaction.", Time.frameCount));
					SkyApiSports.GetSkyClient().StartCoroutine(SkyApiSports.SubmitTransaction(postReason, sendData, retry,
						(validResponseObject, responseData) =>
						{
							if (senderCB!=null)
								senderCB(validResponseObject, responseData);

							// Values reported to the client when the response object is not valid:
							// error 1, not valid, ID "-1".
							int error=1;
							bool valid=false;
							string transactionID="-1";
							if (validResponseObject)
							{
								error = (int)responseData.get("Error", 0L);
								valid = responseData.get("Valid", false);
								transactionID = responseData.get("TransactionID", "-1");
							}

							if (clientCallback != null)
							{
								clientCallback(error, valid, transactionID);
							}

							// Queued work is flushed only after a response with no error that is
							// valid.
							if (error != 0 || !valid || queuedSendReasons.Count <= 0)
							{
							}
							else
							{
								Debug.Log(string.Format("SendToServer:[{0,4}] Send Queued.", Time.frameCount));
								// Queued reasons "A" and "B" produce the post reason "Queued_A_B".
								// The combined callbacks are handed over before the fields are
								// cleared.
								string queuedReasons = String.Join("_", queuedSendReasons.ToArray());
								SendToServer(tm, "Queued_" + queuedReasons, retry,
									queuedClientCallbacks);
								queuedClientCallbacks = null;
								queuedSendReasons.Clear();
							}
						}));
				};
				
				sendResult = tm.SendTransaction(sendDataToSkyAPI);
			}
			
			if (sendResult == TransformManager.SendResult.Queued)
			{
				Debug.Log(string.Format("SendToServer:[{0,4}] Not Sent, Queued.", Time.frameCount));
				// Both the callback and the reason are held until a later successful response
				// triggers the flush.
				queuedClientCallbacks += clientCallback;
				queuedSendReasons.Add(postReason);
			}
			else if (sendResult == TransformManager.SendResult.NotConnected || sendResult == TransformManager.SendResult.Disabled)
			{
				if (clientCallback != null)
				{
					// The caller receives a success-shaped result even though nothing was sent.
					int error = 0;
					bool valid = true;
					string transactionID = "-1";
					clientCallback(error, valid, transactionID);
				}
			}
			
			// Returns true only for SendOk. Queued, NotConnected and Disabled all return false.
			return sendResult == TransformManager.SendResult.SendOk;
		}
		#endregion
		
		#region Server Error
		
		// ERROR TITLE TEXTS
		static string[] _errorTitles = new string[] {
			"ERROR_DEFAULT_TITLE",
			"ERROR_500_TITLE",
			"ERROR_502_SERVERRESTART_TITLE",
			"ERROR_503_SERVICEUNAVAILABLE_TITLE",
			"ERROR_800_SYNCERROR_TITLE",
			"ERROR_801_TITLE",
			"ERROR_897_TUNING_OUTOFSYNC_TITLE",
		};
		// ERROR MESSAGES
		static string[] _errorDescs = new string[] {
			"ERROR_DEFAULT_MESSAGE",
			"ERROR_500_MESSAGE",
			"ERROR_502_SERVERRESTART_MESSAGE",
			string.Empty, // 503
			"ERROR_800_SYNCERROR_MESSAGE",
			"ERROR_801_MESSAGE",
			"ERROR_897_TUNING_OUTOFSYNC_MESSAGE",
		};

		const string errorCategory = "Error Messages/";

		/// <summary>
		/// Yes, Accept and Default trigger a reboot, No stops all further sends, and any other
		/// button is only logged.
		/// </summary>
		public void SyncErrorMessageBoxCallback(dortelor.tech.ui.MessageBoxConfig.Button button)
		{
			if (button == dortelor.tech.ui.MessageBoxConfig.Button.Yes || button == dortelor.tech.ui.MessageBoxConfig.Button.Accept || button == dortelor.tech.ui.MessageBoxConfig.Button.Default)
			{
				SyncErrorReboot();
			}
			else if (button == dortelor.tech.ui.MessageBoxConfig.Button.No)
			{
				DisableSend();
			}
			else 
			{
				Debug.LogWarning("SyncErrorMessageBoxCallback: Unhandled button: " + button.ToString());
			}
		}

		public void DisableSend()
		{
			disableSend = true;
		}

		public static void GetServerErrorTitleAndMessage(SkyApiSports.ErrorCode code, JObject responseNode, out string title, out string message)
		{
			// The enum's integer value indexes both tables directly, so it must fall within their
			// seven entries. Value 0 looks up the term "Error Messages/ERROR_DEFAULT_TITLE".
			title = _errorTitles[(int)code];
			message = _errorDescs[(int)code];

			title = LocalizationManager.GetTermTranslation(errorCategory + title);
			message = LocalizationManager.GetTermTranslation(errorCategory + message);

			// A server-supplied Title or Message replaces the localized text when present.
			if (responseNode != null)
			{
				title = responseNode.get("Title", title);
				message = responseNode.get("Message", message);
			}
			
			Debug.Assert(!string.IsNullOrEmpty(title), "Server Error Message: Title missing!");
			Debug.Assert(!string.IsNullOrEmpty(message), "Server Error Message: Message missing!");
		}

		public void ShowServerErrorMessageBox(SkyApiSports.ErrorCode code, JObject responseNode = null, dortelor.tech.ui.MessageBoxButtonCallback cb = null)
		{
			string title;
			string message;
			GetServerErrorTitleAndMessage(code, responseNode, out title, out message);

			if (cb == null)
			{
				// Without a caller callback, the sync-error handler decides between rebooting and
				// disabling sends.
				cb = this.SyncErrorMessageBoxCallback;
			}
			
			var config = new dortelor.tech.ui.MessageBoxConfig(
			title,
			message,
			dortelor.tech.ui.MessageBoxConfig.ButtonConfig.Accept, //Force the user to be forced to take an action
			cb,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			dortelor.tech.ui.MessageBoxConfig.Size.Normal,
			true,
			true,
			true,
			"DialogServerError-" + code.ToString(),
			0,
			dortelor.tech.ui.MessageBoxConfig.Button.Close
			);
			config.LocalizeText();
			EventManager.Raise(new ShowMessageBoxEvent(config));
		}
		
		public void SyncErrorReboot()
		{
			// Reset removes the missing-model listener and drops any queued reasons and callbacks
			// before the reboot starts.
			Reset();
			MainBootstrap.isRestarting = true;
			queuedClientCallbacks = null;
			CoroutineManager.StartCoroutine(WaitForPendingLoads());
		}

		/// <summary>
		/// Yields each frame while ScreenManager is loading or transitioning. If
		/// ScreenManager.Instance is null, it proceeds at once.
		/// </summary>
		System.Collections.IEnumerator WaitForPendingLoads()
		{
			// Before we do a reboot, we need to wait for outstanding asset loads 
			while (ScreenManager.Instance != null &&
				(ScreenManager.Instance.IsLoadingInProgress || ScreenManager.Instance.IsInTransition))
			{
				yield return null;
			}

			SyncErrorReboot2();
		}
		
		public void SyncErrorReboot2()
		{
			CoroutineManager.StopAllCoroutines();

			if (SkyApiSports.GetSkyClient() != null)
			{
				SkyApiSports.GetSkyClient().StopAllCoroutines();
			}

			if (ModalDialogManager.Instance != null)
			{
				ModalDialogManager.Instance.StopAllCoroutines();
				ModalDialogManager.Instance.PurgeDialogStack();
			}
			
			dortelor.tech.ObjectPool.ObjectPool.IsRebooting = true;
			dortelor.tech.ObjectPool.ObjectPool.RecycleAll();
			
			CardManager.Instance.DestroyCardPools();
			
			AudioController.StopAll(0.1f);
			AudioInit.ReLoadAudio();

			// Started after the StopAllCoroutines call above, so this coroutine is not stopped by
			// it.
			CoroutineManager.StartCoroutine(SendRebootSignal());
		}

		System.Collections.IEnumerator SendRebootSignal()
		{
			// The RebootEvent is raised one frame later, which lets ManagerBehaviour tear down and
			// rebuild the managers.
			yield return null; // wait a frame because the other coroutines are still running.
			
			EventManager.Raise(new RebootEvent());
		}

		#endregion
	}
}
