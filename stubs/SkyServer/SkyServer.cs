// Stand-in of the game's server (the "Sky" backend): a small HTTP server on 127.0.0.1 that answers the endpoints the
// game's Sky client calls, from the request, the state it has stored and the shipped tuning folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData;

namespace Sky.Server
{
    /// <summary>
    /// Every request is a POST of the client's SkyRequest JSON (InstallationID, SecretKey, GameID, TeamID, Data...).
    /// Paths are "api/&lt;module&gt;/&lt;call&gt;" (any module name, so SkyConfig.apiPath may be any "api/X/") and
    /// "events/". Every reply carries ServerTime (unix seconds); a bad request gets an HTTP error status and
    /// {"Error": status, "Title", "Message"}.
    /// </summary>
    public partial class SkyServer
    {
        /// <summary>
        /// Judges a submitted transaction. It receives the transaction JSON as the client sent it, with "StartState"
        /// set to the team's stored state (null for a new team), and answers in the shape of SportsData's
        /// ExecTransaction: {"valid": bool, "state": resulting full state, "faildescription", "error"}.
        /// The default, Replay, is SportsData's own validator (ExecTransaction) over the shipped tuning.
        /// </summary>
        public Func<JObject, JObject> ValidateTransaction;

        /// <summary>
        /// How long an events poll is held open when the team has no events.
        /// </summary>
        public TimeSpan EventsHold = TimeSpan.FromSeconds(20);

        /// <summary>
        /// "http://127.0.0.1:&lt;port&gt;/", set by Start; SkyConfig's hosts point here.
        /// </summary>
        public string BaseUrl { get; private set; }

        private class Install
        {
            public string Secret;
            public string GameID;
            public string TeamID;
        }

        private class SkyError : Exception
        {
            public int Status;
            public string Title;

            public SkyError(int status, string title, string message) : base(message)
            {
                Status = status;
                Title = title;
            }
        }

        private readonly string tuningFolder;
        private readonly object gate = new object();
        private readonly Dictionary<string, Install> installs = new Dictionary<string, Install>();
        private readonly Dictionary<string, JObject> teams = new Dictionary<string, JObject>();
        private readonly SortedDictionary<string, JObject> tuningDocs = new SortedDictionary<string, JObject>(StringComparer.Ordinal);
        private readonly object transactionGate = new object();
        private readonly Random random = new Random();
        private JObject tuningSignature;
        private TuningData tuning;
        private HttpListener listener;
        private CancellationTokenSource stopping;

        public SkyServer(string tuningFolder)
        {
            this.tuningFolder = tuningFolder;
            ValidateTransaction = Replay;
        }

        #region Host

        /// <summary>
        /// Reads the tuning folder, listens on a free port of 127.0.0.1 and returns the base URL.
        /// </summary>
        public string Start()
        {
            LoadTuning();
            stopping = new CancellationTokenSource();

            for (int attempt = 1; ; attempt++)
            {
                int port = FindFreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    candidate.Start();
                    listener = candidate;
                    BaseUrl = "http://127.0.0.1:" + port + "/";
                    break;
                }
                catch (HttpListenerException)
                {
                    // The port was taken between the probe and the start; try another.
                    candidate.Close();
                    if (attempt == 5)
                    {
                        throw;
                    }
                }
            }

            Task.Run(AcceptLoop);
            return BaseUrl;
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            // Close before waking held polls: a woken poll writing its reply while Close sends the pending
            // responses races on the response headers.
            listener.Close();
            listener = null;
            stopping.Cancel();
        }

        private static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptLoop()
        {
            var current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject reply;
            try
            {
                reply = await Answer(context.Request).ConfigureAwait(false);
            }
            catch (SkyError e)
            {
                status = e.Status;
                reply = ErrorReply(e.Status, e.Title, e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                reply = ErrorReply(500, "Server error", e.Message);
            }
            reply["ServerTime"] = Now();

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away or the server was stopped while the reply was pending.
            }
        }

        private static JObject ErrorReply(int code, string title, string message)
        {
            return new JObject
            {
                ["Error"] = code,
                ["Title"] = title,
                ["Message"] = message,
            };
        }

