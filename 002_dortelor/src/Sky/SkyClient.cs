/*
 * Registers this installation with the Sky backend and sends requests to it. InitializeSky loads a
 * saved installation ID and secret from PlayerPrefs; when either is missing, it sends a request
 * whose response supplies both and saves them. It also copies the platform proxy setting into
 * static fields. SendRequest and SendEventsRequest differ only in host: each builds a SkyRequest
 * from the static ID, secret and config values, wraps it in a SkyRequestTracker and sends it, and
 * RequestComplete hands each finished tracker to the logger. Because the ID and secret are static,
 * any request built before initialization carries empty values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using dortelor.tech;
using dortelor;

namespace Sky
{
    public class SkyClient : MonoBehaviour
    {
        private static string InstallationPrefsKey = "SkyInstallationID";
        private static string SkySecretPrefsKey = "SkySecret";

        /// <summary>
        /// Static so that the static BuildSkyRequest can copy it into every request. string.Empty
        /// means not yet loaded or assigned, and InitializeSky treats it that way.
        /// </summary>
        public static string installationID = string.Empty;
        private static string skySecret = string.Empty;

        /// <summary>
        /// Set only by InitializeSky, and only when the platform proxy is enabled and its URI is
        /// absolute and well formed. SkyRequestTracker.Send reads both fields for each HTTP
        /// request.
        /// </summary>
        public static bool proxyEnabled;
        public static Uri proxyUri;

        /// <summary>
        /// Per-instance flag returned by IsSkyInitialized. It is set only once an ID and secret are
        /// available and cleared by ClearInstallationIDAndSecret.
        /// </summary>
        bool initialized = false;

        private SkyClientLogger logger;

        void Awake()
        {
            this.logger = new SkyClientLogger();
        }

        /// <summary>
        /// Coroutine, so the caller runs it with StartCoroutine. The callback receives true once an
        /// ID and secret are in place, and false when the request fails or returns an empty value
        /// for either.
        /// </summary>
        public IEnumerator InitializeSky(Action<bool> callback)
        {
            Debug.Log("Initializing Sky");

            var proxySettings = PlatformSettings.GetProxySettings();
            if (proxySettings.enabled)
            {
                var value = proxySettings.GetUri();
                // A malformed proxy value is ignored, which leaves the proxy fields as they were.
                if (Uri.IsWellFormedUriString(value,UriKind.Absolute))
                {
                    proxyEnabled = true;
                    proxyUri = new Uri(value);
                }
            }
            // Reading PlayerPrefs first lets an earlier successful run skip the network request.
            LoadInstallationAndSecret();

            if (installationID == string.Empty || skySecret == string.Empty)
            {
                var request = new Dictionary<string, object>();
                request["Parameters"] = new Dictionary<string, object>();

                // The request is built from the statics loaded just above, so it carries empty
                // values for whichever of the ID and secret is missing.
                SkyRequestTracker tracker = this.SendRequest("api/Generic_v1/HiIAmNewHere", request);

                // Polls once per frame. IsComplete turns true as soon as the tracker's HTTP
                // callback runs, including when no response arrived.
                while (!tracker.IsComplete())
                {
                    yield return null;
                }

                if (tracker.mIsSuccess)
                {
                    installationID = (string)tracker.mResponseNode["InstallDocID"];
                    skySecret = (string)tracker.mResponseNode["SecretKey"];

                    // Both values must be non-empty; a success status with an empty field still
                    // reports false and saves nothing.
                    if (installationID.Length > 0 && skySecret.Length > 0)
                    {
                        Debug.Log("Sky initialized successfully" + "\n" + "InstallID:" + installationID);
                        // Saved so that the next InitializeSky call takes the
                        // existing-installation branch.
                        SaveInstallationAndSecret(installationID, skySecret);
                        initialized = true;
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log("Found existing installation id: " + installationID);
                initialized = true;
                callback(true);
                yield break;
            }
        }

        public bool IsSkyInitialized()
        {
            return initialized;
        }

        private void LoadInstallationAndSecret()
        {
            installationID = PlayerPrefs.GetString(InstallationPrefsKey, string.Empty);
            skySecret = PlayerPrefs.GetString(SkySecretPrefsKey, string.Empty);
        }

        private void SaveInstallationAndSecret(string installID, string secret)
        {
            PlayerPrefs.SetString(InstallationPrefsKey, installID);
            PlayerPrefs.SetString(SkySecretPrefsKey, secret);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Static, so it can run without an instance. It clears only the stored prefs and leaves
        /// the in-memory statics and the initialized flag unchanged; ClearInstallationIDAndSecret
        /// clears those as well.
        /// </summary>
        public static void ClearInstallationIDAndSecretFromPlayerPrefs()
        {
            PlayerPrefs.SetString(InstallationPrefsKey, string.Empty);
            PlayerPrefs.SetString(SkySecretPrefsKey, string.Empty);
            PlayerPrefs.Save();
        }

        public void ClearInstallationIDAndSecret()
        {
            Debug.LogWarning("Wiping Sky Installation!");
            ClearInstallationIDAndSecretFromPlayerPrefs();
            installationID = string.Empty;
            skySecret = string.Empty;
            initialized = false;
        }

        #region SendRequest

        /// <summary>
        /// Sends to SkyConfig.skyHost; SendEventsRequest is identical except that it uses
        /// SkyConfig.skyEventsHost. With async true, JSON serialization runs off the main thread
        /// before the HTTP send.
        /// </summary>
        public SkyRequestTracker SendRequest(string modulePath, Dictionary<string, object> requestData, string[] UUIDs = null, bool sendTypeData = false, bool async = true)
        {
            return _SendRequest(SkyConfig.skyHost, modulePath, requestData, UUIDs, sendTypeData, async);
        }

        public SkyRequestTracker SendEventsRequest(string modulePath, Dictionary<string, object> requestData, string[] UUIDs = null, bool sendTypeData = false, bool async = true)
        {
            return _SendRequest(SkyConfig.skyEventsHost, modulePath, requestData, UUIDs, sendTypeData, async);
        }

        private SkyRequestTracker _SendRequest(string hostname, string modulePath, Dictionary<string, object> requestData, string[] UUIDs, bool sendTypeData, bool async)
        {
            SkyRequest skyRequest = BuildSkyRequest(requestData, UUIDs);

            // The tracker name is left empty, and modulePath becomes the URL path appended to
            // hostname.
            SkyRequestTracker tracker = new SkyRequestTracker(string.Empty, hostname, modulePath, skyRequest, sendTypeData);

            Debug.Log($"{tracker.GetHashCode()} _SendRequest {tracker.mPath}", "tracker");

            this.SendRequest(tracker, async);

            return tracker;
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void LogRequestSend(string url)
        {
        }

        /// <summary>
        /// Both paths pass RequestComplete as the tracker callback, so every finished request that
        /// gets a response is logged.
        /// </summary>
        public void SendRequest(SkyRequestTracker tracker, bool async = true)
        {
            if (async)
            {
                tracker.SendAsync(RequestComplete);
            }
            else
            {
                tracker.Send(RequestComplete);
            }
        }

        public void RequestComplete(SkyRequestTracker request)
        {
            logger.LogRequestComplete(request);
        }

        #endregion

        /// <summary>
        /// Static, and reads the current static ID and secret, so any request made before
        /// InitializeSky finishes goes out with empty credentials.
        /// </summary>
        static SkyRequest BuildSkyRequest(Dictionary<string, object> requestData, string[] UUIDs = null)
        {
            SkyRequest skyRequest = new SkyRequest();
            skyRequest.InstallationID = installationID;
            skyRequest.GameID = SkyConfig.gameID;
            skyRequest.SecretKey = skySecret;
            skyRequest.Version = SkyConfig.version;
            skyRequest.Vendor = SkyConfig.vendor;
            skyRequest.DeviceIDs = PlatformSettings.DeviceIDs;
            skyRequest.UUIDs = UUIDs;
            skyRequest.Lang = "English";
            // Reading TuningCache.Instance creates and initializes the cache on first use. The
            // signature can be null when the cache folder exists but no saved signature was found.
            skyRequest.TuningSignature = TuningCache.Instance.tuningSignature;
            skyRequest.Parameters = new Dictionary<string, object>();
            // A null requestData becomes an empty Data dictionary, so the request always has a
            // Data object.
            if (requestData == null)
            {
                skyRequest.Data = new Dictionary<string, object>();
            }
            else
            {
                // The caller's dictionary is assigned by reference, so the removal below also
                // changes the caller's object.
                skyRequest.Data = requestData;
                if (requestData.ContainsKey("TeamID"))
                {
                    // TeamID also stays in Data. Its string form additionally becomes the id query
                    // parameter in SkyRequestTracker.Send.
                    skyRequest.TeamID = requestData["TeamID"].ToString();
                }

                if (requestData.ContainsKey("UrlParams"))
                {
                    // The value must be a LinkedList of string pairs, or the cast throws. It is
                    // removed from Data so that it travels only in the query string, because
                    // UrlParams itself is excluded from JSON.
                    skyRequest.UrlParams = (LinkedList<KeyValuePair<string, string>>)requestData["UrlParams"];
                    requestData.Remove("UrlParams");

                }
            }

            return skyRequest;
        }

    }
}
