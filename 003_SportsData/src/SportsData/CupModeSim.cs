/*
 * Runs cup mode. CupModeState is the saved document holding the active cup, the user's record, the
 * opponent list and a saved random state. CupModeSim keeps a static cache, per cup key, that maps
 * each opponent team object to a generated game state. TrySetOpponents rebuilds that cache when it
 * is missing, incomplete or holds nulls, and UpdateCupMode depends on it because it reads the team
 * rating of every matchup that excludes the user. UpdateCupMode replays each round up to the games
 * played, pairing teams through a structure-specific CupModeSimState and drawing results from the
 * restored random state.
 */
using System.Collections.Generic;

using dortelor.tech;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using static SportsData.SimUtil;


namespace SportsData
{
    /// <summary>
    /// Knockout pairing: each round pits the user against one opponent, taken in list order.
    /// </summary>
    public class KnockoutState : CupModeSimState
    {
        private CupModeTeam[] _competitors;
        private CupModeTeam _userTeam;

        public KnockoutState(List<CupModeTeam> opponents)
        {
            int numOpponents = opponents.Count;

            // One extra slot holds the user team at the last index; with 3 opponents, indexes 0 to
            // 2 are opponents and index 3 is the user.
            _competitors = new CupModeTeam[numOpponents + 1];
            for (int opponentIndex = 0; opponentIndex < numOpponents; ++opponentIndex)
            {
                _competitors[opponentIndex] = opponents[opponentIndex];
            }

            // The user team is a fresh, empty-named instance held only here, and SetUserIndex
            // finds it by comparing against this same object.
            _userTeam = new CupModeTeam();
            _competitors[numOpponents] = _userTeam;
        }

        public MatchData[] GetMatchups(int gamesPlayed)
        {
            MatchData[] matchups = new MatchData[1]; ;
            matchups[0] = new MatchData();
            // Round n uses the opponent at index n; for gamesPlayed 2 the user faces the third
            // opponent.
            matchups[0].teams[0] = _competitors[gamesPlayed];
            matchups[0].teams[1] = _userTeam;
            matchups[0].SetUserIndex(_userTeam);
            return matchups;
        }
    }

    /// <summary>
    /// Round-robin pairing by the circle method: competitor 0 stays fixed and the others rotate one
    /// position per round, so over length minus one rounds every pair meets once.
    /// </summary>
    public class RoundRobinState : CupModeSimState
    {
        private CupModeTeam[] _competitors;
        private CupModeTeam _userTeam;

        public RoundRobinState(List<CupModeTeam> opponents)
        {
            int numOpponents = opponents.Count;

            _competitors = new CupModeTeam[numOpponents + 1];
            for (int opponentIndex = 0; opponentIndex < numOpponents; ++opponentIndex)
            {
                _competitors[opponentIndex] = opponents[opponentIndex];
            }

            _userTeam = new CupModeTeam();
            _competitors[numOpponents] = _userTeam;
        }

        public MatchData[] GetMatchups(int gamesPlayed)
        {
            // Integer division drops one team when the count is odd, and that team sits out the
            // round; 5 competitors give 2 matchups.
            int numMatchups = _competitors.Length / 2;
            MatchData[] matchups = new MatchData[numMatchups];
            // A lone competitor (the user only) leaves the array empty and also avoids the modulo
            // by a zero round count below.
            if (_competitors.Length > 1)
            {
                //schedule lookup table always stores indexes for round 0, 
                //so we'll introduce an offset that'll adjust the indexing for the round we actually want
                //for round 0, the offset will be 0, which means no modification
                //we'll have numCompetitors - 1 rounds of ranking, since a competitor will play all others once
                int numRounds = _competitors.Length - 1;
                int[] scheduleLUT = new int[_competitors.Length];
                scheduleLUT[0] = 0;     // index 0 competitor never changes index.
                // The modulo makes the schedule repeat once all rounds are used; with 4
                // competitors there are 3 rounds, so gamesPlayed 4 uses offset 1 again.
                int offset = gamesPlayed % numRounds; //gamesPlayed starts at 0
                // Worked case with 4 competitors and offset 1: i=0 gives -1, wrapped to 2, stored
                // as 3; i=1 gives 1; i=2 gives 2. The table is [0,3,1,2], so slot 0 against slot 3
                // means competitor 0 against 2, and slot 1 against slot 2 means 3 against 1.
                // Offset 0 gives 0v3 and 1v2, and offset 2 gives 0v1 and 2v3.
                for (int i = 0; i < numRounds; ++i)
                {
                    int index = (i - offset);
                    scheduleLUT[i + 1] = (index >= 0) ? index : numRounds + index;
                    scheduleLUT[i + 1]++; //offset by 1 because we're always storing 0 at index at 0, so need to shift all up one index
                }
                for (int matchupIndex = 0; matchupIndex < numMatchups; ++matchupIndex)
                {
                    //in round 0 of a schedule, you face off the competitors i and (N - i - 1) (where N is the competitor count)
                    //we'll use the schedule lookup table to shuffle these in each round
                    matchups[matchupIndex] = new MatchData();
                    matchups[matchupIndex].teams[0] = GetMatchTeam(matchupIndex, scheduleLUT);
                    // Slot i is paired with slot N-1-i; with an odd N, the middle slot is the one
                    // left out.
                    matchups[matchupIndex].teams[1] = GetMatchTeam((_competitors.Length - 1) - matchupIndex, scheduleLUT);
                    matchups[matchupIndex].SetUserIndex(_userTeam);
                }
            }

            return matchups;
        }

