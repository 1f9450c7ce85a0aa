using System.Collections.Generic;
using System;

using Newtonsoft.Json;
using dortelor.tech;

namespace SportsData
{
    #region Tuning

    /// <summary>
    /// Describes the tournament keys found in a tournament point map
    /// </summary>
    public sealed class PointMapKey
    {
        /// <summary>
        /// Caches the keys found by reflection for each parameter type, so the field scan runs once
        /// per type.
        /// </summary>
        private static Dictionary<TournamentParameterType, List<PointMapKey>> ParameterKeyMap = new Dictionary<TournamentParameterType, List<PointMapKey>>();
        private static object ParameterKeyMapLock = new object();

        /// <summary>
        /// Maps each Moment to its static key. A Moment without a key here throws, so adding a
        /// Moment needs a matching key and case.
        /// </summary>
        public static implicit operator PointMapKey(MatchFlowData.Moment moment)
        {
            switch (moment)
            {
                case MatchFlowData.Moment.Pass: return Pass;
                case MatchFlowData.Moment.Catch: return Catch;
                case MatchFlowData.Moment.FieldGoal: return FieldGoal;
                case MatchFlowData.Moment.Tackle: return Tackle;
                case MatchFlowData.Moment.PassDefense: return PassDefense;
                case MatchFlowData.Moment.PassKnockDown: return PassKnockDown;
                case MatchFlowData.Moment.TapRun: return TapRun;
                default: throw new ArgumentException("PointMapKey does not contain a definition for Moment.");
            }
        }

        /// <summary>
        /// Parses Value as a Moment name. This throws for keys whose Value is not a Moment name,
        /// such as Win or Base.
        /// </summary>
        public static implicit operator MatchFlowData.Moment(PointMapKey pointMapKey)
        {
            return (MatchFlowData.Moment)Enum.Parse(typeof(MatchFlowData.Moment), pointMapKey.Value);
        }

        /// <summary>
        /// Only Win, Draw and Loss have keys; any other MatchResult throws.
        /// </summary>
        public static implicit operator PointMapKey(MatchResult matchResult)
        {
            switch (matchResult)
            {
                case MatchResult.Win: return Win;
                case MatchResult.Draw: return Draw;
                case MatchResult.Loss: return Loss;
                default: throw new ArgumentException("PointMapKey does not contain a definition for MatchResult.");
            }
        }

        /// <summary>
        /// Lets a key index a string-keyed point map and be used in the string switch in
        /// GetPointsForKey.
        /// </summary>
        public static implicit operator string(PointMapKey key)
        {
            return key.Value;
        }

        public string Value { get; private set; }

        public TournamentParameterType ParameterType { get; private set; }

        /// <summary>
        /// The constructor is private, so the static fields below are the only instances and
        /// equality by reference is enough.
        /// </summary>
        private PointMapKey(string value, TournamentParameterType parameterType)
        {
            this.Value = value;
            this.ParameterType = parameterType;
        }

        // BEGIN: TournamentParameterType.MomentResult Keys.
        public static readonly PointMapKey Pass = new PointMapKey("Pass", TournamentParameterType.MomentResult);
        /// <summary>
        /// Each key's Value must match the key string used in the tuning JSON and in the switch in
        /// GetPointsForKey.
        /// </summary>
        public static readonly PointMapKey Catch = new PointMapKey("Catch", TournamentParameterType.MomentResult);
        public static readonly PointMapKey FieldGoal = new PointMapKey("FieldGoal", TournamentParameterType.MomentResult);
        public static readonly PointMapKey Tackle = new PointMapKey("Tackle", TournamentParameterType.MomentResult);
        public static readonly PointMapKey PassDefense = new PointMapKey("PassDefense", TournamentParameterType.MomentResult);
        public static readonly PointMapKey PassKnockDown = new PointMapKey("PassKnockDown", TournamentParameterType.MomentResult);
        public static readonly PointMapKey TapRun = new PointMapKey("TapRun", TournamentParameterType.MomentResult);
        // END: TournamentParameterType.MomentResult Keys.

        // BEGIN: TournamentParameterType. MatchResult Keys
        public static readonly PointMapKey Win = new PointMapKey("Win", TournamentParameterType.MatchResult);
        public static readonly PointMapKey Loss = new PointMapKey("Loss", TournamentParameterType.MatchResult);
        public static readonly PointMapKey Draw = new PointMapKey("Draw", TournamentParameterType.MatchResult);
        // END: TournamentParameterType. MatchResult Keys        

