/*
 * JSON shapes for leaderboard tuning: LeaderboardIds holds one identifier string per tracked stat,
 * and LeaderboardTuningData carries separate sets of those ids for Game Center and Google Play.
 */
using Newtonsoft.Json;

namespace SportsData
{
    public class LeaderboardIds
    {
        [JsonProperty]
        public string MatchesWon;
        [JsonProperty]
        public string DailyTrophiesWon;
        [JsonProperty]
        public string CardsUsedForBoosting;
        [JsonProperty]
        public string CardsInCollection;
        [JsonProperty]
        public string HighestRatedTeam;
    }

    public class LeaderboardTuningData
    {
        [JsonProperty]
        public LeaderboardIds GameCenter;
        [JsonProperty]
        public LeaderboardIds GooglePlay;
    }
}