        private CupModeTeam GetMatchTeam(int competitorIndex, int[] scheduleLUT)
        {
            // Turns a schedule slot into an index into _competitors.
            competitorIndex = scheduleLUT[competitorIndex];
            return _competitors[competitorIndex];
        }
    }

    /// <summary>
    /// One pairing of two teams; userIndex records which slot, if either, holds the user team.
    /// </summary>
    public class MatchData
    {
        public const int TEAM_COUNT = 2;

        //we only need to cache the teams themselves
        public CupModeTeam[] teams;
        public int userIndex; //what index is the user?  Set to -1 if the user is not being tracked by this particular matchup registration

        public MatchData()
        {
            userIndex = -1;
            teams = new CupModeTeam[TEAM_COUNT];
        }

        //call once per match creation
        public void SetUserIndex(CupModeTeam userTeam)
        {
            // The loop stops at the first slot that matches. If neither slot holds the user,
            // userIndex stays at -1 and ContainsUser returns false.
            for (int index = 0; index < TEAM_COUNT; ++index)
            {
                if (teams[index] == userTeam)
                {
                    //we don't really need to encode it, but no harm in it.
                    userIndex = index;
                    break;
                }
            }
        }

        public bool ContainsUser()
        {
            return userIndex >= 0;
        }

        public CupModeTeam GetOpponent()
        {
            bool hasUser = ContainsUser();
            CupModeTeam team = null;
            if (hasUser)
            {
                // With userIndex 0 or 1, 1 - userIndex picks the other slot. When the user is not
                // in the matchup, the method returns null.
                team = teams[(1 - userIndex)];
            }

            return team;
        }

        public override string ToString()
        {
            // A null or empty name is shown as "User", because the user team is built with an
            // empty name.
            string team0 = (teams[0].name == null || teams[0].name.Length == 0) ? "User" : teams[0].name;
            string team1 = (teams[1].name == null || teams[1].name.Length == 0) ? "User" : teams[1].name;
            string retStr = "Matchup: " + team0 + " vs. " + team1 + "\n";
            return retStr;
        }
    }


    public static class CupModeSim
    {
        public const string DEFAULT_OPPONENT_DIFFICULTY = "Amateur";

        /// <summary>
        /// Outer key is the cup key; inner keys are the opponent team objects from
        /// CupModeState.Opponents, each mapped to its generated game state.
        /// </summary>
        private static hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>> _opponentGameStateData;

        public static hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>> OpponentGameStateData()
        {
            // The cache is created on first use and then shared through this static field by every
            // caller.
            if (_opponentGameStateData == null)
            {
                _opponentGameStateData = new hhDictionary<string, hhDictionary<CupModeTeam, GameStateData>>();
            }

            return _opponentGameStateData;
        }

        public static GameStateData GetOpponentGameStateData(string cupKey, CupModeTeam cupModeTeam)
        {
            GameStateData gsData = null;
            // Returns null unless both the cup key and the team have entries, so callers need to
            // check the result.
            if (OpponentGameStateData().ContainsKey(cupKey) && OpponentGameStateData()[cupKey].ContainsKey(cupModeTeam))
            {
                gsData = OpponentGameStateData()[cupKey][cupModeTeam];
            }
            return gsData;
        }

        public static TeamData GetOpponentTeamData(string cupKey, CupModeTeam cupModeTeam)
        {
            TeamData teamData = null;
            GameStateData gsData = GetOpponentGameStateData(cupKey, cupModeTeam);
            if (gsData != null)
            {
                teamData = gsData.GetDocument<TeamData>();
            }
            return teamData;
        }