        // BEGIN: TournamentParameterType.Goal
        public static readonly PointMapKey Regulation = new PointMapKey("Regulation", TournamentParameterType.Goal);
        public static readonly PointMapKey Overtime = new PointMapKey("Overtime", TournamentParameterType.Goal);
        // END: TournamentParameterType.Goal

        // BEGIN: TournamentParameterType.Shutout
        public static readonly PointMapKey Shutout = new PointMapKey("Shutout", TournamentParameterType.Shutout);
        // END: TournamentParameterType.Shutout

        // BEGIN: TournamentParameterType.WinStreak
        public static readonly PointMapKey Base = new PointMapKey("Base", TournamentParameterType.WinStreak);
        public static readonly PointMapKey Increase = new PointMapKey("Increase", TournamentParameterType.WinStreak);
        public static readonly PointMapKey Cap = new PointMapKey("Cap", TournamentParameterType.WinStreak);
        // END: TournamentParameterType.WinStreak

        public static List<PointMapKey> GetKeysForParameter(TournamentParameterType parameterType)
        {
            List<PointMapKey> keys = null;
            // This first read takes no lock. The lookup is repeated inside the lock so only one
            // thread builds and stores the list.
            if (!ParameterKeyMap.TryGetValue(parameterType, out keys))
            {
                lock (ParameterKeyMapLock)
                {
                    if (!ParameterKeyMap.TryGetValue(parameterType, out keys))
                    {
                        keys = new List<PointMapKey>();
                        var type = typeof(PointMapKey);
                        // Only public static fields of type PointMapKey are collected, so a key
                        // must be declared public static to be scored.
                        var fields = type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                        foreach (var field in fields)
                        {
                            var value = field.GetValue(null);
                            if (value is PointMapKey)
                            {
                                var key = value as PointMapKey;
                                if (key.ParameterType == parameterType)
                                {
                                    keys.Add(key);
                                }
                            }
                        }
                        // The stored list is shared by all callers and is handed out directly, so
                        // callers must not change it.
                        ParameterKeyMap[parameterType] = keys;
                    }
                }
            }
            return keys;
        }
    }

    /// <summary>
    /// Defines snapshot data for a tournament
    /// </summary>
    public class TournamentSnapshotData
    {
        /// <summary>
        /// Title of the tournament
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Title;
        
        //BannerKey needs to have default to be backwards compatible with previously encoded data
        public string BannerKey = "Default";

        /// <summary>
        /// Cost of a match
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public MatchCostData MatchCost;

        /// <summary>
        /// Rewards based on the placing on the leaderboard
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Dictionary<string, LadderReward> PlaceRewards;

        /// <summary>
        /// Not marked Required, so it may be null after deserializing.
        /// </summary>
        public AchievementTuningData ProgressionRewards;

        /// <summary>
        /// Trophy data
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public TournamentTrophyData TrophyData;

        /// <summary>
        /// The default format type for the tournament.
        /// </summary>
        [JsonProperty]
        public TournamentFormatType Format;
        
        /// <summary>
        /// Required because pickem was already deployed and existing tournaments failed to encode.
        /// """Exception in snapshot sync: Newtonsoft.Json.JsonSerializationException: Missing type reference for 'PointMap'."""
        /// We can change this as soon as we are confident that all tournaments have been removed from the service
         /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string PointMap;
    }

    /// <summary>
    /// Data that defines a tournament trophy
    /// </summary>
    public class TournamentTrophyData
    {
        /// <summary>
        /// Key to look up the trophy
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Key;

        /// <summary>
        /// The primary shader color
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public List<byte> PrimaryColor;

        /// <summary>
        /// The secondary shader color
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public List<byte> SecondaryColor;
    }

    /// <summary>
    /// Data that defines tournament boosts keys
    /// </summary>
    public class TournamentBoostKeysData
    {
        /// <summary>
        /// String designating the boost pool
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string PoolKey;

        [JsonProperty(Required = Required.Always)]
        public string StatTableKey;

        [JsonProperty(Required = Required.Always)]
        public string PointTableKey;
    }

    /// <summary>
    /// Defines the data that backs a tournament
    /// </summary>
    public class TournamentData
    {
        /// <summary>
        /// Master schedule
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public TournamentStartData Schedule;

        /// <summary>
        /// Any info missing from the master schedule
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public TournamentSnapshotData Snapshot;

