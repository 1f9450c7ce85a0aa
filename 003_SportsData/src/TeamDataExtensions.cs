using System;
using System.Collections.Generic;
using SportsData;
using SportsData.Util;
using dortelor.tech;
using System.Linq;

/// <summary>
/// Lookups into gameState.players throw when an id in a lineup has no entry in the game state.
/// </summary>
public static class TeamDataExtensions
{
	/// <summary>
	/// Exception for when something really bad happens validating a team against the gamestate.
	/// e.g. throwing if a player isn't found on a team or in the game state
	/// </summary>
	public class TeamDataException : Exception
	{
		public TeamDataException() { }
		public TeamDataException(string message) : base(message) { }
		public TeamDataException(string message, System.Exception inner) : base(message, inner) { }
	}
	
	/// <summary>
		/// Determines whether a player is on the team, either in the lineup or another player spot
		/// </summary>
		/// <returns><c>true</c> if this instance is player on team the specified team playerid; otherwise, <c>false</c>.</returns>
		/// <param name="team">The team to interrogate</param>
		/// <param name="playerid">The player id</param>
		public static bool IsPlayerOnTeam(this TeamData team, string playerid)
		{
			return team.lineup.players.Contains(playerid) || team.inventory.players.Contains(playerid);
		}
		
		/// <summary>
		/// Determines whether this instance is player in lineup the specified team playerid.
		/// </summary>
		/// <returns><c>true</c> if this instance is player in lineup the specified team playerid; otherwise, <c>false</c>.</returns>
		/// <param name="team">Team.</param>
		/// <param name="playerid">Playerid.</param>
		public static bool IsPlayerInLineup(this TeamData team, string playerid)
		{
			return team.lineup.players.Contains(playerid);
		}
		
		/// <summary>
		/// Gets the list of players that the specified player is in, The lineup or the player inventory.
		/// </summary>
		/// <returns>The player list.</returns>
		/// <param name="team">The team.</param>
		/// <param name="playerid">The player id.</param>
		/// <exception cref="TeamDataException">Throws if the player is not on the team.</exception>
		public static IList<string> GetPlayerList(this TeamData team, string playerid)
		{
			if (team.lineup.players.Contains(playerid))
				return team.lineup.players;
			
			if(team.inventory.players.Contains(playerid))
				return team.inventory.players;
			
			// Ids are matched by exact string; a player in neither list ends the lookup with an
			// exception instead of a null.
			throw new TeamDataException("GetPlayerList: Player id " + playerid + " not found on team: " + team._id);
		}
		
		/// <summary>
		/// Gets the PlayerData for the specified player on the team.
		/// </summary>
		/// <returns>The player.</returns>
		/// <param name="team">The Team</param>
		/// <param name="state">The GameState containing the player</param>
		/// <param name="playerid">The Player id</param>
		/// <exception cref="TeamDataException">Throws if the player is not found on the team, or not found in the gamestate.</exception>
		public static PlayerData GetPlayer(this TeamData team, GameStateData state, string playerid)
		{
			// Team membership is checked before the game-state lookup, so an id absent from the
			// team throws TeamDataException before the dictionary is read.
			if (!team.IsPlayerOnTeam(playerid))
				throw new TeamDataException("GetPlayer: Player id " + playerid + " not found on team: " + team._id);
				
			return state.players[playerid];
		}
		
		/// <summary>
		/// Prints the player ids arrays.
		/// </summary>
		/// <param name="ids">The list of player ids to print.</param>
		/// <param name="players">A dictionary of player ids and PlayerData used to look up the information</param>
		public static void PrintPlayers(List<string> ids, IDictionary<string, PlayerData> players)
		{
			Debug.Log("______________________________________________");
			foreach (string id in ids)
			{
				PlayerData player = players[id];
				SportsData.Util.Debug.Log("{0,-2} {1,-4} {2,-10} {3,6} {4,-20} {5,-10}", player.teamSlot, player.role, player.rank, (int)player.GetRawSkillValue(), player.firstName + " " + player.lastName, player.country);
			}
			Debug.Log("______________________________________________");
		}

		/// <summary>
		/// Validates the team.
		/// </summary>
		/// <returns><c>true</c>, if team was validated, <c>false</c> otherwise.</returns>
		/// <param name="team">Team.</param>
		/// <param name="gs">Gs.</param>
		public static bool ValidateTeam(this TeamData team, GameStateData gs, bool print = false)
		{
			if (print)
				PrintPlayers(team.lineup.players, gs.players);
			if (print)
				PrintPlayers(team.inventory.players, gs.players);
			
			// Only the first seven lineup entries are checked; a shorter lineup fails on the
			// index, and entries past seven are not checked.
			for (int slot = 0; slot < 7; slot++)
			{
				GetPlayer(team, gs, team.lineup.players[slot]);
			}
			
			// Failure is signalled by an exception from GetPlayer, so a normal return is always
			// true.
			return true;
		}
		
