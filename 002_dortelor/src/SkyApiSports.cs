/*
 * Wraps a set of server API calls as Unity coroutines. Each public method builds a request
 * dictionary and sends it through the SkyClient returned by GetSkyClient. It waits on the returned
 * SkyRequestTracker with WaitForTracker, then reads the JSON reply: the integer "Error" field plus
 * endpoint-specific data for the caller's callback. Transport failures are mapped from the
 * tracker's response code to ErrorCode and broadcast through the static OnError hook; whether the
 * callback also runs on failure differs per method. Calls must be driven by a coroutine runner and
 * need a SkyClient in the scene.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;

using JObject = Newtonsoft.Json.Linq.JObject;
using JToken = Newtonsoft.Json.Linq.JToken;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using LeaderboardRankMap = SportsData.LeaderboardRankMap;
using UserIdentityType = SportsData.UserIdentityType;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SkyRequestTracker = Sky.SkyRequestTracker;
using Sky;


public static class SkyApiSports
{
    #region Usage
    /// <summary>
    /// Returns the cached client when it is set. Otherwise it searches the loaded scene with
    /// FindObjectOfType and caches what it finds. Because SkyClient is a Unity object, a destroyed
    /// cached client compares equal to null, so the next call searches again. Logs and returns null
    /// when no client exists.
    /// </summary>
    public static SkyClient GetSkyClient()
    {
        if (SkyApiSports.skyClient != null)
            return SkyApiSports.skyClient;
        
        SkyApiSports.skyClient = (SkyClient)UnityEngine.Object.FindObjectOfType(typeof(SkyClient));
        
        if (SkyApiSports.skyClient != null)
            return SkyApiSports.skyClient;
        
        SkyApiSports.Log("No Sky Client found!");
        return null;
    }

    /// <summary>
    /// Static cache filled by GetSkyClient and shared by every request method.
    /// </summary>
    static SkyClient skyClient;
    /// <summary>
    /// Timeout in seconds for WaitForTracker. It is compared against frame time summed from
    /// Time.deltaTime and is only checked about once per second of real time.
    /// </summary>
    static int requestTimeOutLimit = 30;
    #endregion

    #region Error handling
    /// <summary>
    /// Client-side classes of failure; the trailing comments give the response codes that
    /// GetErrorCode maps to each value. Every other code becomes Default, and Count is never
    /// produced by that mapping.
    /// </summary>
    public enum ErrorCode
    {
        Default,
        Server,             // 500
        ServerRestart,      // 502
        ServiceUnavailable, // 503
        Sync,               // 800
        Network,            // 801
        TuningOutOfSync,    // 897
        Count,
    };

    /// <summary>
    /// Pairs an ErrorCode with the JSON reply it came from, matching the two arguments OnError
    /// receives.
    /// </summary>
    public class ErrorData
    {
        public ErrorCode errorCode;
        public JObject data;

        public ErrorData(ErrorCode errorCode, JObject data)
        {
            this.errorCode = errorCode;
            this.data = data;
        }
    }

    /// <summary>
    /// Single static hook for request failures, taking the mapped ErrorCode and the reply body,
    /// which may be null. Assigning with = replaces any handler already attached, while += adds to
    /// it.
    /// </summary>
    public static Action<ErrorCode, JObject> OnError = null;


    /// <summary>
    /// Public way to raise OnError with an explicit code; does nothing when no handler is attached.
    /// </summary>
    public static void HandleError(ErrorCode code, JObject response = null)
    {
        if (SkyApiSports.OnError != null)
            SkyApiSports.OnError(code, response);
    }

    /// <summary>
    /// Maps a numeric response code to ErrorCode. Any code not listed, for example 404 or 200,
    /// falls through to Default.
    /// </summary>
    static ErrorCode GetErrorCode(int code)
    {
        ErrorCode errorCode = ErrorCode.Default;

        switch (code)
        {
            case 500: errorCode = ErrorCode.Server; break;
            case 502: errorCode = ErrorCode.ServerRestart; break;
            case 503: errorCode = ErrorCode.ServiceUnavailable; break;
            case 800: errorCode = ErrorCode.Sync; break;
            case 801: errorCode = ErrorCode.Network; break;
            case 897: errorCode = ErrorCode.TuningOutOfSync; break;
        }

        return errorCode;
    }

    /// <summary>
    /// Raises OnError for a finished tracker by mapping its mResponseCode and passing the parsed
    /// reply node as the data.
    /// </summary>
    static void HandleError(SkyRequestTracker tracker)
    {
        if (SkyApiSports.OnError != null)
            SkyApiSports.OnError(SkyApiSports.GetErrorCode(tracker.mResponseCode), tracker.mResponseNode);
    }
    #endregion

    #region Logging
    /// <summary>
    /// Writes the line to standard output and to the Debug logger under the given category, which
    /// is empty by default.
    /// </summary>
    static void Log(string line, string category="")
    {
        Console.WriteLine(line);
        Debug.Log(line, category);
    }
    #endregion

    #region Tracker 
    /// <summary>
    /// Polls the tracker once per frame until IsComplete is true or the timeout hits.
    /// Environment.TickCount marks a one-second real-time window; each time the window elapses, the
    /// tracker is checked for a missing HTTP request, a waiting message is logged and the window
    /// restarts. timer sums Time.deltaTime, so with the 30 second limit a tracker still pending
    /// after 30 seconds of frame time is closed at the next one-second check.
    /// </summary>
    static IEnumerator WaitForTracker(SkyRequestTracker tracker, string apiCall, bool logging=true)
    {
        int start = Environment.TickCount;
        bool timedout = false;
        float timer = 0f;
        while (!tracker.IsComplete() && !timedout)
        {
            int delta = Environment.TickCount - start;
            
            // Everything inside this block runs at most about once a second; between checks the
            // loop only yields.
            if (delta > 1000)
            {
                // A tracker without an HTTP request object is reported as an exception on each
                // check, but the wait carries on.
                if (tracker.mHttpRequest == null)
                    Debug.LogException(new Exception("SkyRequestTracker " + tracker.GetHashCode() + " for " + apiCall + " is null"));
                
                start = Environment.TickCount;
                
                if (!tracker.IsComplete() && logging)
                    SkyApiSports.Log(tracker.GetHashCode() + " " + start / 1000 + " Profile: Waiting on tracker.IsComplete " + apiCall, "tracker");
                
                // The timeout is tested only here, so a stalled request ends between 30 and about
                // 31 seconds of frame time.
                if (timer > requestTimeOutLimit)
                {
                    timedout = true;
                    // Completes the tracker with null arguments; the timedout flag ends the loop
                    // whatever IsComplete returns afterwards.
                    tracker.RequestComplete(null, null);
                }
            }

            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
        }

        // "start / 1000" in both log lines is the tick count in seconds at the last window start,
        // not the elapsed wait.
        if (logging)
            SkyApiSports.Log(tracker.GetHashCode() + " " + start / 1000 + " Completed " + apiCall, "tracker");
    }
    #endregion


    #region GetServerGameState
    /// <summary>
    /// Fetches the server's game state. On success the callback gets the reply's Error value and
    /// the "State" object deserialized with the SportsData reader settings, or null when "State" is
    /// absent or not an object. On transport failure it gets 1 and null, and OnError is raised.
    /// </summary>
    public static IEnumerator GetServerGameState(
        Action<int /* Error */, SportsData.GameStateData /* teamData */> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        string apiCall = SkyConfig.apiPath + "GetServerGameState";

        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, false);

        // The wait runs as a nested coroutine, so the code below resumes only after the tracker
        // completes or times out.
        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));
        
        const int DEFAULT_ERROR = 1;

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)response["Error"];
            JObject stateObject = response["State"] as JObject;
            SportsData.GameStateData serverGameState = null;
            if (stateObject != null)
            {
                JsonSerializer serializer = JsonSerializer.Create(SportsData.SerializerSettings.ReaderSettings);
                serverGameState = stateObject.ToObject<SportsData.GameStateData>(serializer);
            }

            if (scriptCallback != null)
                scriptCallback(iError, serverGameState);
        }
        else
        {
            if (scriptCallback != null) 
                scriptCallback(DEFAULT_ERROR, null);

            SkyApiSports.HandleError(tracker);
        }
    }
    #endregion

    #region GetAllTuningData
    /// <summary>
    /// Decides from the reply's "Type" field alone. A missing field falls back to an empty string
    /// and gives false; only the exact text "Upgrade" gives true.
    /// </summary>
    public static bool IsResponseForceUpgrade(ErrorCode errorCode, JObject response)
    {
        string Type = response.get("Type", string.Empty);

        return Type == "Upgrade";
    }

    /// <summary>
    /// Appends a key/value pair to the ordered list kept under "UrlParams" and creates the list on
    /// first use. Pairs keep insertion order, and duplicate keys stay as separate entries. An
    /// existing "UrlParams" value of any other type makes the cast throw InvalidCastException.
    /// </summary>
    public static void AddUrlParam(Dictionary<string, object> requestData, string key, string value)
    {
        object urlParams_ = null;
        
        if (!requestData.TryGetValue("UrlParams", out urlParams_))
            urlParams_ = new LinkedList<KeyValuePair<string, string>>();
        
        // Writing back changes nothing when the list already existed; it is what stores a newly
        // created list.
        requestData["UrlParams"] = urlParams_;
        ((LinkedList<KeyValuePair<string, string>>)urlParams_).AddLast(new KeyValuePair<string, string>(key, value));
    }

    /// <summary>
    /// Downloads every tuning section. With Error 0 the callback gets the "TuningSections" object
    /// from "Data". At session start the "TuningSignature" is also passed to TuningCache when it
    /// differs from the cached one. A failed request whose reply marks an upgrade gives the
    /// callback a ForceUpgradeData built from "Message" and "Link", with fallbacks, and does not
    /// raise OnError. Other failures give 1 and nulls and raise OnError.
    /// </summary>
    public static IEnumerator GetAllTuningData(
        bool                                  sessionStart,
        Action<int /* Error */             , 
               JObject /* tuningSections */,
               ForceUpgradeData /* force upgrade info */> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["SessionStart"] = sessionStart;

        string apiCall = SkyConfig.apiPath + "GetAllTuningData";

        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, false);

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));
        
        const int DEFAULT_ERROR = 1;

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)response["Error"];
            JObject sections = null;

            // When Error is non-zero, sections stays null but the callback still receives that
            // error code.
            if (iError == 0)
            {
                if (sessionStart)
                {
                    JObject signature = (JObject)response["Data"]["TuningSignature"];
                    if (TuningCache.Instance.tuningSignature != signature)
                        TuningCache.Instance.UpdateTuningSignature(signature);
                }

                sections = response["Data"]["TuningSections"] as JObject;
            }

            if (scriptCallback != null)
                scriptCallback(iError, sections, null);
        }
        else if (scriptCallback != null && tracker.mResponseNode != null)
        {
            // Only a failure that still has a parsed reply body is checked for a forced upgrade; a
            // null body goes to the last branch.
            bool forceUpgrade = IsResponseForceUpgrade(GetErrorCode(tracker.mResponseCode), tracker.mResponseNode);
            
            if (forceUpgrade)
            {
                ForceUpgradeData upgrade = new ForceUpgradeData {
                    message = tracker.mResponseNode.get<string>("Message", "Please upgrade to continue playing."),
                    link    = tracker.mResponseNode.get<string>("Link",    "http://www.games.example")
                };
                // The upgrade case is reported only through the callback, and OnError is left
                // unraised.
                scriptCallback(DEFAULT_ERROR, null, upgrade);
            }
            else
            {
                scriptCallback(DEFAULT_ERROR, null, null);
                SkyApiSports.HandleError(tracker);
            }
        }
        else
        {
            if (scriptCallback != null)
                scriptCallback(DEFAULT_ERROR, null, null);
            SkyApiSports.HandleError(tracker);
        }
    }
    #endregion

    #region GetTuningData
    /// <summary>
    /// Requests the named tuning sections with "ReturnDocsAsChildren" set. It passes the whole
    /// reply object, not a single section, to the callback along with its Error value. On transport
    /// failure only OnError is raised and the callback is not called.
    /// </summary>
    public static IEnumerator GetTuningData(
        bool sessionStart, 
        List<string> sections, 
        Action<int /* Error */, 
               JObject /*tuningDocument*/> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["SessionStart"] = sessionStart;
        requestData["Sections"] = sections;
        requestData["ReturnDocsAsChildren"] = true;

        string apiCall = SkyConfig.apiPath + "GetTuningData";

        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, false);
        
        // These calls, keyed by apiCall, bracket only the wait for the reply.
        MainBootstrap.StartEvent(apiCall);
        yield return CoroutineManager.StartCoroutine(WaitForTracker(tracker, apiCall));
        MainBootstrap.EndEvent(apiCall);

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)response["Error"];

            if (scriptCallback != null)
                scriptCallback(iError, response);
        }
        else
        {
            SkyApiSports.HandleError(tracker);
        }
    }
    #endregion
    
    #region SendToServer
    /// <summary>
    /// Sends a transaction and retries failed sends. ResultState must be set because its _id
    /// becomes the TeamID; the check throws when the coroutine first runs, before any request. func
    /// returns true whenever the HTTP request succeeded, even if the server rejected the
    /// transaction; a rejection raises a Sync error but still calls back with true. Only transport
    /// failures lead to retries and, once those run out, to a false callback and OnError.
    /// </summary>
    public static IEnumerator SubmitTransaction(string postReason, SportsData.TransactionData transaction, bool retry, Action<bool, JObject> scriptCallback)
    {
        if (transaction.ResultState == null) {
            throw new ArgumentNullException("transaction.ResultState");
        }
        SkyApiSports.Log("Sending Transaction to TransformEngine");

        Dictionary<string, object> requestData = new Dictionary<string, object>();

        requestData["Transaction"] = transaction;
        requestData["TeamID"] = transaction.ResultState._id;
        requestData["PostReason"] = postReason;

        bool showLoadingBar = false;

        string apiCall = SkyConfig.apiPath + "SubmitTransaction";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, true, showLoadingBar);

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        // func serves the first attempt and every retry, and it reads the same tracker, which is
        // reused for each resend.
        Func<bool> func = () =>
        {
            if (tracker.mIsSuccess)
            {
                SkyApiSports.Log(tracker.mResponse);
                
                JObject response = tracker.mResponseNode;

                int iError = (int)response["Error"];
                // Valid is read only when Error is 0, so an error reply does not need to carry it.
                bool valid = iError == 0 ? (bool)response["Valid"] : false;

                if (iError == 0 && valid)
                {
                    JToken privateCode = response.get("PrivateCode");
                    if (privateCode != null)
                    {
                        Manager<GameStateManager>.Instance.UpdateTeamPrivateCode(privateCode.ToString());
                    }
                    // If any transform created a new team, the long-lived connection is started
                    // once; break stops later CreateNewTeam entries from starting it again.
                    foreach (var transform in transaction.Transforms)
                    {
                        if (transform.Method == "CreateNewTeam")
                        {
                            #pragma warning disable 618
                            LongLivedConnection.Start(null);
                            #pragma warning restore 618
                            break;
                        }
                    }
                }
                else
                {
                    SkyApiSports.HandleError(ErrorCode.Sync, response);
                }

                if (scriptCallback != null)
                    scriptCallback(true, response); // We don't send failure since we want to refresh client even if it fails on server for whatever reasons

                return true;
            }

            return false;
        };

        // Retries run only when retry is true, the send failed and the response code is not 800
        // (Sync). At most five retries follow the first attempt, each after a 5 second wait. For
        // example, a server that returns 503 every time gives six sends and 25 seconds of waiting
        // before the failure callback.
        int retryCounter = 0;
        bool success = func();
        while (!success && retryCounter < 5 && GetErrorCode(tracker.mResponseCode) != ErrorCode.Sync)
        {
            if (!retry)
                break;

            retryCounter++;

            float secondsToDelay = 5f;
            SkyApiSports.Log(string.Format("SendToServer:[{0,4}] ServerRestart.  Waiting {1} Seconds.", Time.frameCount, secondsToDelay));
            yield return new WaitForSeconds(secondsToDelay);

            SkyApiSports.Log(string.Format("SendToServer:[{0,4}] ServerRestart.  Retrying.  Attempt #{1}", Time.frameCount, retryCounter));

            // The same tracker is reset and resent, so func and the final HandleError read the
            // newest attempt's result.
            tracker.ResetSendState();
            SkyApiSports.GetSkyClient().SendRequest(tracker, showLoadingBar);

            yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

            success = func();
        }

        // A success has already invoked the callback inside func, so nothing more is reported.
        if (success)
            yield break;

        if (scriptCallback != null)
            scriptCallback(false, null);

        SkyApiSports.HandleError(tracker);
    }

    /// <summary>
    /// Asks the server to restore an account from an identity type and key. With Error 0 the
    /// "GameState" object is deserialized using the Sky reader settings, not the SportsData ones
    /// used by GetServerGameState. On transport failure the callback gets 500 and null, and OnError
    /// is raised.
    /// </summary>
    public static IEnumerator AccountRecovery(UserIdentityType identityType, string identityKey,
        Action<int, SportsData.GameStateData> scriptCallback)
    {
        Log("Attempting account recovery");
        Dictionary<string, object> requestData = new Dictionary<string, object>();

        requestData["IdentityType"] = identityType;
        requestData["IdentityKey"] = identityKey;

        string apiCall = SkyConfig.apiPath + "AccountRecovery";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int error = (int)response["Error"];

            SportsData.GameStateData gameState = null;
            if (error == 0)
            {
                JObject stateObject = response["GameState"] as JObject;
                JsonSerializer serializer = JsonSerializer.Create(Sky.SkySerializer.ReaderSettings);
                gameState = stateObject != null ? stateObject.ToObject<SportsData.GameStateData>(serializer) : null;
            }

            if (scriptCallback != null)
                scriptCallback(error, gameState);
        }
        else
        {
            if (scriptCallback != null)
                scriptCallback(500, null);
            HandleError(tracker);
        }
    }
    #endregion

    #region Matchmaking
    /// <summary>
    /// Requests numteams teams within range of rating and also sends the local team id and data
    /// version. With Error 0, "TeamDocs" is converted with default serializer settings and its
    /// count is logged. On transport failure only OnError fires and the callback is not called.
    /// </summary>
    public static IEnumerator FindRandomTeamByRating(int rating, int range, int numteams,
        Action<int /*error*/, List<SportsData.GameStateData> /*teams*/> scriptCallback)

    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["Rating"] = rating;
        requestData["Range"] = range;
        requestData["NumTeams"] = numteams;
        requestData["TeamID"] = Manager<GameStateManager>.Instance.GetLocalTeamId();
        requestData["DataVersion"] = Manager<GameStateManager>.Instance.GetDataVersion();

        string apiCall = SkyConfig.apiPath + "FindRandomTeamByRating";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        
        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)response["Error"];
            List<SportsData.GameStateData> teams = null;

            if (iError == 0)
            {
                teams = response["TeamDocs"].ToObject<List<SportsData.GameStateData>>();
                Debug.LogWarning(tracker.GetHashCode() + " teams.Count=" + teams.Count,"tracker");
            }

            if (scriptCallback != null)
                scriptCallback(iError, teams);
        }
        else
        {
            SkyApiSports.HandleError(tracker);
        }
    }

    /// <summary>
    /// Same flow as FindRandomTeamByRating, but without the rating filters or the count log.
    /// </summary>
    public static IEnumerator FindRandomTeams(int numTeams, Action<int, List<SportsData.GameStateData>> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData["NumTeams"] = numTeams;
        requestData["TeamID"] = Manager<GameStateManager>.Instance.GetLocalTeamId();
        requestData["DataVersion"] = Manager<GameStateManager>.Instance.GetDataVersion();

        string apiCall = SkyConfig.apiPath + "FindRandomTeams";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        
        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            JObject response = tracker.mResponseNode;

            int iError = (int)response["Error"];
            List<SportsData.GameStateData> teams = null;

            if (iError == 0)
            {
                teams = response["TeamDocs"].ToObject<List<SportsData.GameStateData>>();
            }

            if (scriptCallback != null)
                scriptCallback(iError, teams);
        }
        else
        {
            SkyApiSports.HandleError(tracker);
        }
    }

    /// <summary>
    /// Asks the matchmaking service for opponents. The result starts with error 1 and an empty
    /// match list, so a transport failure hands the callback that default before OnError is raised.
    /// With Error 0, each entry in "Opponents" is read as a TeamTemplate and turned into game state
    /// using the current tuning and the opponent proxy's MatchFlowContext.
    /// </summary>
    public static IEnumerator FindOpponents(string TeamID, int numTeams, SportsData.GameType GameType, string TournamentUID, Action<int/*error*/, ServerMatchmaker.Result/*matchMakeResult*/> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        // DataVersion is sent as a fixed 9 here, where the other matchmaking calls read it from
        // GameStateManager.
        requestData["DataVersion"] = 9;
        requestData["TeamID"] = TeamID;
        requestData["GameType"] = GameType;
        requestData["TournamentUID"] = TournamentUID;
        requestData["NumTeams"] = numTeams;

        string apiCall = SkyConfig.apiPath + "Matchmaking/FindOpponents";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        ServerMatchmaker.Result matchMakerResult = new ServerMatchmaker.Result();
        int iError = 1;

        if (tracker.mIsSuccess)
        {
            var response = tracker.mResponseNode;
            iError = (int)response["Error"];
            if (iError == 0)
            {
                // MatchmakerData holds the same reply object, so the later removal of "Opponents"
                // also applies to it; it keeps every other field.
                matchMakerResult.MatchmakerData = response;

                var serializer = JsonSerializer.Create(SportsData.SerializerSettings.ReaderSettings);
                var opponents = response["Opponents"];
                foreach (JToken opponent in opponents)
                {
                    var template = opponent.ToObject<SportsData.TeamTemplate>(serializer);
                    GameStateManager gsm = Manager<GameStateManager>.Instance;

                    SportsData.GameStateProxy gsProxy = gsm.GetGameStateProxy(SportsData.TeamType.Opponent);
                    SportsData.GameStateData gs = template.ToGameStateData(gsm.tuning, gsProxy.GetDocument<SportsData.MatchFlowContext>());

                    matchMakerResult.Matches.Add(gs);
                }
                // Removal happens only after every opponent has been converted; the converted game
                // states live in Matches instead.
                response.Remove("Opponents");
            }
            if (scriptCallback != null)
                scriptCallback(iError, matchMakerResult);
        }
        else
        {
            if (scriptCallback != null)
                scriptCallback(iError, matchMakerResult);

            HandleError(tracker);
        }
    }
    #endregion

    #region Tournament
    /// <summary>
    /// Fetches the reward tier for a team in a tournament and passes the raw reply with its Error
    /// value. Transport failures only raise OnError.
    /// </summary>
    public static IEnumerator GetRewardTier(string teamID, string tournamentID, Action<int, JObject> scriptCallback)
    {
        var requestData = new Dictionary<string, object>
        {
            ["TeamID"] = teamID,
            ["TournamentUID"] = tournamentID
        };

        var apiCall     = SkyConfig.apiPath + "Tournament/GetRewardTier";
        var ur          = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        var tracker     = ur as SkyRequestTracker;

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            var response = tracker.mResponseNode;
            var error    = (int)response["Error"];

            if (scriptCallback != null)
                scriptCallback(error, response);
        }
        else
            SkyApiSports.HandleError(tracker);
    }

    /// <summary>
    /// Requests leaderboards for one tournament, sent as a single-item list. The reply holds the
    /// board under a key equal to tournamentID. If that key is missing or yields no map, the error
    /// passed on becomes 1 even when the server reported 0.
    /// </summary>
    public static IEnumerator GetTournamentLeaderboard(string teamID, string tournamentID, Action<int, LeaderboardRankMap> scriptCallback)
    {
        var requestData = new Dictionary<string, object>();

        requestData ["TeamID"] = teamID;
        var tournamentList = new List<string>(){ tournamentID };
        requestData ["TournamentUIDs"] = tournamentList;

        var apiCall     = SkyConfig.apiPath + "Tournament/GetLeaderboards" ;
        var ur          = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        var tracker     = ur as SkyRequestTracker;

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            var response = tracker.mResponseNode;
            int iError = (int)response["Error"];
            LeaderboardRankMap rankMap = null;

            if (iError == 0)
            {
                JsonSerializer serializer = JsonSerializer.Create(Sky.SkySerializer.ReaderSettings);
                var data = response.get(tournamentID);

                if (data != null)
                {
                    rankMap = data.ToObject<LeaderboardRankMap>(serializer);
                }

                if (rankMap == null)
                    iError = 1;
            }

            if (scriptCallback != null)
                scriptCallback(iError, rankMap);
        }
        else
            SkyApiSports.HandleError(tracker);
    }

    /// <summary>
    /// Fetches rank history for several teams in a season. With Error 0, the "Result" object is
    /// converted to a string-to-int dictionary. seasonID is passed back in the callback so a caller
    /// with several requests in flight can tell the replies apart. Transport failures only raise
    /// OnError.
    /// </summary>
    public static IEnumerator GetTournamentRank(List<string> teamIDs, string seasonID, Action<int, string, Dictionary<string, int>> scriptCallback)
    {
        var requestData = new Dictionary<string, object>();
        requestData ["TeamIDs"]   = teamIDs;
        requestData ["SeasonID"] = seasonID;

        var apiCall     = SkyConfig.apiPath + "Tournament/GetTournamentRankHistory" ;
        var ur          = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        var tracker     = ur as SkyRequestTracker;

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            var response = tracker.mResponseNode;
            int iError = (int)response["Error"];
            Dictionary<string, int> ranks = null;

            if (iError == 0)
            {
                var result = (JObject)response["Result"];

                ranks = result.ToObject<Dictionary<string, int>>();
            }

            if (scriptCallback != null)
                scriptCallback(iError, seasonID, ranks);
        }
        else
            SkyApiSports.HandleError(tracker);
    }
    #endregion

    #region TimeSync
    /// <summary>
    /// Calls GetServerTime and reports only an error code: the reply's "Error" with 0 as the
    /// fallback, or 1 on transport failure. Unlike the other calls, it never raises OnError.
    /// </summary>
    internal static IEnumerator SyncTimeWithServer(
        Action<int /* Error */> scriptCallback)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();

        string apiCall = SkyConfig.apiPath + "GetServerTime";

        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);

        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if (tracker.mIsSuccess)
        {
            if (scriptCallback != null)
                scriptCallback(tracker.mResponseNode.get<int>("Error", 0));
        }
        else if (scriptCallback != null)
        {
            scriptCallback(1);
        }
    }
    #endregion

    #region Kiip
    /// <summary>
    /// Forwards a Kiip reward's moment, quantity, transaction and signature to the server along
    /// with the local team id. It returns the raw reply with its Error value; transport failures
    /// only raise OnError.
    /// </summary>
    public static IEnumerator ProcessKiipReward(string momentId, int quantity, string transactionId, string signature, Action<int, JObject> scriptCallback)
    {
        Debug.Log("[Kiip] moment_id: " + momentId);
        Debug.Log("[Kiip] trasaction_id: " + transactionId);
        Debug.Log("[Kiip] signature: " + signature);

        Dictionary<string, object> requestData = new Dictionary<string, object>();

        requestData["TeamID"] = Manager<GameStateManager>.Instance.GetLocalTeamId();
        requestData["MomentID"] = momentId;
        requestData["Quantity"] = quantity;
        requestData["TransactionID"] = transactionId;
        requestData["Signature"] = signature;
        string apiCall = SkyConfig.apiPath + "ProcessKiipReward";
        SkyRequestTracker tracker = SkyApiSports.GetSkyClient().SendRequest(apiCall, requestData, null, false, true);
        yield return CoroutineManager.StartCoroutine(SkyApiSports.WaitForTracker(tracker, apiCall));

        if(tracker.mIsSuccess)
        {
            var response = tracker.mResponseNode;
            var iError = (int)response["Error"];

            if (scriptCallback != null)
                scriptCallback(iError, response);
        }
        else
        {
            SkyApiSports.HandleError(tracker);
        }
    }
    #endregion

}