        public static void ClearOpponentGameStateData()
        {
            OpponentGameStateData().Clear();
        }

        public static SimState UpdateCupMode(ITuningData tuning, GameStateProxy gs, int? gamesPlayed = null)
        {
            SimState simState = null;
            CupModeState state = gs.GetDocument<CupModeState>();
            // Returns null when no cup is active; otherwise the opponent cache is filled before
            // any team rating is read.
            if (state != null && state.GetIsCurrentCupActive())
            {
                state.TrySetOpponents(tuning, gs);
                // From here on gamesPlayed always has a value: either the one passed in or the
                // user's games played.
                gamesPlayed = gamesPlayed != null ? gamesPlayed.Value : state.GetUserGamesPlayedCount();
                int totalGames = state.GetTotalGameCount();

                simState = new SimState();
                simState.sortedTable = new List<SimState.Entry>(state.Opponents.Count);
                if (gamesPlayed != null && gamesPlayed > totalGames)
                {
                    // Caps the replay at the cup's length; a request for 10 games in a 7-game cup
                    // replays 7 rounds.
                    gamesPlayed = totalGames;
                }

                //create the sim entries
                hhDictionary<CupModeTeam, SimState.Entry> foundTeams = new hhDictionary<CupModeTeam, SimState.Entry>();
                // Each entry starts from the opponent's stored record, which holds its games
                // against the user, and simulated games between opponents are added on top.
                foreach (var opponent in state.Opponents)
                {
                    SimState.Entry simEntry = new SimState.Entry(opponent);
                    simEntry.record.Add(opponent.record);
                    simState.sortedTable.Add(simEntry);
                    foundTeams.Add(opponent, simEntry);
                }

                hhRandom rand = new hhRandom();
                // Each call restarts from the saved random state, and that state is not written
                // back here, so the same inputs replay the same draws.
                rand.SetState(state.MatchSimRandomState.ToObject<hhRandom.WHState>());
                CupModeSimState cupSimState = null;
                int gamesPlayedCount = 0;
                while (gamesPlayed != null && gamesPlayedCount < gamesPlayed.Value)
                {
                    // A new sim state is built each round from the structure and Opponents; the
                    // round index passed to GetMatchups picks the pairings.
                    cupSimState = SportsExtensions.GetCupModeSimState(state.Cup.Structure, state.Opponents);
                    MatchData[] matchups = cupSimState.GetMatchups(gamesPlayedCount);
                    foreach (var matchup in matchups)
                    {
                        // Games involving the user are not simulated, because the user's real
                        // results come from UserRecord.
                        if (!matchup.ContainsUser())
                        {
                            // These lookups depend on TrySetOpponents having cached a game state
                            // for every opponent.
                            GameStateData opponentGSData0 = GetOpponentGameStateData(state.CupKey, matchup.teams[0]);
                            GameStateData opponentGSData1 = GetOpponentGameStateData(state.CupKey, matchup.teams[1]);

                            float eps = state.Snapshot.DrawPercentage;
                            float ratingRand0 = opponentGSData0.GetDocument<TeamData>().CalculateTeamRating(opponentGSData0) * rand.NextFloat();
                            float ratingRand1 = opponentGSData1.GetDocument<TeamData>().CalculateTeamRating(opponentGSData1) * rand.NextFloat();
                            // Each rating is scaled by a random draw, and a margin within eps
                            // times the smaller scaled rating counts as a draw. Example: ratings
                            // 80 and 60 with draws 0.5 and 0.6 give 40 and 36; with eps 0.1 the
                            // bound is 3.6, and the difference of 4 is larger, so team0 wins.
                            float drawBound = System.Math.Min(ratingRand0, ratingRand1) * eps;
                            float ratingDiff = ratingRand0 - ratingRand1;
                            // Count serves only as an unset value; each branch below replaces it.
                            MatchResult result = MatchResult.Count;
                            if (System.Math.Abs(ratingDiff) <= drawBound)
                            {
                                result = MatchResult.Draw;
                            }
                            else if (ratingDiff > 0.0f)
                            {
                                result = MatchResult.Win;
                            }
                            else
                            {
                                result = MatchResult.Loss;
                            }

                            SimState.Entry team0 = foundTeams[matchup.teams[0]];
                            SimState.Entry team1 = foundTeams[matchup.teams[1]];
                            team0.record[result]++;
                            team1.record[result.Reverse()]++;

                            // One margin is drawn from the snapshot's distribution for this
                            // result. Only one side of each tally changes: on a win team0 scores
                            // and team1 concedes the margin, on a loss team0 concedes and team1
                            // scores the negated margin, and a draw adds the margin the same way
                            // as a win.
                            int scoreDiff = rand.DiscretePDF(state.Snapshot.ScoreDiff[result], 1)[0];
                            switch (result)
                            {
                                case MatchResult.Win:
                                    team0.record.GoalsScored += scoreDiff;
                                    team1.record.GoalsConceded += scoreDiff;
                                    break;

                                case MatchResult.Loss:
                                    team0.record.GoalsConceded += -scoreDiff;
                                    team1.record.GoalsScored += -scoreDiff;
                                    break;

                                case MatchResult.Draw:
                                    team0.record.GoalsScored += scoreDiff;
                                    team1.record.GoalsConceded += scoreDiff;
                                    break;

                                default: 
                                    break;
                            }
                        }
                    }
                    gamesPlayedCount++;
                }

                //add the user's record
                simState.userEntry = new SimState.Entry(new CupModeTeam() { name = gs.userTeam.name });
                // The user's entry takes its record from the played matches, not from simulation.
                simState.userEntry.record = state.UserRecord;
                simState.UpdateSortedTable(addUserEntry: true);

                //update the documents to keep track of stats
                foreach (var entry in simState.sortedTable)
                {
                    GameStateData gsData = GetOpponentGameStateData(state.CupKey, (CupModeTeam)entry.team);
                    if (gsData != null)
                    {
                        var teamData = gsData.GetDocument<TeamData>();
                        teamData.record = new SeasonRecord();
                        teamData.record.Add(entry.record);
                    }
                }
            }

            return simState;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CupModeTeam : SimTeam
    {
        [JsonProperty]
        public string difficulty;

        [JsonProperty]
        public SeasonRecord record;

        [JsonProperty]
        public string teamId;

        [JsonProperty]
        public int failKnockBack;

        public CupModeTeam() : base()
        {
            // Defaults give an empty name, as used for the user team, and the Amateur difficulty.
            failKnockBack = 0;
            name = string.Empty;
            logo = string.Empty;
            record = new SeasonRecord();
            teamId = string.Empty;
            difficulty = CupModeSim.DEFAULT_OPPONENT_DIFFICULTY;
        }

        public static CupModeTeam Create(ITuningData tuning, hhRandom r)
        {
            // Picks a random name from the tuning team names; the logo is the fixed text
            // "placeholder".
            return new CupModeTeam()
            {
                name = r.Choice<string>(tuning.teamnames.TeamNames),
                logo = "placeholder"
            };
        }

        public static CupModeTeam Create(GameStateData opponentState, string teamId = null)
        {
            // An empty or null teamId falls back to the TeamData _id. SetCupTeamOpponents passes
            // the opponent's index as text, such as "0" or "1", which later matches against a
            // match's cupModeId.
            return new CupModeTeam()
            {
                name = opponentState.GetDocument<TeamData>().name,
                logo = "placeholder",
                teamId = teamId == null || teamId.Length == 0 ? opponentState.GetDocument<TeamData>()._id : teamId
            };
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CupModeState : Document
    {
        [JsonProperty]
        public CupModeTuningData.CupData Cup;

        [JsonProperty]
        public SeasonRecord UserRecord;

        [JsonProperty]
        public string CupKey;

        [JsonProperty]
        public List<CupModeTeam> Opponents;

        [JsonProperty]
        public CupModeTuningData.SnapshotData Snapshot;

        [JsonProperty]
        public JObject MatchSimRandomState;

        /// <summary>
        /// Not serialized; StructureLogic rebuilds it from Cup.Structure, and ResetActiveState
        /// clears it.
        /// </summary>
        private ICupModeStructure structureLogic;

        [JsonProperty]
        public List<string> WonCups;

        /// <summary>
        /// Leaves every field null; only the ApiParams overload sets empty defaults and an empty
        /// WonCups list.
        /// </summary>
        public CupModeState() { }
        public CupModeState(ApiParams apiParams)
        {
            // ResetActiveState does not touch WonCups, so that list is created separately here.
            ResetActiveState();
            WonCups = new List<string>();
        }

        public ICupModeStructure StructureLogic
        {
            get
            {
                // The logic is built once per cup and reused. It stays null for a structure other
                // than Table or Knockout, or when no cup is set.
                if (structureLogic == null && Cup != null)
                {
                    switch (Cup.Structure)
                    {
                        case CupModeTuningData.StructureType.Table: structureLogic = new TableStructure(this); break;
                        case CupModeTuningData.StructureType.Knockout: structureLogic = new KnockoutStructure(this); break;
                    }
                }

                return structureLogic;
            }
        }

        public Dictionary<MatchFlowData.Moment, TeamSlotType> GetOpponentPositionOverrides(ITuningData tuning, string cupKey, string teamName)
        {
            Dictionary<MatchFlowData.Moment, TeamSlotType> positionOverrideMap = null;
            CupModeTuningData cupModeTuning = tuning.cupmode.Tunables;
            // Cups[cupKey] is indexed directly; the team-name search below returns the first
            // match, or null when none matches.
            int optionCount = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties.Count;
            for (int optionIndex = 0; optionIndex < optionCount; ++optionIndex)
            {
                if (cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].TeamName == teamName)
                {
                    positionOverrideMap = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].PositionOverrideMap;
                    break;
                }
            }
            return positionOverrideMap;
        }

        public Dictionary<MatchFlowData.Moment, bool> GetProbabilityResultOverrides(ITuningData tuning, string cupKey, string teamName)
        {
            Dictionary<MatchFlowData.Moment, bool> resultOverrideMap = null;
            CupModeTuningData cupModeTuning = tuning.cupmode.Tunables;
            // Same first-match search by team name as the position overrides; returns null when no
            // entry names this team.
            int optionCount = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties.Count;
            for (int optionIndex = 0; optionIndex < optionCount; ++optionIndex)
            {
                if (cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].TeamName == teamName)
                {
                    resultOverrideMap = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].ProbabilityResultOverrides;
                    break;
                }
            }
            return resultOverrideMap;
        }

