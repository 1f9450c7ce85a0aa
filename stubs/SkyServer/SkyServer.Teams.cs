// Stand-in of the game's server (the "Sky" backend): matchmaking and tournaments over the stored teams, and the
// events each team's long-lived connection polls for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sky.Server
{
    public partial class SkyServer
    {
        private readonly Dictionary<string, List<JObject>> events = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, TaskCompletionSource<bool>> eventSignals = new Dictionary<string, TaskCompletionSource<bool>>();

        #region Matchmaking

        /// <summary>
        /// Stored teams other than Data.TeamID, in random order.
        /// </summary>
        private List<JObject> OtherTeams(JObject data)
        {
            string teamId = (string)data["TeamID"];
            lock (gate)
            {
                return teams.Where(t => t.Key != teamId)
                            .Select(t => (JObject)t.Value.DeepClone())
                            .OrderBy(t => random.Next())
                            .ToList();
            }
        }

        /// <summary>
        /// A team's rating as the game counts it: the sum of its lineup players' skill.
        /// </summary>
        private static double Rating(JObject state)
        {
            double rating = 0;
            foreach (var id in LineupIds(state))
            {
                rating += (double?)state["players"]?[id]?["skill"] ?? 0;
            }
            return rating;
        }

        private static IEnumerable<string> LineupIds(JObject state)
        {
            var ids = state["team"]?["lineup"]?["players"] as JArray;
            return ids != null ? ids.Values<string>() : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Up to NumTeams full states in TeamDocs; by rating, only teams within Range of Rating.
        /// </summary>
        private JObject FindRandomTeams(JObject data, bool byRating)
        {
            int count = (int?)data["NumTeams"] ?? 1;
            IEnumerable<JObject> found = OtherTeams(data);
            if (byRating)
            {
                double rating = (double?)data["Rating"] ?? 0;
                double range = (double?)data["Range"] ?? 0;
                found = found.Where(t => Math.Abs(Rating(t) - rating) <= range);
            }
            return new JObject
            {
                ["Error"] = 0,
                ["TeamDocs"] = new JArray(found.Take(count)),
            };
        }

        /// <summary>
        /// Up to NumTeams opponents as team templates (team looks, record and lineup players), the shape the client
        /// turns back into game states with its own tuning.
        /// </summary>
        private JObject FindOpponents(JObject data)
        {
            int count = (int?)data["NumTeams"] ?? 1;
            var opponents = new JArray();
            foreach (var state in OtherTeams(data))
            {
                if (opponents.Count == count)
                {
                    break;
                }
                var template = TeamTemplate(state);
                if (template != null)
                {
                    opponents.Add(template);
                }
            }
            return new JObject
            {
                ["Error"] = 0,
                ["GameType"] = data["GameType"]?.DeepClone(),
                ["TournamentUID"] = data["TournamentUID"]?.DeepClone(),
                ["Opponents"] = opponents,
            };
        }

        private static JObject TeamTemplate(JObject state)
        {
            var team = state["team"] as JObject;
            if (team == null)
            {
                return null;
            }
            var lineup = new JArray();
            foreach (var id in LineupIds(state))
            {
                var player = state["players"]?[id] as JObject;
                if (player == null)
                {
                    return null;
                }
                var template = new JObject { ["id"] = id };
                foreach (var field in new[] { "teamSlot", "xp", "skill", "evolutionSnapshot", "templateId", "creationType" })
                {
                    if (player[field] != null)
                    {
                        template[field] = player[field].DeepClone();
                    }
                }
                lineup.Add(template);
            }
            var result = new JObject { ["_id"] = team["_id"]?.DeepClone() ?? state["_id"]?.DeepClone() };
            foreach (var field in new[] { "name", "paletteId", "textureId", "record" })
            {
                if (team[field] != null)
                {
                    result[field] = team[field].DeepClone();
                }
            }
            result["lineup_list"] = lineup;
            return result;
        }

        #endregion

        #region Tournaments

        private class Entry
        {
            public string TeamID;
            public string Name;
            public int Points;
            public JToken Tracker;
        }

        /// <summary>
        /// The teams entered in the tournament, best first (Points, then team id), so rank is index + 1.
        /// </summary>
        private List<Entry> Standings(string tournamentId)
        {
            var entries = new List<Entry>();
            if (string.IsNullOrEmpty(tournamentId))
            {
                return entries;
            }
            lock (gate)
            {
                foreach (var pair in teams)
                {
                    var tournament = pair.Value["tournamentStates"]?["tournaments"]?[tournamentId] as JObject;
                    if (tournament != null)
                    {
                        entries.Add(new Entry
                        {
                            TeamID = pair.Key,
                            Name = (string)pair.Value["team"]?["name"],
                            Points = (int?)tournament["Points"] ?? 0,
                            Tracker = tournament["StatTracker"]?.DeepClone(),
                        });
                    }
                }
            }
            return entries.OrderByDescending(e => e.Points).ThenBy(e => e.TeamID, StringComparer.Ordinal).ToList();
        }

        private JObject GetRewardTier(JObject data)
        {
            string teamId = (string)data["TeamID"];
            string tournamentId = (string)data["TournamentUID"];
            var standings = Standings(tournamentId);
            int index = standings.FindIndex(e => e.TeamID == teamId);
            if (index < 0)
            {
                return new JObject
                {
                    ["Error"] = 1,
                    ["Title"] = "Not entered",
                    ["Message"] = "The team has not played in tournament '" + tournamentId + "'.",
                };
            }
            return new JObject
            {
                ["Error"] = 0,
                ["TournamentUID"] = tournamentId,
                ["Rank"] = index + 1,
                ["LeaderboardSize"] = standings.Count,
                ["Points"] = standings[index].Points,
            };
        }

        /// <summary>
        /// Per requested tournament, a rank map: the top rows and the rows near the team.
        /// </summary>
        private JObject GetLeaderboards(JObject data)
        {
            const int topSize = 10;
            const int nearSize = 5;
            string teamId = (string)data["TeamID"];
            var reply = new JObject { ["Error"] = 0 };
            foreach (var tournamentId in (data["TournamentUIDs"] as JArray ?? new JArray()).Values<string>())
            {
                var standings = Standings(tournamentId);
                int own = standings.FindIndex(e => e.TeamID == teamId);
                var top = new JObject();
                var near = new JObject();
                for (int i = 0; i < standings.Count; i++)
                {
                    var row = new JObject
                    {
                        ["_id"] = standings[i].TeamID,
                        ["name"] = standings[i].Name,
                        ["tracker"] = standings[i].Tracker,
                        ["score"] = standings[i].Points,
                    };
                    string rank = (i + 1).ToString();
                    if (i < topSize)
                    {
                        top[rank] = row;
                    }
                    if (own >= 0 && Math.Abs(i - own) <= nearSize)
                    {
                        near[rank] = row.DeepClone();
                    }
                }
                reply[tournamentId] = new JObject
                {
                    ["leaderboard_size"] = standings.Count,
                    ["request_size_near"] = nearSize,
                    ["request_size_top"] = topSize,
                    ["top"] = top,
                    ["near"] = near,
                };
            }
            return reply;
        }

        /// <summary>
        /// Result maps each requested team entered in tournament SeasonID to its rank.
        /// </summary>
        private JObject GetTournamentRankHistory(JObject data)
        {
            var standings = Standings((string)data["SeasonID"]);
            var result = new JObject();
            foreach (var teamId in (data["TeamIDs"] as JArray ?? new JArray()).Values<string>())
            {
                int index = standings.FindIndex(e => e.TeamID == teamId);
                if (index >= 0)
                {
                    result[teamId] = index + 1;
                }
            }
            return new JObject
            {
                ["Error"] = 0,
                ["Result"] = result,
            };
        }

        #endregion

        #region Events

        /// <summary>
        /// Queues an event for the team's long-lived connection and wakes a waiting poll. eventDataJson is the
        /// event's Data, e.g. {"EventType": "ThirdPartyReward", "Reward": {...}, "Type": ..., "ThirdPartySource": ...}
        /// or {"EventType": "ThirdPartyVideoValidation", "VideoHash": ...}; _id, _rev, TeamID and Creation are filled
        /// in when missing. Returns the event id. The event stays until the client deletes it.
        /// </summary>
        public string QueueEvent(string teamId, string eventDataJson)
        {
            JObject eventData = ParseObject(eventDataJson);
            double now = Now();
            string id = (string)eventData["_id"] ?? Guid.NewGuid().ToString("N");
            string rev = (string)eventData["_rev"] ?? "1-" + Sha1(eventData.ToString(Formatting.None)).Substring(0, 32);
            eventData["_id"] = id;
            eventData["_rev"] = rev;
            if (eventData["TeamID"] == null)
            {
                eventData["TeamID"] = teamId;
            }
            if (eventData["Creation"] == null)
            {
                eventData["Creation"] = now;
            }

            lock (gate)
            {
                var ownerInstall = installs.Values.FirstOrDefault(i => i.TeamID == teamId);
                var ev = new JObject
                {
                    ["_id"] = id,
                    ["_rev"] = rev,
                    ["GameID"] = ownerInstall != null ? ownerInstall.GameID : null,
                    ["Data"] = eventData,
                    ["Time"] = now,
                    ["Owner"] = teamId,
                };
                List<JObject> queue;
                if (!events.TryGetValue(teamId, out queue))
                {
                    queue = events[teamId] = new List<JObject>();
                }
                queue.Add(ev);

                TaskCompletionSource<bool> signal;
                if (eventSignals.TryGetValue(teamId, out signal))
                {
                    eventSignals.Remove(teamId);
                    signal.TrySetResult(true);
                }
            }
            return id;
        }

        /// <summary>
        /// Deletes the events listed in Data.Delete ({ID, Rev}), then answers the team's remaining events; with none,
        /// the poll is held until one is queued, EventsHold passes or the server stops.
        /// </summary>
        private async Task<JObject> PollEvents(JObject data, string queryTeamId)
        {
            string teamId = (string)data["TeamID"] ?? queryTeamId;
            if (string.IsNullOrEmpty(teamId))
            {
                throw new SkyError(400, "Bad request", "The events poll names no team.");
            }

            Task signal = null;
            lock (gate)
            {
                List<JObject> queue;
                if (events.TryGetValue(teamId, out queue))
                {
                    foreach (var handled in (data["Delete"] as JArray ?? new JArray()).OfType<JObject>())
                    {
                        string id = (string)handled["ID"];
                        string rev = (string)handled["Rev"];
                        queue.RemoveAll(e => (string)e["_id"] == id && (rev == null || (string)e["_rev"] == rev));
                    }
                }
                if (queue == null || queue.Count == 0)
                {
                    TaskCompletionSource<bool> source;
                    if (!eventSignals.TryGetValue(teamId, out source))
                    {
                        source = eventSignals[teamId] = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    }
                    signal = source.Task;
                }
            }

            if (signal != null)
            {
                try
                {
                    await Task.WhenAny(signal, Task.Delay(EventsHold, stopping.Token)).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }

            lock (gate)
            {
                List<JObject> queue;
                var list = events.TryGetValue(teamId, out queue) ? queue.Select(e => e.DeepClone()) : Enumerable.Empty<JToken>();
                return new JObject
                {
                    ["Error"] = 0,
                    ["Events"] = new JArray(list),
                };
            }
        }

        #endregion
    }
}
