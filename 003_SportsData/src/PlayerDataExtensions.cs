using System;
using SportsData;
using System.Collections.Generic;
using dortelor.tech;

public static class PlayerDataExtensions
{		
	/// <summary>
		/// Determines whether the player has a particular slot
		/// </summary>
		/// <returns><c>true</c> if the player has a particular slot; otherwise, <c>false</c>.</returns>
		/// <param name="player">Player.</param>
		/// <param name="slot">Slot.</param>
		public static bool IsValidSlot(this PlayerData player, TeamSlotType slot)
		{
			// The role must be a key in PlayerRoleToTeamSlot; a role with no entry fails the
			// lookup rather than returning false.
			List<TeamSlotType> teamslots = PlayerDefs.Mappings.PlayerRoleToTeamSlot[player.role];
			return teamslots.Contains(slot);
		}
		
		public static int GetLevel(this PlayerData player, PlayerLevelsData data)
		{
			return data.GetLevel(player.levelCurve, player.xp);
		}

        public static int GetLevel(this PlayerData player, PlayerLevelsData data, double xp)
        {
            return data.GetLevel(player.levelCurve, xp);
        }

		/// <summary>
		/// This will return how much xp is required for the player to hit the next level.
		/// </summary>
		public static double GetRequiredXpForNextLevel(this PlayerData player, PlayerLevelsData data)
		{
			// The delta between the current level's threshold and the next one's, not the xp still
			// missing; with thresholds 100 and 250 this is 150 whatever xp the player holds.
			int curLevel = data.GetLevel(player.levelCurve, player.xp);
			int nextLevel = curLevel + 1;
			return data.GetRequiredXpForLevel(player.levelCurve, nextLevel) - data.GetRequiredXpForLevel(player.levelCurve, curLevel);
		}
		// this is the actual xp for the next level, not the required xp delta
		public static double GetTotalRequiredXpForNextLevel(this PlayerData player, PlayerLevelsData data)
        {
            int curLevel = data.GetLevel(player.levelCurve, player.xp);
            ++curLevel;
            return data.GetRequiredXpForLevel(player.levelCurve, curLevel);
        }

        /// <summary>
		/// This will return the total xp required for the player to hit the next level.
		/// </summary>
		public static float GetTotalRequiredXpForNextLevel(this PlayerData player, PlayerLevelsData levelsData, double xp)
		{
			// The level is taken from the passed xp, not player.xp, so callers can preview a level
			// before committing xp.
			int curLevel = levelsData.GetLevel(player.levelCurve, xp);
			curLevel++;
            return (float) levelsData.GetRequiredXpForLevel(player.levelCurve, curLevel);
		}

		public static double GetCurrentXpToNextLevel(this PlayerData player, PlayerLevelsData data)
		{
			int curLevel = data.GetLevel(player.levelCurve, player.xp);
			// Xp earned inside the current level; with 180 xp and a threshold of 100 this is 80.
			return player.xp - data.GetRequiredXpForLevel(player.levelCurve, curLevel);
		}
		
		/// <summary>
		/// Adds the xp. 
		/// NOTE: If the player reaches the max level, the xp is capped at the max level's xp.
		/// </summary>
		public static void AddXp(this PlayerData player, PlayerLevelsData levelsData, PlayerCardGenData cardGenData, double xpGain)
		{
            // Xp is added first and then clamped, so a gain that overshoots the cap lands exactly
            // on the cap's curve value.
            int maxLevel = GetPlayerMaxLevel(player, cardGenData);
            player.xp += xpGain;
            if (IsPlayerAtMaxLevelForRank(player, levelsData, cardGenData))
            {
                // The clamp indexes the curve with GetPlayerMaxLevel, the same cap the check
                // above uses.
                player.xp = levelsData.GrowthCurves[player.levelCurve][maxLevel];
            }
		}