        public string GetTutorialString(ITuningData tuning, string cupKey, string teamName)
        {
            string tutorialKey = string.Empty;
            CupModeTuningData cupModeTuning = tuning.cupmode.Tunables;
            // Same search; the result is the empty string when no entry names this team.
            int optionCount = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties.Count;
            for (int optionIndex = 0; optionIndex < optionCount; ++optionIndex)
            {
                if (cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].TeamName == teamName)
                {
                    tutorialKey = cupModeTuning.Cups[cupKey].CupOpponentInfo.Properties[optionIndex].TutorialKey;
                    break;
                }
            }
            return tutorialKey;
        }

        public int GetUserRankInCurrentCup(ITuningData tuning, GameStateProxy userProxy)
        {
            // Runs the full replay only to read the user's rank, and throws when there is no
            // active cup to simulate.
            SimUtil.SimState cupModeSimState = CupModeSim.UpdateCupMode(tuning, userProxy);
            if (cupModeSimState == null)
            {
                throw new InvalidTransformationException("Cannot calculate Cup Mode Sim State for Cup Key '" + CupKey + "'!");
            }

            int userRank = cupModeSimState.GetRank(cupModeSimState.userEntry);
            return userRank;
        }

        public List<int> GetOpponentRanksInCurrentCup(ITuningData tuning, GameStateProxy userProxy, List<CupModeTeam> opponentTeams)
        {
            List<int> ranks = new List<int>();
            SimUtil.SimState cupModeSimState = CupModeSim.UpdateCupMode(tuning, userProxy);
            // Ranks follow the order of opponentTeams. A team not found in the table adds no
            // entry, so the list can be shorter than the input.
            foreach (var team in opponentTeams)
            {
                foreach (SimUtil.SimState.Entry entry in cupModeSimState.sortedTable)
                {
                    if ((CupModeTeam)entry.team == team)
                    {
                        ranks.Add(cupModeSimState.GetRank(entry));
                        break;
                    }
                }
            }

            return ranks;
        }