        /// <summary>
        /// Not marked Required; null means no boost key is set.
        /// </summary>
        public string BoostKey = null;

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public TournamentData() { }

        /// <summary>
        /// Test tournament
        /// </summary>
        /// <param name="title"></param>
        /// <param name="startData"></param>
        /// <param name="snapShot"></param>
        /// <param name="bannerKey"></param>
        public void TestSetup(string title, TournamentStartData startData, TournamentSnapshotData snapShot, string bannerKey)
        {
            Schedule = startData;
            Snapshot = snapShot;

            // Overwrites fields on the passed snapshot object itself, so the caller's instance is
            // changed.
            Snapshot.Title = title;
            Snapshot.MatchCost = new MatchCostData();
            Snapshot.PlaceRewards = new Dictionary<string, LadderReward>(); // default to no ladder rewards.
            // The point map name is set to the title, so the PointSystems entry must use the same
            // key as the title.
            Snapshot.PointMap = title;
            Snapshot.BannerKey = bannerKey;
            Snapshot.TrophyData = new TournamentTrophyData();
            Snapshot.TrophyData.Key = string.Empty;
            Snapshot.TrophyData.PrimaryColor = new List<byte>();
            Snapshot.TrophyData.SecondaryColor = new List<byte>();
        }
    }

    /// <summary>
    /// Defines overall tournament tuning data
    /// </summary>
    public class TournamentTuningData
    {
        /// <summary>
        /// During grace period, leaderboard is updated at most 1/x, where this is x
        /// </summary>
        public int LeaderboardUpdateMaxFrequencySeconds = 30;

        /// <summary>
        /// Period after tournament ends when server will still accept match results for the tournament
        /// </summary>
        public int FinalizationGracePeriodSeconds = 5 * 60;

        /// <summary>
        /// Minimum finalization delay for client to chill before confirming RT2 tournament results
        /// </summary>
        public int FinalizationClientDelayMinSeconds = 30;

        /// <summary>
        /// Maximum finalization delay for client to chill before confirming RT2 tournament results
        /// </summary>
        public int FinalizationClientDelayMaxSeconds = 90;

        /// <summary>
        /// Grace period time added to GameController.matchStartTime to account for client/server skew
        /// for results submission during tournaments.
        /// </summary>
        public int ClientMatchStartGraceTimeSeconds = 10;
        
        /// <summary>
        /// Number of game sim results stored on the service 
        /// </summary>
        public int MatchHistoryNumGames = 20;

        /// <summary>
        /// What is the largest window within which we expect events to be configured
        /// Value is checked against event length in initializeTournament() 
        /// </summary>
        public TimeSpan UpcomingStartTimeWindow = new TimeSpan(2,0,0,0);

        /// <summary>
        /// Maps tournament names to boost key data
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public hhDictionary <string, TournamentBoostKeysData> TournamentBoostKeysDict;
        
        /// <summary>
        /// The system used to determine point calculations
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public hhDictionary<string, TournamentPointSystem> PointSystems;

        /// <summary>
        /// Map the keys used by service to keys used by client
        /// For specifying different trophies based on tournament
        /// Contains mapping for Generic trophy, uses that if not available
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public hhDictionary<string, string> TrophyDict;

        /// <summary>
        /// Map the keys used by service to keys used by client
        /// For specifying different banner textures based on tournament
        /// Contains mapping for WorldClassic banner, uses that if not available
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public hhDictionary<string, string> BannerDict;

        /// <summary>
        /// List of tournaments for which to expect schedules
        /// </summary>
        public List<string> TournamentList = new List<string>();

        /// <summary>
        /// Each tournament's schedule and snapshot
        /// </summary>
        public hhDictionary<string, TournamentData> TournamentDict = new hhDictionary<string, TournamentData>();
        
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public TournamentTuningData() { }

        /// <summary>
        /// Test method to setup a tournament of the given name
        /// </summary>
        /// <param name="tournamentName"></param>
        public void TestSetup(string tournamentName, TournamentData data, TournamentPointSystem pointSystemParams)
        {
            TournamentList.Add(tournamentName);

            // Replaces the dictionaries instead of adding to them, so only this one tournament
            // remains, while TournamentList keeps any earlier names.
            TournamentDict = new hhDictionary<string, TournamentData>();
            TournamentDict.Add(tournamentName, data);

            PointSystems = new hhDictionary<string, TournamentPointSystem>();
            PointSystems.Add(tournamentName, pointSystemParams);
        }
    }
    #endregion
}