		public static void SetXp(this PlayerData player, PlayerLevelsData levelsData, PlayerCardGenData cardGenData, double xpGiven)
		{
			// Same clamp order as AddXp: assign, then cap at the curve value for the max level.
			int maxLevel = GetPlayerMaxLevel(player, cardGenData);
			player.xp = xpGiven;
			if (IsPlayerAtMaxLevelForRank(player, levelsData, cardGenData))
			{
				player.xp = levelsData.GrowthCurves[player.levelCurve][maxLevel];
			}
		}

		/// <summary>
		/// Sets the player's raw skill value.
		/// </summary>
		/// <param name="player">Player.</param>
		/// <param name="newValue">New value.</param>
		public static void OverrideSkillValue(this PlayerData player, int newValue)
		{
			player.SetRawSkillValue(newValue);
		}

		public static bool IsPlayerAtMaxLevelForRank(this PlayerData player, PlayerLevelsData levelsData, PlayerCardGenData cardGenData)
		{
			// Uses >= so a player above the cap also counts as at max.
			return player.GetLevel(levelsData) >= player.GetPlayerMaxLevel(cardGenData);
		}

		public static int GetPlayerMaxLevel(this PlayerData player, PlayerCardGenData cardGenData)
		{
			int evolvedLevels = 0;
			// Any state at or past Evolved adds the bonus levels, which relies on the enum order
			// of EvolutionState.
			if (player.evolutionState >= EvolutionState.Evolved)
			{
				evolvedLevels = cardGenData.EvolvedBonusLevels;
			}
			return cardGenData.TotalPotentialLevels + evolvedLevels;
		}

		public static double GetXpRequiredForMaxLevel(this PlayerData player, PlayerLevelsData levelsData, PlayerCardGenData cardGenData)
		{
			int maxLevel = GetMaxPotentialLevel(player, cardGenData);
			return levelsData.GrowthCurves[player.levelCurve][maxLevel];
		}

		public static bool HasReachedMaxEvolutionPotential(this PlayerData player)
		{
			if (player.evolutionState >= EvolutionState.Evolved)
			{
				return true;
			}
			return false;
		}
			
		/// <summary>
		/// Sets the player's raw skill value.
		/// </summary>
		public static void OverwriteSkillValue(this PlayerData player, double newValue)
		{
			player.SetRawSkillValue(newValue);
		}

		public static int GetMaxPotentialLevel(this PlayerData player, PlayerCardGenData cardGenData)
		{
			int maxLevel = cardGenData.TotalPotentialLevels;
			// Only Ace adds the bonus here, unlike GetPlayerMaxLevel, which adds it from Evolved
			// on.
			if (player.evolutionState == EvolutionState.Ace)
			{
				maxLevel += cardGenData.EvolvedBonusLevels;
			}
			return maxLevel;
		}
		
		///<summary>
		/// Calculates the percentage of a stat bar that should be filled.
		/// Returns 1 for players already at max level.
		/// </summary>
		public static float GetStatBarFillPercentageForXP(this PlayerData player, 
			PlayerLevelsData levelsData, PlayerCardGenData cardGenData, double xp)
		{
			int currentLevel = levelsData.GetLevel(player.levelCurve, xp);
			int nextLevel = currentLevel + 1;
			
			int maxLevel = GetMaxPotentialLevel(player, cardGenData);
			// Checked before any curve lookup, so no threshold for the level past the max is read
			// for a capped player.
			if (currentLevel == maxLevel)
			{
				return 1.0f;
			}

			// Get amount of xp required for eadch level
			double xpForCurrentLevel = levelsData.GetRequiredXpForLevel(player.levelCurve, currentLevel);

            // This is the amount of extra xp the player has beyond the requirement for the current level
            double xpDelta = xp - xpForCurrentLevel;
            
            // This is the delta of how much xp you need to get to the next level
            double xpRequiredForNextLevel = levelsData.GetRequiredXpForLevel(player.levelCurve, nextLevel) - xpForCurrentLevel;
            
            // The fraction of the current level earned; thresholds 100 and 250 with 175 xp give 75
            // / 150 = 0.5. Xp beyond the max level is not bounded here.
            return (float)(xpDelta / xpRequiredForNextLevel);
		}
}