        private int GetOpponentCount()
        {
            int opponentCount = 0;
            // An inactive cup has no structure logic, so the count is 0.
            if (GetIsCurrentCupActive())
            {
                opponentCount = (StructureLogic as ICupModeStructure).GetOpponentCount();
            }
            return opponentCount;
        }

        public int GetTotalGameCount()
        {
            int count = 0;
            if (GetIsCurrentCupActive())
            {
                count = (StructureLogic as ICupModeStructure).GetTotalGameCount();
            }
            return count;
        }

        public int GetUserGamesPlayedCount()
        {
            // Unlike GetTotalGameCount, this checks only that structure logic exists, not that the
            // cup is active.
            return StructureLogic != null ? (StructureLogic as ICupModeStructure).GetTotalGamesPlayed() : 0;
        }

        public int GetUserGamesTiedCount()
        {
            return UserRecord != null ? UserRecord.Draws : 0;
        }

        public int GetUserGamesLostCount()
        {
            return UserRecord != null ? UserRecord.Losses : 0;
        }

        public void ResetActiveState()
        {
            // The cached opponents are removed before CupKey is cleared, because the key is needed
            // to find them.
            if (!string.IsNullOrEmpty(this.CupKey))
            {
                CupModeSim.OpponentGameStateData().Remove(CupKey);
            }

            UserRecord = new SeasonRecord();
            CupKey = string.Empty;
            Cup = null;
            Opponents = new List<CupModeTeam>();
            Snapshot = null;
            structureLogic = null;
            MatchSimRandomState = null;
        }

