/*
 * Stores a daily trophy run: random seed, trophy type, start time, duration, the user's record,
 * the AI teams and a tuning snapshot. Teams come either from a name pool that excludes names
 * already used or from an opponent's TeamData. After each user match, UpdateDailyTrophy updates
 * the record and re-simulates the table through DailyTrophySim. It grants the completion reward
 * when games played equals NumGames.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;


namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DailyTrophyTeam : SimUtil.SimTeam
    {
        /// <summary>
        /// Picks a random name from those not in usednames, and does not add the chosen name to
        /// that list.
        /// </summary>
        public static DailyTrophyTeam Create (IList<string> teamNames, hhRandom r, List<string> usednames)
        {
            var team = new DailyTrophyTeam {
                name = r.Choice(teamNames.Where(x => !usednames.Contains(x)).ToList()),
                logo = "placeholder",
            };
            return team;
        }

        public static DailyTrophyTeam Create (GameStateData opponentState)
        {
            var team = new DailyTrophyTeam {
                name = opponentState.GetDocument<TeamData>().name,
                logo = "placeholder",
            };
            return team;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DailyTrophyState : Document
    {
        [JsonProperty]
        public Newtonsoft.Json.Linq.JObject randomState { get; private set; }
        [JsonProperty]
        public DailyTrophyType dailyTrophyType;
        [JsonProperty]
        public SportsTimeTicks StartTimeTicks;
        [JsonProperty]
        public TimeSpan Duration;
        [JsonProperty]
        public SeasonRecord userRecord;
        [JsonProperty]
        public List<DailyTrophyTeam> teams;
        [JsonProperty]
        public DailyTrophyTuningData.SnapshotData tuningSnapshot;



        public DailyTrophyState() : base() { }

        /// <summary>
        /// Unlike the parameterless constructor, this one also creates an empty userRecord.
        /// </summary>
        public DailyTrophyState(Newtonsoft.Json.Linq.JObject randomState)
        {
            this.randomState = randomState;
            userRecord = new SeasonRecord();
        }

        /// <summary>
        /// Complete once the elapsed ticks reach Duration. For example, a run started at tick 0
        /// with a one-hour duration is complete from 36,000,000,000 ticks onward.
        /// </summary>
        public bool IsComplete(long currentTicks)
        {
            long elapsed = currentTicks - (long)StartTimeTicks;
            return elapsed >= Duration.Ticks;
        }

        internal void UpdateDailyTrophy(ScoreResults scoreResults, SportsTimeTicks currentTicks, ref TransformApi.WriteMatchResultsOutParams outParams, GameStateData gameState, ApiParams apiParams)
        {
            // The user's match is recorded before the simulation, so the rebuilt table includes
            // it.
            userRecord[scoreResults.MatchResult]++;
            userRecord.GoalsScored += scoreResults.PlayerGoals;
            userRecord.GoalsConceded += scoreResults.OpponentGoals;

            var gameStateProxy = new GameStateProxy(gameState, null); // no tuning overrides needed at this point
            // timeSinceStart is omitted here, so the simulation derives it from currentTicks.
            var finalState = DailyTrophySim.UpdateDailyTrophy(gameStateProxy, currentTicks); // update daily trophy state w/o timeSinceStart

            // An equality test, so the reward is granted on the match that brings the played count
            // to exactly NumGames.
            if (finalState.userEntry.record.GamesPlayed == tuningSnapshot.Table.NumGames) {
                string rewardId = tuningSnapshot.CompletionReward; // There should be 1 CompletionReward only
                System.Console.WriteLine("User Team received: " + rewardId);

                LadderReward reward;
                // The reward is granted only when the snapshot's reward id exists in tuning for
                // this trophy type; otherwise nothing is added. A found reward is applied to the
                // game state, then titled and appended to outParams.
                if (apiParams.tuning.dailytrophy.Rewards[dailyTrophyType].TryGetValue(rewardId, out reward)) {
                    var finalReward = GeneralReward.CreateAndApplyFromLadderReward(apiParams, gameState, reward);
                    finalReward.Title = "Completion Reward";
                    finalReward.Id = rewardId;
                    outParams.LadderRewards.Add(finalReward);
                }
            }
        }
    }
}
