/*
 * Holds daily-reward tuning that Newtonsoft.Json reads and writes. Because serialization is
 * opt-in, only fields marked JsonProperty are included, so the private ActiveSchedule and
 * Schedules still round-trip while unmarked members are left out. Schedules and reward lists are
 * each kept by name, and ActiveSchedule picks the schedule that the Schedule property returns.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyRewardTuningData
    {
        [JsonProperty]
        public bool Disabled;

        [JsonProperty]
        string ActiveSchedule;

        [JsonProperty]
        hhDictionary<string, ScheduleData> Schedules;

        [JsonProperty]
        public hhDictionary<string, List<Reward>> RewardLists;

        /// <summary>
        /// Leaves every dictionary null and ActiveSchedule unset, so the deserializer or the caller
        /// must fill them before Schedule is read.
        /// </summary>
        public DailyRewardTuningData()
        { }

        public DailyRewardTuningData(string activeSchedule, ScheduleData schedule, List<Reward> rewardList)
        {
            this.ActiveSchedule = activeSchedule;
            Schedules = new hhDictionary<string, ScheduleData>();
            // The schedule is keyed by activeSchedule itself, so Schedule resolves straight to the
            // schedule passed in.
            Schedules.Add(activeSchedule, schedule);
            RewardLists = new hhDictionary<string, List<Reward>>();
            // The single reward list always goes under the fixed key "Default", whatever the
            // active schedule is named.
            RewardLists.Add("Default", rewardList);
        }

        public ScheduleData Schedule
        {
            get
            {
                return Schedules[ActiveSchedule];
            }
        }

        /// <summary>
        /// Opt-in applies only to the outer class, so this nested class serializes its public
        /// Rewards field under the default member rules.
        /// </summary>
        public class Reward
        {
            public LadderReward Rewards;

            public Reward()
            {}

            public Reward(LadderReward rewards)
            {
                Rewards = rewards;
            }
        }

        public class ScheduleData
        {
            [JsonProperty]
            public ScheduleType Type;

            [JsonProperty]
            public System.DateTime StartTime;
            [JsonProperty]
            public System.TimeSpan Frequency;

            [JsonProperty]
            public string ActiveRewardList;
            [JsonProperty]
            public int Length;

            public ScheduleData()
            { }

        }

        public enum ScheduleType
        {
            // A reward is gotten on a series of dates
            FixedDates,
            // A reward is gotten starting a fixed date amount following an initial day
            UserDates,
            Relative,

            Count
        }

    }
}