        /// <summary>
        /// Helper to determine whether or not a passed cup is in the groups tunings.
        /// </summary>
        /// <param name="tuning">Cup mode tuning data.</param>
        /// <param name="key">Cup key.</param>
        /// <returns>boolean value.</returns>
        public bool GetIsCurrentCupValid(ITuningData tuning, string key)
        {
            // Checks the key passed in, not CupKey, scanning every group and stopping at the first
            // match.
            bool cupIsValid = false;

            //search through cup groups for a matching key
            foreach (string groupKey in tuning.cupmode.Tunables.Groups.Keys)
            {
                string[] cupKeys = tuning.cupmode.Tunables.Groups[groupKey].CupKeys;
                for (int index = 0, count = cupKeys.Length; index < count; ++index)
                {
                    if (cupKeys[index] == key)
                    {
                        cupIsValid = true;
                        break;
                    }
                }

                if (cupIsValid)
                {
                    break;
                }
            }
            return cupIsValid;
        }

        public bool GetIsCurrentCupActiveAndValid(ITuningData tuning)
        {
            return GetIsCurrentCupActive() && GetIsCurrentCupValid(tuning, CupKey);
        }

        public bool GetIsCurrentCupActive()
        {
            // A structure of Count marks a cup that is not running.
            return Cup != null && !(Cup.Structure == CupModeTuningData.StructureType.Count);
        }

        public bool GetIsCupActive(string cupKey)
        {
            return GetIsCurrentCupActive() && CupKey == cupKey;
        }

        public bool GetIsCupComplete(string cupKey)
        {
            // False when the named cup is not the active one; otherwise the structure logic
            // decides.
            bool isComplete = GetIsCupActive(cupKey);
            if (isComplete)
            {
                isComplete = (StructureLogic as ICupModeStructure).GetCupComplete();
            }
            return isComplete;
        }

        public void GetNextOpponent(out GameStateData opponentGameState, out string opponentTeamId, out TeamData teamData, out CupModeTeam cupModeTeam)
        {
            opponentGameState = null;
            opponentTeamId = string.Empty;
            teamData = null;
            cupModeTeam = null;
            // The out values stay empty or null unless an active, unfinished cup yields an
            // opponent.
            if (GetIsCurrentCupActive() && !GetIsCupComplete(CupKey))
            {
                CupModeSimState cupModeSimState = SportsExtensions.GetCupModeSimState(Cup.Structure, Opponents);
                // Rebuilds the pairings for the round that equals the user's games played and
                // takes the other side of the user's matchup. If the user sits out that round,
                // cupModeTeam stays null.
                MatchData[] matchups = cupModeSimState.GetMatchups(GetUserGamesPlayedCount());
                foreach (var matchup in matchups)
                {
                    if (matchup.ContainsUser())
                    {
                        cupModeTeam = matchup.GetOpponent();
                        break;
                    }
                }

                if (cupModeTeam != null)
                {
                    opponentGameState = CupModeSim.GetOpponentGameStateData(CupKey, cupModeTeam);
                    opponentTeamId = cupModeTeam.teamId;
                    if (opponentGameState != null)
                    {
                        teamData = opponentGameState.GetDocument<TeamData>();
                    }
                }
            }
        }

        public void SetCupTeamOpponents(ITuningData tuning, GameStateData gs)
        {
            if (GetIsCurrentCupActive())
            {
                ApiParams apiParams = new ApiParams();
                apiParams.tuning = tuning;
                apiParams.consumeIds = false;
                GameStateProxy gsProxy = new GameStateProxy(gs, apiParams);

                // Appends one team per opponent slot without clearing Opponents first.
                int opponentCount = GetOpponentCount(); 
                for (int index = 0; index < opponentCount; ++index)
                {
                    GameStateData opponentGameState = GameStateData.CreateEmpty();
                    CupModeTuningData.OpponentPropertyData propertyData = GetOpponentTeamPropertyData(Cup.CupOpponentInfo.Properties, index);
                    string difficulty = GetDifficultyFromProperty(propertyData);
                    int teamSeed = propertyData != null ? propertyData.RandomSeed : 0;
                    // Each opponent's generator is seeded from its property RandomSeed, or 0 when
                    // there is none. TrySetOpponents uses the same seeds in the same index order,
                    // so its cached game states match these teams.
                    apiParams.r = new hhRandom(teamSeed);
                    TeamInfo.CreateOpponentTeam(apiParams, opponentGameState, gsProxy, tuning.opponentdifficulty.Tunables.Difficulty.get(difficulty, null));
                    ApplyOpponentPropertyData(propertyData, opponentGameState.GetDocument<TeamData>());
                    CupModeTeam cupTeam = CupModeTeam.Create(opponentGameState, index.ToString());
                    cupTeam.difficulty = difficulty;
                    cupTeam.failKnockBack = GetFailKnockBack(propertyData);
                    Opponents.Add(cupTeam);
                }
            }
        }

