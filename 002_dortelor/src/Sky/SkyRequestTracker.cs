/*
 * Carries one Sky request through serialization, HTTP POST and response handling. SendAsync
 * serializes on a background thread and then calls Send on the main thread, or callers can call
 * Send directly; Send builds the JSON body and the URL with its query parameters and posts it.
 * RequestComplete records the status, parses the body into mResponseNode, passes any ServerTime
 * value on, and calls the stored callback. Callers such as SkyClient.InitializeSky can instead
 * poll IsComplete and then read mIsSuccess and mResponseNode. The Profile entry started before
 * sending is ended when the response arrives.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using dortelor;
using dortelor.tech;

using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData;

namespace Sky
{
    public class ForceUpgradeData
    {
        public string message;
        public string link;
    }

    public class SkyRequestTracker
    {
        /// <summary>
        /// Two shared serializer settings, chosen by mSendTypeData. The true entry uses
        /// TypeNameHandling.Auto, which writes type names for values whose runtime type differs
        /// from the declared type. Both settings omit null and default-valued members.
        /// </summary>
        static hhDictionary<bool,JsonSerializerSettings> writerSettings;

        public string mPostRequestData;
        public string mGETQueryString;

        public string mResponse;
        public string mHost;
        public string mName;
        public string mPath;
        public int mStartTime;
        public int mEndTime;
        public int mRetries;
        public int mResponseCode;

        public SkyRequest mRequest;
        public JObject mResponseNode;
        public HTTPRequest mHttpRequest;
        public Action<SkyRequestTracker> mCallbackAction;

        public RequestState mState;
        public bool mIsSuccess;
        public bool mIsStale;
        public bool mIsBuilt;
        public bool mSendTypeData;

        static SkyRequestTracker()
        {
            writerSettings = new hhDictionary<bool, JsonSerializerSettings>();
            writerSettings[true] = SerializerSettings.CreateWriterInstance(TypeNameHandling.Auto, System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
            writerSettings[false] = SerializerSettings.CreateWriterInstance(TypeNameHandling.None, System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
        }

        /// <summary>
        /// mPostRequestData starts null, so the first Send builds the body itself.
        /// </summary>
        public SkyRequestTracker(string name, string host, string path, SkyRequest request, bool sendTypeData = true)
        {
            mRequest = request;
            mPostRequestData = (null);
            mHost = host;
            mName = name;
            mPath = path;
            mSendTypeData = sendTypeData;
            ResetSendState();
        }

        /// <summary>
        /// Returns the tracker to its unsent flags only. mPostRequestData and mResponseNode are
        /// left as they are, so a resend reuses the already built body.
        /// </summary>
        public void ResetSendState()
        {
            mState = RequestState.Unsent;
            mIsBuilt = false;
            mIsStale = false;
            mIsSuccess = false;
        }

        public void BuildRequestData()
        {
            mPostRequestData = JsonConvert.SerializeObject(mRequest, Formatting.None, writerSettings[mSendTypeData]);
            // Type names from Unity's firstpass assembly are rewritten to name the SportsData
            // assembly and its build version. This matters only when mSendTypeData makes the
            // serializer write type names.
            mPostRequestData = mPostRequestData.Replace("Assembly-CSharp-firstpass, Version=0.0.0.0", "SportsData, Version=" + dortelor.game.BuildConfig.SportsDataAssemblyVersion);

            mIsBuilt = true;
        }

        public void SendAsync(Action<SkyRequestTracker> callback = null)
        {
            // The profile is started here, so the Send call scheduled below finds mPostRequestData
            // already built and does not start a second profile.
            Profile.StartProfile(mPath);
            mCallbackAction = callback;

            // Run the potentially expensive JSON serialization
            // off the main foreground thread.
            Loom.RunAsync(() =>
            {
                Debug.Log($"SendAsync - BuildRequestData {GetHashCode()}", "SkyRequest");
                BuildRequestData();

                // With that out of the way, handle the main thread
                // components of sending web requests.
                Loom.QueueOnMainThread(() =>
                {
                    Debug.Log($"SendAsync - Send {GetHashCode()}", "SkyRequest");
                    Send(callback);
                });
            });
        }

        public void Send(Action<SkyRequestTracker> callback = null)
        {
            mCallbackAction = callback;
            // A null body means SendAsync did not run, so profiling and serialization happen here
            // on the calling thread.
            if (mPostRequestData == null)
            {
                Profile.StartProfile(mPath);
                BuildRequestData();
            }

            byte[] bytes = Encoding.UTF8.GetBytes(mPostRequestData);

            StringBuilder sb = new StringBuilder(mHost);
            sb.Append(mPath);

            // Both entries are prepended, so the query starts with id (when TeamID is set), then
            // game, then the caller's pairs. Calling Send again on the same tracker prepends them
            // again.
            mRequest.UrlParams.AddFirst(new KeyValuePair<string, string>("game", "bbfootball"));
            if (!string.IsNullOrEmpty(mRequest.TeamID))
            {
                mRequest.UrlParams.AddFirst(new KeyValuePair<string, string>("id", mRequest.TeamID));
            }

            // The game pair makes the count at least one, so a query string is always appended.
            // Pairs are written as given, each followed by '&'; for example, TeamID 7 with no
            // caller pairs gives host+path+"?id=7&" followed by the game pair and a trailing '&'.
            if (mRequest.UrlParams.Count > 0)
            {
                sb.Append("?");

                foreach (var param in mRequest.UrlParams)
                {
                    sb.Append(param.Key).Append("=").Append(param.Value).Append("&");
                }
            }

            mHttpRequest = new BestHTTP.HTTPRequest(new Uri(sb.ToString()), BestHTTP.HTTPMethods.Post, false, RequestComplete);
            if (SkyClient.proxyEnabled)
            {
                mHttpRequest.Proxy = new HTTPProxy(SkyClient.proxyUri);
            }
            mHttpRequest.RawData = bytes;
            // Leaves the HTTP library's own retry enabled.
            mHttpRequest.DisableRetry = false;

            Debug.Log(string.Format("mHttpRequest.Send(); {0} {1}",sb, GetHashCode()), "SkyRequest");

            mHttpRequest.Send();
            mState = RequestState.Sent;
        }

        /// <summary>
        /// Stale also counts as complete, so pollers stop waiting; within this class mState is set
        /// only to Unsent, Sent and Complete.
        /// </summary>
        public bool IsComplete()
        {
            return ((mState == RequestState.Complete) || (mState == RequestState.Stale));
        }

        public void RequestComplete(HTTPRequest request, HTTPResponse response)
        {
            // Set first, so IsComplete turns true even when response is null and the method only
            // clears mIsSuccess.
            mState = RequestState.Complete;

            Profile.EndProfile(mPath);

            if (response != null)
            {
                mResponseCode = response.StatusCode;
                // Only 2xx status codes count as success; a parse failure below can still clear
                // it.
                mIsSuccess = (mResponseCode >= 200 && mResponseCode < 300);

                mResponse = response.DataAsText;

                Debug.Log($"{GetHashCode()}***************************** RequestComplete {mPath}", "tracker");

                Profile.StartProfile(mPath + "/decode");

                try
                {
                    mResponseNode = JObject.Parse(mResponse);
                }
                catch (Exception)
                {
                    // An unparsable body marks the request as failed and is written to
                    // invalidjson_error.response.json in the temporary cache folder, replacing any
                    // earlier copy. mResponseNode keeps whatever value it had before.
                    mIsSuccess = false;
                    string invalidjson_errorFilename = "invalidjson_error";
                    File.WriteAllText(Application.temporaryCachePath + "/" + invalidjson_errorFilename + ".response.json", mResponse);
                }

                Profile.EndProfile();

                if (mResponseNode != null)
                {

                    IDictionary<string, JToken> dictionary = mResponseNode;

                    // Any parsed response that carries ServerTime updates the shared server clock,
                    // whether or not the request succeeded.
                    if (dictionary.ContainsKey("ServerTime"))
                    {
                        double timestamp = dictionary["ServerTime"].ToObject<double>();
                        ServerTime.UpdateServerTime(timestamp);
                    }
                }

                if (!mIsSuccess)
                {
                    Debug.Log("Request Failed: " + request.Uri.ToString() + "\n" + "ResponseCode: " + response.StatusCode.ToString(), "SkyRequest");
                }

                // The callback is skipped for stale trackers, and also when response is null,
                // since this branch runs only with a response.
                if (mCallbackAction != null && !mIsStale)
                {
                    Profile.StartProfile(mPath + "/callback");
                    mCallbackAction(this);
                    Profile.EndProfile();
                }
            }
            else
            {
                mIsSuccess = false;
            }
        }
    }
}
