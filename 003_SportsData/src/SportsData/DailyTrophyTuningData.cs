/*
 * Groups tuning for daily trophy play: setup limits, snapshot scoring and table rules, and
 * rewards, matchmaking and team archetypes per trophy type. It holds public fields only and has no
 * behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SportsData
{
    public class DailyTrophyTuningData
    {

        public SetupData Setup;
        public SnapshotData Snapshot;
        /// <summary>
        /// Lookup runs in two levels: first the trophy type, then a string key inside that type.
        /// </summary>
        public Dictionary<DailyTrophyType, Dictionary<string, LadderReward>> Rewards;
        public Dictionary<DailyTrophyType, DailyTrophyMatchmakingData> Matchmaking;

        public Dictionary<string, SimUtil.TeamArchetype> TeamArchetypes;

        public class DailyTrophyMatchmakingData
        {
            public string Difficulty;
            /// <summary>
            /// Being a SortedDictionary, Seeding enumerates in ascending key order under the
            /// default string comparer, not in insertion order.
            /// </summary>
            public SortedDictionary<string, int> Seeding;
        }

        public class TableParams
        {
            public int NumGames;
            public int MinGP;
            public float MinFirstGamePlayDelay;
            public DailyTrophyMatchmakingData Matchmaking;
            public Dictionary<string, SimUtil.TeamArchetype> TeamArchetypes;
        }

        public class SnapshotData
        {
            public Dictionary<MatchResult, int> Points;
            /// <summary>
            /// For each match result, an inner map sorted by its int key, so the entries are
            /// enumerated from the lowest key up.
            /// </summary>
            public Dictionary<MatchResult, SortedDictionary<int, int>> ScoreDiff;
            public TableParams Table;
            public Dictionary<int, string> PlaceRewards;
            public string CompletionReward;
        }

        public class SetupData
        {
            public System.TimeSpan Duration;
            public int RatingRange;
            public MatchCostData MatchInfo;
            public int TableSize;
            public Dictionary<int, ColorData> TableRankColors;
        }

    }
}