        private int GetFailKnockBack(CupModeTuningData.OpponentPropertyData propertyData)
        {
            // An opponent with no property entry gets no knock-back.
            if(propertyData == null)
            {
                return 0;
            }

            return propertyData.FailKnockBack;
        }


        /// <summary>
        /// Attempts to create team data sets.
        /// </summary>
        /// <param name="tuning">Tuning data object.</param>
        /// <param name="userProxy">User proxy.</param>
        /// <returns>False if the required team sets have been created; True (and will have created them) otherwise.</returns>
        public bool TrySetOpponents(ITuningData tuning, GameStateProxy userProxy)
        {
            // Returns true only when the cache was rebuilt. The cache counts as stale when the key
            // is missing, when its size differs from Opponents (3 opponents but 2 cached), or when
            // any cached state is null.
            bool attempted = false;
            if (GetIsCurrentCupActive())
            {
                int opponentCount = Opponents.Count;
                bool doesKeyExists = CupModeSim.OpponentGameStateData().ContainsKey(CupKey);
                int gsCount = doesKeyExists ? CupModeSim.OpponentGameStateData()[CupKey].Count : 0;
                if (opponentCount != gsCount)
                {
                    attempted = true;
                }
                else
                {
                    if (doesKeyExists)
                    {
                        bool dataExists = true;
                        foreach (var gs in CupModeSim.OpponentGameStateData()[CupKey].Values)
                        {
                            dataExists &= gs != null;
                            if (!dataExists)
                            {
                                break;
                            }
                        }

                        if (!dataExists)
                        {
                            attempted = true;
                        }
                    }
                    else
                    {
                        attempted = true;
                    }
                }

                if (attempted)
                {
                    //throwing the data out and re-creating.
                    if (doesKeyExists)
                    {
                        CupModeSim.OpponentGameStateData()[CupKey].Clear();
                    }
                    else
                    {
                        CupModeSim.OpponentGameStateData().Add(CupKey, new hhDictionary<CupModeTeam, GameStateData>());
                    }

                    
                    ApiParams apiParams = new ApiParams();
                    apiParams.tuning = tuning;
                    apiParams.consumeIds = false;
                    int oppCount = GetOpponentCount();
                    for (int index = 0; index < oppCount; ++index)
                    {
                        GameStateData opponentGameState = GameStateData.CreateEmpty();
                        CupModeTuningData.OpponentPropertyData propertyData = GetOpponentTeamPropertyData(Cup.CupOpponentInfo.Properties, index);
                        int teamSeed = propertyData != null ? propertyData.RandomSeed : 0;

                        apiParams.r = new hhRandom(teamSeed);
                        TeamInfo.CreateOpponentTeam(apiParams, opponentGameState, userProxy, tuning.opponentdifficulty.Tunables.Difficulty.get(GetDifficultyFromProperty(propertyData), null));
                        ApplyOpponentPropertyData(propertyData, opponentGameState.GetDocument<TeamData>());
                        // The cache key is the Opponents object at the same index, so Opponents
                        // must keep the order in which SetCupTeamOpponents created it, and lookups
                        // elsewhere pass those same instances.
                        CupModeSim.OpponentGameStateData()[CupKey].Add(Opponents[index], opponentGameState);
                    }
                }
            }
            return attempted;
        }

        private static string GetDifficultyFromProperty(CupModeTuningData.OpponentPropertyData propertyData)
        {
            // Used when an opponent has no property entry.
            string difficulty = CupModeSim.DEFAULT_OPPONENT_DIFFICULTY;
            if (propertyData != null)
            {
                difficulty = propertyData.Difficulty;
            }
            return difficulty;
        }

