/*
 * Rebuilds the league table of a daily trophy by re-simulating every AI team from the stored
 * random state, so equal inputs reproduce equal records. For each team it draws an archetype, a
 * games-played count, win and tie probabilities, match results and play times. Only games whose
 * play time falls within the elapsed time count toward the table. The user's stored record is then
 * added and the table sorted.
 */
using System.Linq;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using dortelor.tech;
using SportsData.RandomExtensions;

namespace SportsData
{
    public static class DailyTrophySim
    {
        /// <summary>
        /// Returns null when there is no DailyTrophyState document. timeSinceStart is in seconds,
        /// and when omitted it is derived from currentTicks minus the trophy's start ticks.
        /// </summary>
        public static SimUtil.SimState UpdateDailyTrophy(GameStateProxy gs , SportsTimeTicks currentTicks, float? timeSinceStart = null) {
            var daily = gs.GetDocument<DailyTrophyState>();
            if (daily == null) {
                return null;
            }
            if (timeSinceStart == null) {
                TimeSpan timeSinceStartT = new TimeSpan((long)currentTicks - (long)daily.StartTimeTicks);
                timeSinceStart = (float)timeSinceStartT.TotalSeconds;
            }
            var endTime = (float)daily.Duration.TotalSeconds;
            // The earliest simulated game time is the smaller of MinFirstGamePlayDelay and 10% of
            // the duration. For example, a 3600 s trophy with a 600 s delay gives 360 s.
            var minGameTime = Math.Min(daily.tuningSnapshot.Table.MinFirstGamePlayDelay, endTime * 0.1f);
            SimUtil.SimState state = new SimUtil.SimState();
            state.sortedTable = new List<SimUtil.SimState.Entry>(daily.teams.Count);

            // Clamping to the duration means a finished trophy counts every simulated game.
            if (timeSinceStart != null && timeSinceStart > endTime)
                timeSinceStart = endTime;

            var r = new hhRandom();
            // Each call restores the same seeded state, so the draws replay identically. The order
            // and number of random draws per team must stay unchanged, or previously shown records
            // would shift.
            r.SetState(daily.randomState.ToObject<hhRandom.WHState>());
            foreach (var user in daily.teams) {
                var userEntry = new SimUtil.SimState.Entry(user);
                state.sortedTable.Add(userEntry);
                var archetype = SimUtil.GetTeamArchetype(r, daily.tuningSnapshot.Table.Matchmaking.Seeding, daily.tuningSnapshot.Table.TeamArchetypes);
                var uniformGP = r.Gaussian(archetype.GP);
                // For example, a Gaussian draw of 0.45 with NumGames 20 gives 9 games, which is
                // then clamped into [MinGP, NumGames].
                int numGamesPlayed = (int)(uniformGP * daily.tuningSnapshot.Table.NumGames);
                numGamesPlayed = Math.Min(Math.Max(numGamesPlayed, daily.tuningSnapshot.Table.MinGP), daily.tuningSnapshot.Table.NumGames);
                int wins; double ties;
                SimUtil.GetRecordProabilities(r, archetype, numGamesPlayed, out wins, out ties);
                var results = new List<MatchResult>(numGamesPlayed);
                var range = 1000;
                // Candidate play times are the integers 0 to 999. Each game's time is the taken
                // value divided by 1000, times the duration, so 250 of a 3600 s trophy is 900 s,
                // raised to minGameTime if lower.
                var rangeList = Enumerable.Range(0, range).ToList();
                var platTimes = new List<float>();
                for (int i = 0; i < numGamesPlayed; ++i) {
                    var matchResult = SimUtil.CalculateMatchResult(r, i, wins, ties);
                    results.Add(matchResult);
                    var takenInt = r.TakeItem(rangeList);
                    float playTime = ((float)takenInt) / ((float)range) * endTime;
                    playTime = Math.Max(minGameTime, playTime);
                    platTimes.Add(playTime);
                }
                // The sorted times are then paired, in order, with results drawn at random from
                // the results list.
                platTimes.Sort();
                for (int i = 0; i < numGamesPlayed; ++i) {
                    var playTime = platTimes[i];
                    var matchResult = r.TakeItem(results);
                    // The goal difference is the first value drawn from the tuning's ScoreDiff
                    // distribution for that result, and it is added to GoalsScored only for games
                    // already played.
                    var scoreDiff = r.DiscretePDF(daily.tuningSnapshot.ScoreDiff[matchResult])[0];
                    if (timeSinceStart != null && playTime <= timeSinceStart) {
                        userEntry.record[matchResult]++;
                        userEntry.record.GoalsScored += scoreDiff;
                    }
                }
            }
            // The user's entry uses the persisted userRecord rather than a simulated one.
            state.userEntry = new SimUtil.SimState.Entry(new DailyTrophyTeam { name = gs.userTeam.name });
            state.userEntry.record = daily.userRecord;
            state.UpdateSortedTable();
            return state;
        }
    }
}