        private static double Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        }

        #endregion

        #region Routing

        private async Task<JObject> Answer(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                throw new SkyError(405, "Bad request", "Only POST is served, not " + request.HttpMethod + ".");
            }

            string call = CallName(request.Url.AbsolutePath);
            JObject body = ReadBody(request);
            JObject data = body["Data"] as JObject ?? new JObject();

            if (call == "HiIAmNewHere")
            {
                return Register(body);
            }

            Install install = Authenticate(body);
            switch (call)
            {
                case "GetServerTime":
                    return new JObject { ["Error"] = 0 };
                case "GetAllTuningData":
                    return GetAllTuningData();
                case "GetTuningData":
                    return GetTuningData(data);
                case "SubmitTransaction":
                    return SubmitTransaction(install, data);
                case "GetServerGameState":
                    return GetServerGameState(install, data);
                case "FindRandomTeams":
                    return FindRandomTeams(data, false);
                case "FindRandomTeamByRating":
                    return FindRandomTeams(data, true);
                case "Matchmaking/FindOpponents":
                    return FindOpponents(data);
                case "Tournament/GetRewardTier":
                    return GetRewardTier(data);
                case "Tournament/GetLeaderboards":
                    return GetLeaderboards(data);
                case "Tournament/GetTournamentRankHistory":
                    return GetTournamentRankHistory(data);
                case "events":
                    return await PollEvents(data, request.QueryString["id"]).ConfigureAwait(false);
                default:
                    throw new SkyError(404, "Unknown call", "The server has no call '" + call + "'.");
            }
        }

        /// <summary>
        /// "/api/Sports_v1/Tournament/GetRewardTier" gives "Tournament/GetRewardTier"; "/events/" gives "events".
        /// </summary>
        private static string CallName(string path)
        {
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 2 && parts[0] == "api")
            {
                return string.Join("/", parts.Skip(2));
            }
            return string.Join("/", parts);
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new SkyError(400, "Bad request", "The request has no body.");
            }
            try
            {
                return ParseObject(text);
            }
            catch (JsonException e)
            {
                throw new SkyError(400, "Bad request", "The request body is not a JSON object: " + e.Message);
            }
        }

        /// <summary>
        /// Keeps strings as written (no date conversion), so stored documents go back to the client unchanged.
        /// </summary>
        private static JObject ParseObject(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return JObject.Load(reader);
            }
        }

        #endregion

        #region Installs

        private JObject Register(JObject body)
        {
            string installId = Guid.NewGuid().ToString("N");
            string secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (gate)
            {
                installs[installId] = new Install { Secret = secret, GameID = (string)body["GameID"] };
            }
            return new JObject
            {
                ["Error"] = 0,
                ["InstallDocID"] = installId,
                ["SecretKey"] = secret,
            };
        }

        private Install Authenticate(JObject body)
        {
            string installId = (string)body["InstallationID"];
            string secret = (string)body["SecretKey"];
            lock (gate)
            {
                Install install;
                if (string.IsNullOrEmpty(installId) || !installs.TryGetValue(installId, out install) || install.Secret != secret)
                {
                    throw new SkyError(401, "Unknown install", "This install is not registered with the server.");
                }
                return install;
            }
        }

        #endregion

        #region Tuning

        /// <summary>
        /// Each "&lt;section&gt;.json" is a DBDoc {"_id", "_rev", "Data"}; a file without _id or _rev gets the
        /// section name and a revision made from its content.
        /// </summary>
        private void LoadTuning()
        {
            tuningDocs.Clear();
            var content = new StringBuilder();
            var revisions = new StringBuilder();
            foreach (string file in Directory.GetFiles(tuningFolder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                string section = Path.GetFileNameWithoutExtension(file);
                string text = File.ReadAllText(file);
                JObject doc = ParseObject(text);
                if (doc["_id"] == null)
                {
                    doc["_id"] = section;
                }
                if (doc["_rev"] == null)
                {
                    doc["_rev"] = "1-" + Sha1(text).Substring(0, 32);
                }
                tuningDocs[section] = doc;
                content.Append(section).Append('\n').Append(text).Append('\n');
                revisions.Append(section).Append('|').Append((string)doc["_rev"]).Append('\n');
            }
            tuningSignature = new JObject
            {
                ["BaseSHA1"] = Sha1(content.ToString()),
                ["DiffSHA1"] = Sha1(revisions.ToString()),
            };

            // The same sections as SportsData's types, for replaying transactions.
            tuning = new TuningData();
            tuning.Load(tuningFolder, new TuningDBDocInfo());
        }

        private static string Sha1(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>
        /// The signature and each section's revision; the client fetches changed sections with GetTuningData.
        /// </summary>
        private JObject GetAllTuningData()
        {
            var sections = new JObject();
            foreach (var pair in tuningDocs)
            {
                sections[pair.Key] = new JObject
                {
                    ["_id"] = pair.Value["_id"].DeepClone(),
                    ["_rev"] = pair.Value["_rev"].DeepClone(),
                };
            }
            return new JObject
            {
                ["Error"] = 0,
                ["Data"] = new JObject
                {
                    ["TuningSignature"] = tuningSignature.DeepClone(),
                    ["TuningSections"] = sections,
                },
            };
        }

        /// <summary>
        /// The named sections' documents, under "docs" when ReturnDocsAsChildren is set, else beside Error. Names
        /// the server does not have are left out.
        /// </summary>
        private JObject GetTuningData(JObject data)
        {
            var names = data["Sections"] as JArray;
            if (names == null)
            {
                throw new SkyError(400, "Bad request", "GetTuningData needs a Sections list.");
            }
            var docs = new JObject();
            foreach (var name in names.Values<string>())
            {
                JObject doc;
                if (name != null && tuningDocs.TryGetValue(name, out doc))
                {
                    docs[name] = doc.DeepClone();
                }
            }

            var reply = new JObject { ["Error"] = 0 };
            if ((bool?)data["ReturnDocsAsChildren"] ?? false)
            {
                reply["docs"] = docs;
            }
            else
            {
                reply.Merge(docs);
            }
            return reply;
        }

        #endregion

        #region Game state

        /// <summary>
        /// Runs ValidateTransaction on Data.Transaction; a valid one stores the resulting state for the team (with a
        /// private code when it has none yet) and links the team to the install. An invalid one answers Error 800
        /// (sync) with Title and Message. One transaction is judged at a time, each from the state the last left.
        /// </summary>
        private JObject SubmitTransaction(Install install, JObject data)
        {
            var transaction = data["Transaction"] as JObject;
            var resultState = transaction != null ? transaction["ResultState"] as JObject : null;
            if (resultState == null)
            {
                throw new SkyError(400, "Bad request", "SubmitTransaction needs a Transaction with a ResultState.");
            }
            string teamId = (string)data["TeamID"] ?? (string)resultState["_id"];
            if (string.IsNullOrEmpty(teamId))
            {
                throw new SkyError(400, "Bad request", "The transaction names no team.");
            }

            lock (transactionGate)
            {
                JObject stored;
                lock (gate)
                {
                    teams.TryGetValue(teamId, out stored);
                }
                transaction["StartState"] = stored != null ? stored.DeepClone() : JValue.CreateNull();

                JObject verdict = ValidateTransaction(transaction);
                if (verdict == null)
                {
                    throw new SkyError(500, "Transaction failed", "No verdict.");
                }

                var reply = new JObject { ["TransactionID"] = transaction["id"]?.DeepClone() };
                var state = verdict["state"] as JObject;
                if (((bool?)verdict["valid"] ?? false) && state != null)
                {
                    var user = state["user"] as JObject;
                    lock (gate)
                    {
                        if (user != null && string.IsNullOrEmpty((string)user["privateCode"]))
                        {
                            user["privateCode"] = NewPrivateCode();
                        }
                        teams[teamId] = state;
                        install.TeamID = teamId;
                    }
                    reply["Error"] = 0;
                    reply["Valid"] = true;
                    if (user != null)
                    {
                        reply["PrivateCode"] = user["privateCode"].DeepClone();
                    }
                }
                else
                {
                    reply["Error"] = 800;
                    reply["Valid"] = false;
                    reply["Title"] = "Sync error";
                    reply["Message"] = (string)verdict["faildescription"] ?? (string)verdict["error"]
                        ?? "The transaction did not validate: " + (string)verdict["validation_result"];
                }
                return reply;
            }
        }

        /// <summary>
        /// The default verdict: SportsData's ExecTransaction replays the transforms on StartState with the shipped
        /// tuning and compares the outcome with the client's ResultState. CupModeSim's opponent cache is static, so
        /// in-process it holds the client's teams: the replay starts with it empty, as a server of its own would,
        /// and the client's entries are put back after it.
        /// </summary>
        private JObject Replay(JObject transaction)
        {
            var clientOpponents = new Dictionary<string, dortelor.tech.hhDictionary<CupModeTeam, GameStateData>>(CupModeSim.OpponentGameStateData());
            CupModeSim.ClearOpponentGameStateData();
            var output = new MemoryStream();
            try
            {
                using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(transaction.ToString(Formatting.None)))))
                using (var writer = new StreamWriter(output))
                {
                    ExecTransaction.AcceptCallback(reader, writer, tuning);
                    writer.Flush();
                    return ParseObject(Encoding.UTF8.GetString(output.ToArray()));
                }
            }
            finally
            {
                CupModeSim.ClearOpponentGameStateData();
                foreach (var cup in clientOpponents)
                {
                    CupModeSim.OpponentGameStateData().Add(cup.Key, cup.Value);
                }
            }
        }

        /// <summary>
        /// A random 7-digit code no stored team holds. Called under gate.
        /// </summary>
        private string NewPrivateCode()
        {
            var taken = new HashSet<string>(teams.Values.Select(t => (string)t["user"]?["privateCode"]));
            string code;
            do
            {
                code = random.Next(1000000, 10000000).ToString();
            }
            while (taken.Contains(code));
            return code;
        }

        /// <summary>
        /// The state of the team named in Data.TeamID, else of the install's own team; no State when there is none.
        /// </summary>
        private JObject GetServerGameState(Install install, JObject data)
        {
            var reply = new JObject { ["Error"] = 0 };
            lock (gate)
            {
                string teamId = (string)data["TeamID"] ?? install.TeamID;
                JObject state;
                if (teamId != null && teams.TryGetValue(teamId, out state))
                {
                    reply["State"] = state.DeepClone();
                }
            }
            return reply;
        }

        /// <summary>
        /// A copy of the state stored for the team, or null.
        /// </summary>
        public JObject GetTeamState(string teamId)
        {
            lock (gate)
            {
                JObject state;
                return teams.TryGetValue(teamId, out state) ? (JObject)state.DeepClone() : null;
            }
        }

        /// <summary>
        /// Stores a copy of the state as the team's, as an accepted transaction would (the host's
        /// way to put other teams on the server).
        /// </summary>
        public void PutTeamState(string teamId, JObject state)
        {
            lock (gate)
            {
                teams[teamId] = (JObject)state.DeepClone();
            }
        }

        #endregion
    }
}
