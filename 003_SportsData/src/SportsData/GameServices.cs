using System;

namespace SportsData
{
    /// <summary>
    /// Hub between the game rules and the platform game service (achievements, leaderboards):
    /// each request is passed to the handlers the game subscribes. With no handler subscribed
    /// (server side, tests) the requests do nothing.
    /// </summary>
    public static class GameServices
    {
        public static event Action<string, AchievementReward> AttemptToUnlockAchievement;
        public static event Action<string, AchievementReward, int, int> AttemptToIncrementAchievement;
        public static event Action<string, long> AttemptPostScoreToLeaderboard;

        /// <summary>
        /// Asked on every check that finds the goal reached, not only the first (isNew), so an
        /// unlock the service missed (e.g. signed out) is made later.
        /// </summary>
        public static void UnlockAchievement(string id, AchievementReward achievement, bool isNew)
        {
            var handler = AttemptToUnlockAchievement;
            if (handler != null)
            {
                handler(id, achievement);
            }
        }

        /// <summary>
        /// Progress of an incremental achievement: the stat's value now and the amount it grew
        /// since last reported.
        /// </summary>
        public static void IncrementAchievement(string id, AchievementReward achievement, int newValue, int incrementedAmount)
        {
            var handler = AttemptToIncrementAchievement;
            if (handler != null && incrementedAmount > 0)
            {
                handler(id, achievement, newValue, incrementedAmount);
            }
        }

        public static void PostScoreToLeaderboard(string leaderboardId, long score)
        {
            var handler = AttemptPostScoreToLeaderboard;
            if (handler != null)
            {
                handler(leaderboardId, score);
            }
        }
    }
}
