/*
 * Holds the body of one Sky request (credentials, game and client identifiers, tuning signature,
 * device IDs and request data), which SkyRequestTracker serializes to JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using dortelor;
using dortelor.tech;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SportsData;

namespace Sky
{
    public class SkyRequest
    {
        public string InstallationID;
        public string GameID;
        public string SecretKey;
        public string Version;
        public string Vendor;
        public string Lang;
        public string TeamID;
        public string[] UUIDs;
        public TuningSignature TuningSignature;

        public Dictionary<string, object> DeviceIDs;
        public Dictionary<string, object> Parameters;
        public Dictionary<string, object> Data;

        /// <summary>
        /// Excluded from the JSON body; SkyRequestTracker.Send turns these pairs into the URL query
        /// string.
        /// </summary>
        [JsonIgnore]
        public LinkedList<KeyValuePair<string, string>> UrlParams = new LinkedList<KeyValuePair<string, string>>();

    }
}
