using System;
using System.Collections.Generic;
using Newtonsoft.Json; 

using dortelor.tech;

namespace SportsData
{
	public class MatchInputData : Document
	{
		// the set of championship moments that will be displayed
		public List<MomentInputData> MomentData;

		// when did the match start?
		public SportsTimeTicks startTicks;

		// how much energy do we want to use for this match?
		public int energyUsed;

		// was the match simulated or interactive
		public bool wasSimulated;

		// what type of game
		public GameType gameType;	// a type of game

		public string Difficulty;

		public string TournamentID;

		public RewardGeneratorTuningData.RewardClass rewardClass = RewardGeneratorTuningData.RewardClass.BaseReward;

		public string cupModeId;

		public bool useOverChargeEnergyCost;

		/// <summary>
		/// Resolves players through a lineup of player ids indexed by TeamSlotType.
		/// </summary>
		public class Team
		{
			private GameStateData state;
			public Team(GameStateData state) { this.state = state; }
			public PlayerData GetPlayer(string id) { return state.players[id]; }

			public PlayerData GetPlayerByTeamSlotIndex(TeamSlotType slot) {
				// The slot enum value is used directly as a lineup index, so the enum order must
				// match the lineup order.
				string id = state.GetDocument<TeamData>().lineup.players[(int)slot];
				return GetPlayer(id);
			}
		}

		[JsonIgnore]
		internal TeamTypesDict<Team>	teams = new TeamTypesDict<Team>();


		public class MomentOverrideData
		{
			public string DeltaTier;
			public float PercentIntoTier;
			public Pair<bool, bool> ForceWinState;

			public MomentOverrideData()
			{
				DeltaTier = string.Empty;
				PercentIntoTier = -1;
				ForceWinState = new Pair<bool, bool>(false, false);
			}
		}

		public class MomentInputData
		{
			public MatchFlowData.Moment Moment;
			public MomentOverrideData MomentOverrideData;
			public List<TeamSlotType> SelectedPlayerData;
		}
		
		
		
		// This is just the original energy cost for normal match
		// Overcharge cost are defined in tuning rules and interpreted in TransformApi
		// matchInitiated()
		private const int matchEnergyCost_DEFAULT = 1;
		
		
		public MatchInputData()
		{			
			energyUsed = matchEnergyCost_DEFAULT;
		}  


		public struct ValidateStartTimeResult
		{
			public bool error;
			public string errorMessage;
		}
		
		// When submitting a match, we need to check the client was active with good connectivity
		// so that they can properly see the end of the match animations. This is validated against
		// tournament end time, which may not reflect a 100% accurate end. The super extreme cases
		// are cheaters who would absolutely use a mitm proxy to spoof the times anyway.
		public static ValidateStartTimeResult ValidateStartTime( 
			TransformApi.CreateMatchInputParams inParams, 
			SportsTimeTicks currentTime,
			TournamentStates tournamentStates,
			TournamentTuningData tournament)
		{
			var res = new ValidateStartTimeResult();

			if (inParams.gameType == GameType.TOURNAMENT)
			{
				// The indexer is expected to throw if the tournament id has no state.
				TournamentState state = tournamentStates[inParams.tournamentId];
				var utcNow = currentTime.DateTime;
				var tournamentEnd = state.TournamentInstanceData.EndTime;
				var delta = utcNow - tournamentEnd;
				var maxGrace = tournament.ClientMatchStartGraceTimeSeconds * 1000;
				if (delta.TotalMilliseconds > maxGrace)
				{
					res.error = true;
					res.errorMessage = String.Format(
						"UtcNow={0} EndTime={1} delta={2}s",
						utcNow, tournamentEnd, delta.TotalSeconds);
				}
			}

			return res;
		}

		internal void GetPlayers(GameStateData gs, ITuningData tuningData, List<TeamSlotType> players, out PlayerData userPlayer, out PlayerData oppPlayer)
		{
			userPlayer = GetPlayer(gs, tuningData, players, TeamType.User);
			oppPlayer  = GetPlayer(gs, tuningData, players, TeamType.Opponent);
		}

		internal PlayerData GetPlayer(GameStateData gs, ITuningData tuningData, List<TeamSlotType> players, TeamType type) {
			Team team = GetTeam(gs, tuningData, type);
			// The players list is indexed by TeamType, so it must hold the user slot at the User
			// index and the opponent slot at the Opponent index.
			var player = team.GetPlayerByTeamSlotIndex(players[(int)type]);
			return player;
		}

		public Team GetTeam(GameStateData state, ITuningData tuning, TeamType type)
		{
			// Teams are built on first request and cached per match input; the opponent's game
			// state is converted once from OpponentTeamState.
			if (!teams.ContainsKey(type))
			{
				if (type == TeamType.User)
				{
					teams[type] = new Team(state);
				}
				else
				{
					OpponentTeamState opponentTeamState = state.GetDocument<OpponentTeamState>();
					teams[type] = new Team(opponentTeamState.ToGameStateData(tuning));
				}
			}
			return teams[type];
		}

	}
}
