/*
 * Tracks a player's daily reward schedule as tick timestamps, claimed day numbers and a schedule
 * type, and decides whether a claim at a given time is allowed. A claim must fall between one
 * Frequency after the last claim period start and the schedule end. The day number counts
 * Frequency-length spans since the schedule start, minus ActualStartDay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using dortelor.tech;


namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyRewardState : Document
    {
        [JsonProperty]
        public SportsTimeTicks LastClaimTimeStamp;
        [JsonProperty]
        public SportsTimeTicks LastClaimPeriodStart;
        [JsonProperty]
        public SportsTimeTicks Frequency;
        [JsonProperty]
        public SportsTimeTicks ScheduleStartTime;
        [JsonProperty]
        public SportsTimeTicks ScheduleEndTime;
        [JsonProperty]
        public int ActualStartDay;
        [JsonProperty]
        public string RewardListKey;
        [JsonProperty]
        public List<int> ClaimedDays = new List<int>();
        [JsonProperty]
        public DailyRewardTuningData.ScheduleType ScheduleType;

        public DailyRewardState() : base() { }

        public int GetRewardDay(long currentTicks)
        {
            // Both times are read as UTC ticks. The span count from SportsTime is reduced by
            // ActualStartDay, so day numbers start counting from that offset.
            var numGames = SportsTime.GetTimeSpansSince( new System.DateTime( (long)ScheduleStartTime, System.DateTimeKind.Utc ), new System.DateTime( currentTicks, System.DateTimeKind.Utc ), new System.TimeSpan( (long)Frequency ) );
            return numGames - ActualStartDay;
        }

        public bool IsCardActive(long currentTicks)
        {
            // Active once a schedule start has been set (a start above 0) and until the end tick,
            // inclusive.
            return (long)ScheduleStartTime > 0 && (long)ScheduleEndTime >= currentTicks;
        }

        public DailyRewardClaimResult CheckDailyReward(long currentTicks)
        {
            DailyRewardClaimResult result = DailyRewardClaimResult.OK;
            SportsTimeTicks currentTicksStamp = new SportsTimeTicks(currentTicks);
            // The earliest allowed claim is the start of the last claim period plus one Frequency.
            SportsTimeTicks claimDateDelimiter = new SportsTimeTicks((long)LastClaimPeriodStart + (long)Frequency);
            // Both bounds are inclusive. With a period start T and a one-day Frequency, a claim at
            // T plus one day passes this check, but T plus 23 hours returns ErrorRewardExpired,
            // the same code used after the schedule ends.
            if ((long)currentTicksStamp <= (long)ScheduleEndTime && (long)currentTicksStamp >= (long)claimDateDelimiter)
            {
                // Even inside the window, a day number already listed in ClaimedDays is rejected.
                if (ClaimedDays.Contains(GetRewardDay(currentTicks)))
                {
                    // already claimed
                    result = DailyRewardClaimResult.ErrorRewardClaimed;
                }
            }
            else
            {
                // Date for card is out of the acceptable range
                result = DailyRewardClaimResult.ErrorRewardExpired;
            }
            return result;
        }
    }
}
