/*
 * Keeps a repeating long-poll request to the "events/" endpoint for one team. It turns each batch
 * of returned events into reward grants or video removals and acknowledges them on the next
 * request. Start clears the tracker and runs Initialize as a coroutine, which sends the first
 * request and then loops while keepAlive holds. On each pass it waits for the tracker to complete,
 * backs off on failure or handles the response on success, then sends a fresh request carrying
 * delete entries for the handled events. The tracker, team ID, keepAlive flag and back-off time
 * are static state shared by all these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sky;
using SportsData;
using dalnevex.soccer;

namespace Sky
{
    public static class LongLivedConnection
    {
        /// <summary>
        /// Lower bound of the failure back-off; the cap is four times this, so successive failures
        /// wait 10, 20, 40, 40 seconds.
        /// </summary>
        private const float backOffSecondsMin = 10f;

        private static string mTeamID;
        /// <summary>
        /// The request in flight; null means none is outstanding, which EstablishNewConnection
        /// needs before it will send another.
        /// </summary>
        private static SkyRequestTracker tracker = null;
        /// <summary>
        /// Read only at the top of each loop pass in Initialize, so clearing it ends polling once
        /// the current request completes.
        /// </summary>
        private static bool keepAlive = true;

        private static float backOffSeconds = backOffSecondsMin;
        public static void SetKeepAlive(bool keepAlive)
        {
            LongLivedConnection.keepAlive = keepAlive;
        }
        /// <summary>
        /// Resetting tracker first lets EstablishNewConnection send a new request; a null teamID
        /// falls back to the local team from GameStateManager.
        /// </summary>
        public static void Start(string teamID = null)
        {
            tracker = null;

            CoroutineManager.StartCoroutine(Initialize(teamID ?? Manager<GameStateManager>.Instance.GetLocalTeamId()));
        }
        
        public static void Stop()
        {
            keepAlive = false;
            if (tracker != null)
                tracker.mIsStale = true;
        }
        
        public static IEnumerator Initialize(string teamID)
        {
            mTeamID = teamID;
            // False means a tracker already existed, so this coroutine exits without touching that
            // request.
            var established = EstablishNewConnection();
            
            if (!established)
                yield break;

            while (keepAlive)
            {
                while (!tracker.IsComplete())
                    yield return new UnityEngine.WaitForSeconds(.5f);

                List<LongLivedEventDeleteData> handledEvents = null;
                
                if (tracker.mIsSuccess == false)
                {    // if the last request failed, back off
                    yield return new UnityEngine.WaitForSeconds(backOffSeconds);
                    // Doubling with a 40-second ceiling: 10 becomes 20, then 40, then stays 40.
                    backOffSeconds = Math.Min(backOffSeconds * 2f, backOffSecondsMin * 4f);   // back off more each time
                }
                else
                {
                    // successful request resets back off time
                    backOffSeconds = backOffSecondsMin;
                    // Events are read only after a successful request, so after a failure the next
                    // request has no Delete list.
                    handledEvents = HandleLongLivedResponse();                    
                }
                
                // Must be cleared first, because EstablishNewConnection sends only when tracker is
                // null; its return value is ignored here.
                tracker = null;
                EstablishNewConnection(handledEvents);
            }
        }
        
        /// <summary>
        /// Builds a body with TeamID and, when given, a Delete array acknowledging handled events,
        /// then sends it and stores the tracker; returns false without sending if a request is
        /// already tracked.
        /// </summary>
        private static bool EstablishNewConnection(List<LongLivedEventDeleteData> toDelete = null)
        {
            if (tracker == null)
            {
                var blob = new Dictionary<string, object>();
                if (toDelete != null)
                    blob["Delete"] = toDelete.ToArray();
                blob["TeamID"] = mTeamID;
                var uri = "events/";
                tracker = SkyApiSports.GetSkyClient().SendEventsRequest(uri, blob, new[] { mTeamID }, false, true);
                
                return true;
            }

            return false;
        }

        private static List<LongLivedEventDeleteData> HandleLongLivedResponse()
        {
            Debug.Assert(tracker != null && tracker.IsComplete());

            // A transport exception returns null, so nothing is acknowledged on the next request.
            if (tracker.mHttpRequest.Exception != null)
                return null;
            
            var result = tracker.mResponseNode;
            var handledEvents = new List<LongLivedEventDeleteData>();

            var serializer = JsonSerializer.Create(SkySerializer.ReaderSettings);
            var events = result?.get("Events");
            if (events != null)
            {
                // Each event's Data becomes the subclass EventDataConverter picks from its
                // EventType string, which makes the casts below match their cases.
                var eventData = events.ToObject<List<LongLivedEvent>>(serializer);

                foreach (var ev in eventData)
                {
                    switch (ev.Data.EventType)
                    {
                        case LongLivedEventType.None:
                            Debug.LogError("Invalid event type received");
                            break;
                        case LongLivedEventType.ThirdPartyReward:
                            HandleThirdPartyRewardEvent((ThirdPartyRewardEventData)ev.Data);
                            break;
                        case LongLivedEventType.ThirdPartyVideoValidation:
                            HandleThirdPartyValidationEvent((ThirdPartyVideoValidationData)ev.Data);
                            break;
                        default:
                            Debug.LogError("No event handler hooked up for event type: " + ev.Data.EventType);
                            break;
                    }

                    // Added after the switch for every event, including None and unhandled types,
                    // so each received event is acknowledged whether or not a handler ran.
                    handledEvents.Add(new LongLivedEventDeleteData(ev._id, ev._rev));
                }
            }
            return handledEvents;
        }

        public static void HandleThirdPartyValidationEvent(ThirdPartyVideoValidationData e)
        {
            Debug.Log("HandleThirdPartyValidationEvent:" + e.VideoHash);
            var param = new TransformApi.VideoRemoveParams();
            param.videoHash = e.VideoHash;
            param._id = e._id;

            Manager<GameStateManager>.Instance.DoTransform<TransformApi.VideoRemoveParams>(
                TransformApi.RemoveVideoRequest,
                param);
        }
        /// <summary>
        /// Adds the reward locally and may show the reward screen before sending the server
        /// transform; debugSkipDoTransform skips only that transform, whose Vendor is the current
        /// billing platform name.
        /// </summary>
        public static void HandleThirdPartyRewardEvent(ThirdPartyRewardEventData e, bool debugSkipDoTransform = false)
        {
            RewardData reward = e.Reward;
            // Returning here sends no transform, yet HandleLongLivedResponse still acknowledges
            // the event.
            if (reward == null)
            {
                Debug.Log("reward is null wtf");
                return;
            }
            
            var generalReward = RewardedVideoManager.CreateGeneralRewardForVideo(reward);

            GeneralRewardManager.Instance.Add(generalReward);
            GoToGeneralRewardScreen();

            if (!debugSkipDoTransform)
            {
                var param = new TransformApi.GiveThirdPartyRewardParams();
                param._id = e._id;
                param.Claimed = e.Claimed;
                param.Reward = reward;
                param.Type = e.Type;
                param.Vendor = Unibiller.BillingPlatform.ToString();

                Manager<GameStateManager>.Instance.DoTransform<TransformApi.GiveThirdPartyRewardParams>(
                   TransformApi.GiveThirdPartyReward,
                   param);
            }
        }

        /// <summary>
        /// Presents rewards only outside interactivity and when none of the reward, boot,
        /// pre-match, match or card-select scenes is active; otherwise nothing is shown here.
        /// </summary>
        private static void GoToGeneralRewardScreen()
        {
            var isInteractivity = Interactivity.InteractivityManager.IsInInteractivy();
            if (!isInteractivity && !ScreenManager.Instance.GetIsSceneActive(Scenes.GeneralRewards)
                && !ScreenManager.Instance.GetIsSceneActive(Scenes.Boot)
                && !ScreenManager.Instance.GetIsSceneActive(Scenes.PreMatchFlow)
                && !ScreenManager.Instance.GetIsSceneActive(Scenes.MatchFlow)
                && !ScreenManager.Instance.GetIsSceneActive(Scenes.MatchFlowCardSelect))
            {
                RewardedVideoManager.Instance.PresentRewards(null);
            }
        }
    }


    public class EventDataConverter : dortelor.tech.JsonCreationConverter<LongLivedEventData>
    {
        /// <summary>
        /// A missing EventType property or an unrecognized name falls back to the base
        /// LongLivedEventData type.
        /// </summary>
        protected override LongLivedEventData Create(Type objectType, JObject jObject)
        {
			string key = "EventType";
            string type = (string)(jObject.Property(key));
			
			switch( type )
			{
				case "ThirdPartyReward" : 
				 return new ThirdPartyRewardEventData(); 
				case "ThirdPartyVideoValidation" : 
					return new ThirdPartyVideoValidationData();
				default :
					return new LongLivedEventData();
			}
        }

        /// <summary>
        /// The converter is used only for reading; writing throws.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

    }
}