		/// <summary>
		/// Calculates the team rating given a team data and a list of players
		/// </summary>
		public static float CalculateTeamRating(this TeamData teamData, IList<PlayerData> players)
		{
			float teamRating = 0f;
			foreach (PlayerData player in players)
			{
				// A plain sum of skill values, so an empty list gives 0.
				teamRating += player.GetSkillValue();
			}
			return teamRating;
		}
		
		/// <summary>
		/// Calculates the team rating given a team data and a gamestate
		/// </summary>
		public static float CalculateTeamRating(this TeamData teamData, GameStateData gameState)
		{
			return teamData.CalculateTeamRating( gameState.GetTransformPlayerDataList( null, teamData.lineup.players ));
		}
		
		/// <summary>
		/// Calculates the team event bonus.
		/// NOTE: The event boost is a multiplicative field, so if any player
		/// returns its event modifier, it contributes.
		/// </summary>
		public static float CalculateTeamEventBonus(this TeamData teamData, IList<PlayerData> players)
		{
			float eventModifier = 1.0f;
			foreach(PlayerData player in players)
			{
				float value;
				if (player.GetEventPointBoostValue(out value))
				{
					// Boosts are summed as offsets from 1, not multiplied: boosts of 1.2 and 1.3
					// give 1.5, not 1.56.
					eventModifier += value - 1.0f;
				}
			}

			return eventModifier;
		}

		public static PlayerData PlayerOfType(this TeamData teamData, ApiParams apiParams, GameStateData gameState, PlayerRole role)
		{
			// Returns the first lineup match in lineup order, or null if no player has the role.
			foreach( string playerId in teamData.lineup.players )
			{
				PlayerData compPlayer = gameState.players[playerId];
				
				if( role == compPlayer.role)
				{
					return compPlayer;
				}
			}
			
			return null;
		}
		
		public static PlayerData RandomPlayerOfType(this TeamData teamData, ApiParams apiParams, GameStateData gameState, int roleBitMask, List<string> excludeList, bool excludeAdd = false)
		{
			List<string> playerIdIncludeList = new List<string>();
			
			// runs at the beginning for minimal performance impact (vs. doing a single linq statement)
			// roleBitMask: this param can be combined with multiple roles, so we loop a bitmask to find a role and combine with other values...
			foreach (string playerId in teamData.lineup.players)
			{
				PlayerData playerData = gameState.players[playerId];
				
			 	// A role mask of 0 means find any player, otherwise cycle through the mask role mask to see if the role matches.
				if (roleBitMask == 0 || (roleBitMask & (1 << (int)playerData.role)) != 0)
				{
					// if they are a player that we want to include...
					if (!excludeList.Contains(playerId))
					{
						playerIdIncludeList.Add(playerId);
					}
				}
			}
			
			if (playerIdIncludeList.Count == 0)
			{
				return null;
			}
			
			PlayerData player = null;
			// Uses the shared apiParams.r, so each pick advances its sequence.
			string newPlayerId = playerIdIncludeList[apiParams.r.Next(0, playerIdIncludeList.Count)];
			// exclude list chamging natch input every time we need to generate a new array
			if (!excludeAdd)
			{
				// When excludeAdd is false the caller's list is changed, so later calls with the
				// same list do not pick this player again.
				excludeList.Add(newPlayerId);
			}
			player = gameState.GetTransformPlayerData(apiParams, newPlayerId);
			
			return player;
		}
		
		public static int CalculateAverageLevelOfRole(this TeamData teamData, ApiParams apiParams, GameStateData gameState, int roleBitMask)
		{
			PlayerLevelsData levelsTune = apiParams.tuning.playerlevels;

			int playerCount = 0;
			int totalLevels = 0;
			
			// loop through, add the levels of the players we are interested in...
			foreach( string playerId in teamData.lineup.players )
			{
				PlayerData playerData = gameState.players[playerId];
				if (roleBitMask == 0 || (roleBitMask & (1 << (int)playerData.role)) != 0)
				{
					totalLevels += playerData.GetLevel(levelsTune);
					playerCount++;
				}
			}
			
			if (playerCount == 0)
			{
				return 0;
			}
			
			// Integer division truncates: levels 3 and 4 average to 3.
			return totalLevels / playerCount;
		}

		public static bool IsPlayerOverCardLimit(this TeamData teamData, ITuningData tuning)
		{
			// Only strictly more than MaximumCards counts as over the limit.
			return teamData.GetTotalCardCount() > tuning.clientdisplay.MaximumCards;
		}
}
