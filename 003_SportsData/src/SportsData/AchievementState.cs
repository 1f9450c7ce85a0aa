/*
 * Tracks a player's achievement unlocks and reward claims as a serialized document keyed by
 * achievement id. UpdateAchievements compares summed tracker stats against tuning thresholds and
 * unlocks through AttemptUnlockAchievement. ClaimPendingReward later consumes unlocked entries
 * through MarkRewardClaimed and applies the tuned rewards to the game state. Each id is in one of
 * three states: absent; present with a copy whose Reward is null, meaning unlocked but unclaimed;
 * or present with a null value, meaning claimed. Extension methods map match and client results
 * onto achievement stats.
 */
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AchievementState : Document
    {
        /// <summary>
        /// Only this field is serialized under OptIn. A null value marks a claimed achievement, so
        /// code that reads values must expect null.
        /// </summary>
        [JsonProperty]
        internal hhDictionary<string, AchievementReward> Achievements = new hhDictionary<string, AchievementReward>();

        public AchievementState()
        {
        }

        public bool HasAchieved(string rewardId)
        {
            // Returns true for both unclaimed and claimed ids, because claiming keeps the key and
            // only nulls its value.
            return Achievements.ContainsKey(rewardId);
        }

        public bool HasClaimed(string rewardId)
        {
            return Achievements.ContainsKey(rewardId) && Achievements[rewardId] == null;
        }

        internal AchievementReward MarkRewardClaimed(string id, AchievementTuningData achievementTuning)
        {
            // A null result covers both an unknown id and an already claimed one, so claiming the
            // same id a second time returns null and grants nothing.
            var reward = Achievements.get(id, null);
            if (reward != null)
            {
                Achievements[id] = null;
                var ach = achievementTuning.Achievements.get(id, null);
                if (ach != null && ach.Reward != null)
                {
                    // The reward is copied from tuning at claim time rather than stored at unlock,
                    // and its Id is set to the achievement id. The returned object is no longer
                    // held in the map.
                    reward.Reward = DeepCopy.Copy(ach.Reward);
                    reward.Reward.Id = id;
                }
            }
            return reward;
        }

        internal bool AttemptUnlockAchievement(string id, AchievementReward ach)
        {
            var isNew = false;
            if (!Achievements.ContainsKey(id))
            {
                // The stored copy drops its Reward, so a pending entry carries no reward until a
                // claim fills one in from tuning.
                var copy = DeepCopy.Copy(ach);
                copy.Reward = null;
                Achievements.Add(id, copy);
                isNew = true;
            }
            // Runs on every attempt, repeats included, and isNew tells the service whether this
            // call added the entry.
            GameServices.UnlockAchievement(id, ach, isNew);
            return isNew;
        }

        internal List<string> UpdateAchievements(AchievementStatTracker ro_tracker, AchievementTuningData achievements)
        {
            var unlocked = new List<string>();
            foreach (var pair in achievements.Achievements)
            {
                var ach = achievements.Achievements[pair.Key];
                var val = ro_tracker.GetValueSum(ach.Stat, ach.CategoryList);
                // Because of &&, an unlock is only attempted once the summed stat reaches the
                // threshold in Data. For example, a sum of 10 against 10 unlocks, while 9 does
                // not. Incremental progress is reported either way.
                if (val >= ach.Data.Value<int>() && AttemptUnlockAchievement(pair.Key, ach))
                    unlocked.Add(pair.Key);
                // update progress for incremental achievements.
                if (ach.IsIncremental)
                    GameServices.IncrementAchievement(pair.Key, ach, val, ro_tracker.GetIncrementedAmount(ach.Stat, ach.CategoryList));
            }
            return unlocked;
        }

        internal List<GeneralReward> ClaimPendingReward(ApiParams apiParams, GameStateData gs, IEnumerable<string> rewardIds, AchievementTuningData achievements)
        {
            var rewards = new List<GeneralReward>();
            var leaderRewards = new List<LadderReward>();
            // All ids are marked claimed before any reward is applied. A duplicate id after the
            // first yields null and is skipped.
            foreach (var rewardId in rewardIds)
            {
                var ach = MarkRewardClaimed(rewardId, achievements);
                if (ach != null && ach.Reward != null)
                    leaderRewards.Add(ach.Reward);
            }
            foreach (var leaderReward in leaderRewards)
            {
                var r = GeneralReward.CreateFromLadderReward(apiParams, gs, leaderReward);
                GeneralReward.Apply(apiParams, gs, r);
                rewards.Add(r);
            }
            return rewards;
        }

        internal List<GeneralReward> ClaimPendingReward(ApiParams apiParams, GameStateData gs, IEnumerable<string> rewardIds)
        {
            // Uses the achievement tuning carried by apiParams.
            return ClaimPendingReward(apiParams, gs, rewardIds, apiParams.tuning.achievements);
        }
    }

    public static class AchievementStatExt
    {
        public static int GetUserValue(this AchievementReward reward, AchievementStatTracker tracker)
        {
            return tracker.GetValueSum(reward.Stat, reward.CategoryList);
        }

        public static AchievementStat ToAchievementStat(this MatchResult result)
        {
            switch (result)
            {
                case MatchResult.Win: return AchievementStat.W;
                case MatchResult.Loss: return AchievementStat.L;
                case MatchResult.Draw: return AchievementStat.D;
                // Only win, loss and draw map to a stat; any other value throws
                // InvalidTransformationException.
                default: throw new InvalidTransformationException();
            }
        }

        public static AchievementStat ToAchievementStat(this ClientAchievementStat stat)
        {
            switch (stat)
            {
                case ClientAchievementStat.ClientFail: return AchievementStat.ClientFail;
                case ClientAchievementStat.ClientSuccess: return AchievementStat.ClientSuccess;
                case ClientAchievementStat.ClientComplete: return AchievementStat.ClientComplete;
                default: throw new InvalidTransformationException();
            }
        }
    }
}
