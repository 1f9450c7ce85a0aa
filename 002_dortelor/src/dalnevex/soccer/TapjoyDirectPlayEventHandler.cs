/*
 * Receives Tapjoy event callbacks and copies the direct play event's content state into BBTapjoy's
 * VideoStatus. A successful send with no content, or any failed send, sets NotAvailable. Ready
 * content for the direct play event sets Ready, and content disappearing enables sync-on-pause
 * again and sets Finished.
 */
using UnityEngine;

namespace dalnevex.soccer
{
	public class TapjoyDirectPlayEventHandler : ITapjoyEvent 
	{
		public TapjoyDirectPlayEventHandler()
		{
		}
		
		public void SendEventSucceeded (TapjoyEvent tapjoyEvent, bool contentIsAvailable)
		{
			Debug.Log (">>> Tapjoy: SendEventSucceeded, contentIsAvailable: " + contentIsAvailable + " for event: " + tapjoyEvent.GetName());
			// Events are matched by name against BBTapjoy's directPlayEvent; other events that
			// send successfully leave the status as it is.
			if( tapjoyEvent.GetName() == BBTapjoy.Instance.directPlayEvent.GetName() && !contentIsAvailable )
			{
				BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.NotAvailable;
			}
		}

		public void ContentIsReady (TapjoyEvent tapjoyEvent, int status)
		{
			Debug.Log (">>> Tapjoy: ContentIsReady for event: " + tapjoyEvent.GetName() + " with status: " + status);
			if( tapjoyEvent.GetName() == BBTapjoy.Instance.directPlayEvent.GetName() )
			{
                BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.Ready;
            }
		}

		public void SendEventFailed (TapjoyEvent tapjoyEvent, string error)
		{
			Debug.Log (">>> Tapjoy: SendEventFailed for event: " + tapjoyEvent.GetName() + " with error: " + error);
			// Failures of any event, not only the direct play event, mark the video unavailable.
			BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.NotAvailable;
		}

		public void ContentDidAppear (TapjoyEvent tapjoyEvent)
		{
			Debug.Log (">>> Tapjoy: ContentDidAppear for event: " + tapjoyEvent.GetName());
		}

		public void ContentDidDisappear (TapjoyEvent tapjoyEvent)
		{
			Debug.Log (">>> Tapjoy: ContentDidDisappear for event: " + tapjoyEvent.GetName());
			// Runs when any event's content closes: it enables sync-on-pause with Reason
			// TapjoyVideo and marks the video Finished.
			EventManager.Raise(new EnableSyncOnPauseEvent() { Reason = "TapjoyVideo"} );
			BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.Finished;
		}

		public void DidRequestAction (TapjoyEvent tapjoyEvent, TapjoyEventRequest request)
		{
			Debug.Log (">>> Tapjoy: DidRequestAction type:" + request.type + ", identifier:" + request.identifier + ", quantity:" + request.quantity);
			// Completes every action request right away; besides the log line, nothing else is
			// done with it here.
			request.EventRequestCompleted();
		}
	}
}
