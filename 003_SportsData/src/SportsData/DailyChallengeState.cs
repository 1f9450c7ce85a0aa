/*
 * Stores a player's daily challenge document: start time, swaps used, a viewed flag, a key into
 * the tuning's day groups, and the active challenges. Each ChallengeState records the stat value
 * at the moment it started. Its progress is the current stat sum minus that start value, and it is
 * claimable once this reaches the tuning's StatDelta. IsSwappable combines the daily swap
 * allowance with whether tuning fixes a challenge name for the slot.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using dortelor.tech;

namespace SportsData
{
    public class DailyChallengeState : Document
    {
        [JsonProperty]
        public SportsTimeTicks startedTime;
        [JsonProperty]
        public int swapsUsed;
        [JsonProperty]
        public bool firstTimeViewed;
        [JsonProperty]
        public string challengesReference;

        [JsonObject(MemberSerialization.OptIn)]
        public class ChallengeState
        {
            [JsonProperty]
            public JObject randomSeed;
            [JsonProperty]
            public string challengeName;
            [JsonProperty]
            public int startValue;
            [JsonProperty]
            public int challengeSlot;
            [JsonProperty]
            public DailyChallengeStateEnum state;
            [JsonProperty]
            public bool carryOver;

            /// <summary>
            /// Returns null when no seed is stored; otherwise converts the JSON object into an
            /// hhRandom.WHState.
            /// </summary>
            public IRandom.State GeneralRewardsSeed { get { return randomSeed == null ? null : randomSeed.ToObject<hhRandom.WHState>(); } }
            /// <summary>
            /// Claimed and Claimable are returned exactly as stored, and only InProgress is
            /// re-evaluated against live stats. With StatDelta 5 and startValue 10, a sum of 14
            /// gives delta 4 and stays InProgress, while 15 gives Claimable. The stored state field
            /// is not changed.
            /// </summary>
            public DailyChallengeStateEnum GetState(DailyChallengeTuningData dailyChallengeTuningData, AchievementStatTracker statTracker) {
                if (state != DailyChallengeStateEnum.InProgress) {
                    return state;
                }
                var delta = GetDelta(dailyChallengeTuningData.Challenges[challengeName], statTracker);
                var target = dailyChallengeTuningData.Challenges[challengeName].StatDelta;
                return delta < target ? DailyChallengeStateEnum.InProgress : DailyChallengeStateEnum.Claimable;
            }

            public int GetDelta(DailyChallengeTuningData.DailyChallenge dailyChallengeTuningData, AchievementStatTracker statTracker)
            {
                // StatPath is dot-separated, and its segments become the path arguments for
                // GetValueSum.
                var value = statTracker.GetValueSum(dailyChallengeTuningData.StatKey, dailyChallengeTuningData.StatPath.Split('.'));
                return value - startValue;
            }
        }

        public enum DailyChallengeStateEnum
        {
            Claimed,
            Claimable,
            InProgress,
        }

        [JsonProperty]
        public List<ChallengeState> activeList = new List<ChallengeState>();

        public DailyChallengeState():base() {}


        internal bool IsSwappable(int slotIndex, DailyChallengeTuningData dailyChallengeTuningData)
        {
            // True only while swapsUsed is below SwapsPerDay and the tuning entry at slotIndex in
            // the challengesReference group has a null or empty ChallengeName.
            return swapsUsed < dailyChallengeTuningData.SwapsPerDay && String.IsNullOrEmpty(dailyChallengeTuningData.DayChallengesGroup[challengesReference][slotIndex].ChallengeName);
        }
    }
}