        /// <summary>
        /// Returns true when at least one of name, palette or texture was applied; blank values
        /// leave the generated ones in place.
        /// </summary>
        public static bool ApplyOpponentPropertyData(CupModeTuningData.OpponentPropertyData propertyData, TeamData opponent)
        {
            int appliedCount = 0;
            if (propertyData != null && opponent != null)
            {
                if (!string.IsNullOrEmpty(propertyData.TeamName))
                {
                    opponent.name = propertyData.TeamName;
                    // The short name is rebuilt from the new name so the two stay consistent.
                    opponent.shortName = GetOpponentShortTeamName(opponent.name);
                    appliedCount++;
                }

                if (!string.IsNullOrEmpty(propertyData.PaletteId))
                {
                    opponent.paletteId = propertyData.PaletteId;
                    appliedCount++;
                }

                if (!string.IsNullOrEmpty(propertyData.TextureId))
                {
                    opponent.textureId = propertyData.TextureId;
                    appliedCount++;
                }
            }
            return appliedCount > 0;
        }

        private static CupModeTuningData.OpponentPropertyData GetOpponentTeamPropertyData(List<CupModeTuningData.OpponentPropertyData> teamProperties, int index)
        {
            CupModeTuningData.OpponentPropertyData propertyData = null;
            // Returns null past the end of the list, so extra opponents fall back to default
            // difficulty, seed 0 and no knock-back.
            if(teamProperties != null && index < teamProperties.Count)
            {
                propertyData = teamProperties[index];
            }
            return propertyData;
        }

        private static string GetOpponentShortTeamName(string teamName)
        {
            string shortTeamName = string.Empty;
            if(!string.IsNullOrEmpty(teamName) && teamName.Length >= 3)
            {
                // Takes the first three letters in upper case, so "Rovers" gives "ROV"; a name
                // shorter than three letters gives an empty string.
                shortTeamName = teamName.Substring(0, 3).ToUpper();
            }
            return shortTeamName;
        }

        public SeasonRecord SetOpponentRecord(string id, MatchResult result, int goalsConceded, int goalsScored)
        {
            foreach (var opponent in Opponents)
            {
                // Only the first opponent whose teamId matches is updated; with no match, the
                // result is a new empty record and Opponents is unchanged.
                if (opponent.teamId == id)
                {
                    opponent.record[result]++;
                    opponent.record.GoalsConceded += goalsConceded;
                    opponent.record.GoalsScored += goalsScored;
                    return opponent.record;
                }
            }

            return new SeasonRecord();
        }

        public TeamData GetOpponentTeamData(string id)
        {
            TeamData teamData = null;
            foreach (var opponent in Opponents)
            {
                if (opponent.teamId == id)
                {
                    teamData = CupModeSim.GetOpponentTeamData(this.CupKey, opponent);
                    break;
                }
            }

            return teamData;
        }

        internal SeasonRecord UpdateCupModeProgress(ApiParams apiParams, MatchInputData matchInputData, MatchResultData matchResultData, out GeneralReward matchReward)
        {
            ScoreResults scoreResults = InteractivityUtils.GetScoreResults(apiParams.tuning.matchflow, matchResultData);
            // Updates the user's record first, then posts to the structure logic, then looks up
            // the reward, so the reward uses the games-played count after this match is posted.
            this.UserRecord[scoreResults.MatchResult]++;
            this.UserRecord.GoalsScored += scoreResults.PlayerGoals;
            this.UserRecord.GoalsConceded += scoreResults.OpponentGoals;
            string cupModeId = matchInputData.cupModeId;
            this.StructureLogic.PostMatchResult(this.UserRecord, scoreResults.MatchResult);
            matchReward = GetCurrentMatchReward(scoreResults.MatchResult);

            // The opponent named by cupModeId gets the reversed result, with the user's goals
            // counted as its conceded goals and the opponent's goals as scored.
            return this.SetOpponentRecord(cupModeId, scoreResults.MatchResult.Reverse(), scoreResults.PlayerGoals, scoreResults.OpponentGoals);
        }

        public GeneralReward GetCurrentMatchReward(MatchResult result)
        {
            Dictionary<int, GeneralReward> matchRewardsMap = Cup.CupOpponentInfo.MatchRewards;
            int totalGamesPlayed = this.StructureLogic.GetTotalGamesPlayed();
            // Rewards are keyed by total games played. A reward is given only for a win unless the
            // cup sets IgnoreResults; with a key of 3, three games played and a draw, the result
            // is null.
            if (matchRewardsMap != null && matchRewardsMap.ContainsKey(totalGamesPlayed))
            {
                if(result == MatchResult.Win || this.Cup.IgnoreResults)
                {
                    return matchRewardsMap[totalGamesPlayed];
                }
            }
            return null;
        }
    }
}
