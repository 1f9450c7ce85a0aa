/*
 * Builds and levels players from tuning data and combines fodder into a base player.
 * CreateBoostedPlayer and CreateRebalancedPlayer construct players from a template, replaying xp
 * gains and, where needed, evolutions. FuseItems adds each fodder item's xp to the base through
 * AddXPHelper, removes the fodder from the state, converts the level change into skill points,
 * then updates achievement stats and the leaderboard. PreviewXPAddition runs the same helper on a
 * clone, so the result can be shown without changing anything.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using dortelor.tech;
using SportsData.Util;
using UnityEngine;

namespace SportsData
{
	public static class Fusion
    {
        public static PlayerData CreateBoostedPlayer(ITuningData tuning, string templateId, PlayerCreationType creationType, float boostLevel = 1.0f, bool evolve = true, PlayerData fodder = null)
        {
            PlayerData player = CreateBoostedPlayer(tuning, templateId, boostLevel, evolve, fodder);
            player.creationType = creationType;
            return player;
        }

        public static PlayerData CreateBoostedPlayer(ITuningData tuning, string templateId, float boostLevel = 1.0f, bool evolve = true, PlayerData fodder = null, string id = null)
        {
            PlayerData player = tuning.playerdb.CreatePlayerInstance(templateId);
            if (!string.IsNullOrEmpty(id))
            {
                player._id = id;
            }

            PlayerLevelsData levelsData = tuning.playerlevels;
            PlayerCardGenData genData = tuning.cardpacks.Cards.Player[player.rank];

            // boostLevel scales the xp needed to reach max level. At 1.0 the player reaches max
            // level, and at 0.5 it gets half that xp.
            double xpFromBoost = boostLevel * player.GetXpRequiredForMaxLevel(levelsData, genData);
            player.AddXp(levelsData, genData, xpFromBoost);

            if (evolve)
            {
                if (fodder == null)
                {
                    // The first call becomes the fodder for a second call. That second call has a
                    // fodder, so it takes the else branch, and the recursion goes only one level
                    // deep.
                    fodder = player;
                    player = CreateBoostedPlayer(tuning, templateId, boostLevel, evolve, fodder);
                }
                else
                {
                    Evolution.ApplyEvolutionResultsToPlayer(tuning, player, fodder);
                    // Need to AddXp again to give player a correct level that accounts for the changed skill points
                    xpFromBoost = boostLevel * player.GetXpRequiredForMaxLevel(levelsData, genData);
                    player.AddXp(levelsData, genData, xpFromBoost);
                }
            }
            return player;
        }

        public static PlayerData CreateRebalancedPlayer(ITuningData tuning, string templateId, double xp, Evolution.EvolutionSnapshot evoSnapshot)
        {
            PlayerData player = tuning.playerdb.CreatePlayerInstance(templateId);
            // All the work is done on the clone, and the clone is returned.
            PlayerData player2 = player.Clone() as PlayerData;

            PlayerLevelsData levelsData = tuning.playerlevels;
            PlayerCardGenData genData =  tuning.cardpacks.Cards.Player[player2.rank];

            bool evoState = (evoSnapshot != null);

            // With a snapshot, the first pass replays the pre-evolution xp saved in the snapshot,
            // and the second pass adds the given xp after evolving. Without one, only the given xp
            // is applied.
            double xpOfFodder = evoState ? evoSnapshot.xp : xp;
            double xpOfBase = evoState ? xp : 0;

            AddXpParams[] addXpParamsList = new AddXpParams[]
            {
                new AddXpParams { xpGiven = xpOfFodder },
                new AddXpParams { xpGiven = xpOfBase, evoState = EvolutionState.Ace }
            };

            foreach(AddXpParams ap in addXpParamsList)
            {
                // Without a snapshot, the second entry has xpGiven 0 and is skipped. With one, the
                // Ace entry always runs, even at 0 xp, so the evolution is applied.
                if (ap.xpGiven > 0 || (evoState && ap.evoState == EvolutionState.Ace))
                {
                    if (ap.evoState == EvolutionState.Ace)
                    {
                        // The snapshot's fodder is rebuilt recursively from its own snapshot, so a
                        // chain of evolutions is replayed oldest first.
                        PlayerData basePlayer = CreateRebalancedPlayer(tuning, evoSnapshot.fodder.templateId, evoSnapshot.fodder.xp, evoSnapshot.fodder.evoSnapshot);
                        Evolution.ApplyEvolutionResultsToPlayer(tuning, player2, basePlayer);
                    }

                    int levelPrev = player2.GetLevel(levelsData);
                    player2.AddXp(levelsData, genData, ap.xpGiven);
                    // Each pass turns only its own level gain into skill points, measured around
                    // its AddXp call.
                    int levelDelta = player2.GetLevel(levelsData) - levelPrev;
                    ApplyLevelDeltaToSkills(player2, levelDelta, genData);
                }
            }
            return player2;
        }

        public static void ApplyLevelDeltaToSkills(PlayerData player, int levelDelta, PlayerCardGenData cardGenData)
        {
            // Spreads the potential growth evenly across levels. With 30 growth and a max
            // potential of 30 levels, each level is worth 1 point, so a delta of 3 adds 3 and a
            // delta of -2 removes 2.
            double skillPointsPerLevel = player.growthData.totalPotentialSkillGrowth / 
                                         player.GetMaxPotentialLevel(cardGenData); ;

            skillPointsPerLevel *= levelDelta;
            player.SetRawSkillValue(player.GetRawSkillValue() + skillPointsPerLevel);
        }

	    public static PlayerProgressionResults FuseItems(ApiParams apiParams, GameStateData state, PlayerData basePlayer,
            List<string> fodderPlayerIDs, List<string> fodderBoostIDs)
		{
			PlayerProgressionResults result = new PlayerProgressionResults();
		    result.itemXP = new hhDictionary<string, int>();

            PlayerLevelsData levelsData = apiParams.tuning.playerlevels;
            PlayerCardGenData genData = apiParams.tuning.cardpacks.Cards.Player[basePlayer.rank];
		    PlayerData finalSelectedPlayer;
		    PlayerData baseSelectedPlayer;

		    // Passing false makes the helper add xp to basePlayer itself, and itemXP records each
		    // item's gain.
		    AddXPHelper(false, levelsData, genData, new GameStateProxy(state, apiParams), basePlayer, fodderPlayerIDs,
		        fodderBoostIDs, result.itemXP, out baseSelectedPlayer, out finalSelectedPlayer);

            // The helper looks up each fodder by id through the proxy, so removal happens only
            // after the xp pass.
            foreach (string fodder in fodderPlayerIDs)
            {
                state.RemoveTransformPlayer(apiParams, fodder, state.GetDocument<TeamData>(apiParams));
            }
            foreach (string boostID in fodderBoostIDs)
            {
                state.RemoveTransformBoost(apiParams, boostID, state.GetDocument<TeamData>(apiParams));
            }

		    int baseLevelPrev = basePlayer.GetLevel(levelsData);
		    // The out arguments above come back swapped: basePlayer holds the new level and
		    // finalSelectedPlayer the copy taken before, so gains come out positive here.
		    int levelDelta = baseLevelPrev - finalSelectedPlayer.GetLevel(levelsData);

		    ApplyLevelDeltaToSkills(basePlayer, levelDelta, genData);

		    result.skillDelta = basePlayer.GetRawSkillValue() - finalSelectedPlayer.GetRawSkillValue();
		    result.xpDelta = (basePlayer.xp - finalSelectedPlayer.xp);
		    result.levelDelta = levelDelta;
		    result.success = true;

            // The count is of items consumed, not xp. Exactly 20 items also adds a
            // BoostMaxedOutCards stat.
            int triggerCount = fodderPlayerIDs.Count + fodderBoostIDs.Count;
            AchievementStatTracker stats = state.GetDocument<AchievementStatTracker>(apiParams);
            stats.IncrementStat(triggerCount, AchievementStat.Complete, "Record", "Boost");
            stats.IncrementStat(levelDelta, AchievementStat.Complete, "Record", "BoostLevels");
            if (triggerCount == 20)
            {
                stats.IncrementStat(1, AchievementStat.Complete, "Record", "BoostMaxedOutCards");
            }

            bool basePlayerIsMaxLevel = basePlayer.IsPlayerAtMaxLevelForRank(apiParams.tuning.playerlevels, apiParams.tuning.cardpacks.Cards.Player[basePlayer.rank]);
            if(basePlayerIsMaxLevel)
            {
                stats.IncrementStat(1, AchievementStat.Complete, "Record", "BoostToMaxLevel");
                bool basePlayerEvolved = basePlayer.evolutionState == EvolutionState.Ace;
                if(basePlayerEvolved)
                {
                    stats.IncrementStat(1, AchievementStat.Complete, "Record", "EvolvedBoostToMaxLevel");
                }
            }

            // The leaderboard gets the running total after this fusion's increment.
            int total = stats.GetValue(AchievementStat.Complete, "Record", "Boost");
            GameServices.PostScoreToLeaderboard(apiParams.tuning.leaderboard.GooglePlay.CardsUsedForBoosting, total);

			TransformApi.UpdateAchievementState(apiParams, state);

		    return result;
		}

		private class AddXpParams
		{
            public double xpGiven;
			public EvolutionState evoState;
		}

	    public static bool PreviewXPAddition(PlayerLevelsData levelsData, PlayerCardGenData cardGenData,
	        GameStateProxy gsProxy, PlayerData selectedPlayer, List<string> fodderPlayerIDs, List<string> fodderBoostIDs, out PlayerData finalSelectedPlayer)
	    {
            PlayerData baseSelectedPlayer;
	        return AddXPHelper(true, levelsData, cardGenData, gsProxy, selectedPlayer, fodderPlayerIDs, fodderBoostIDs,
                null, out finalSelectedPlayer, out baseSelectedPlayer);
	    }

	    private static bool AddXPHelper(bool cloneSelectedPlayer, PlayerLevelsData levelsData, PlayerCardGenData cardGenData,
	        GameStateProxy gsProxy, PlayerData selectedPlayer, List<string> fodderPlayerIDs, List<string> fodderBoostIDs, hhDictionary<string, int>itemXP,
            out PlayerData finalSelectedPlayer, out PlayerData baseSelectedPlayer)
	    {
            // baseSelectedPlayer is always a clone taken before any xp is added.
            // finalSelectedPlayer is a second clone only when cloneSelectedPlayer is set;
            // otherwise it is the player passed in.
            baseSelectedPlayer = selectedPlayer.Clone() as PlayerData;
            finalSelectedPlayer = cloneSelectedPlayer ? selectedPlayer.Clone() as PlayerData : selectedPlayer;

		    foreach (string fodderID in fodderPlayerIDs)
		    {
		        PlayerData fodderPlayer = gsProxy.players[fodderID];
		        double fodderXp = 0.0;

		        int lastLevel = 0;
		        // Adds one transfer value for every level from 0 to the fodder's level inclusive.
		        // A level missing from the table reuses the last level found. The table therefore
		        // needs an entry for level 0.
		        for (int i = 0; i <= fodderPlayer.GetLevel(levelsData); ++i)
		        {
		            int tmpLevel = i;
		            if (levelsData.XpTransfer[fodderPlayer.rank].ContainsKey(tmpLevel))
		            {
		                // Example: with entries 0:10 and 5:20, a level 7 fodder yields 10×5 + 20×3
		                // = 110.
		                fodderXp += levelsData.XpTransfer[fodderPlayer.rank][tmpLevel];
		                lastLevel = i;
		            }
		            else
		            {
		                tmpLevel = lastLevel;
		                fodderXp += levelsData.XpTransfer[fodderPlayer.rank][tmpLevel];
		            }
		        }

		        double finalFodderXP = fodderXp;
		        if (fodderPlayer.evolutionState == EvolutionState.Ace)
		        {
		            // An Ace fodder's xp is multiplied first, and the flat rank bonus is added
		            // after.
		            finalFodderXP *= levelsData.Bonuses[FusionBonusTypes.EvoMultiplier];
		            finalFodderXP += levelsData.EvoBonusXpTransfer[fodderPlayer.rank];
		        }

		        double baseXP = finalSelectedPlayer.xp;
		        finalSelectedPlayer.AddXp(levelsData, cardGenData, finalFodderXP);
		        double finalBaseXP = finalSelectedPlayer.xp;


                if (itemXP != null)
                {
                    // The recorded value is the actual change in the base player's xp, not the xp
                    // offered, truncated to an int.
                    itemXP.Add(fodderID, (int) (finalBaseXP - baseXP));
                }
		        
		    }

		    foreach (string boostID in fodderBoostIDs)
		    {
		        BoostData boostData = gsProxy.boosts[boostID];
                double baseXP = finalSelectedPlayer.xp;
                finalSelectedPlayer.AddXp(levelsData, cardGenData, boostData.XP);
                double finalBaseXP = finalSelectedPlayer.xp;

                if (itemXP != null)
                {
                    itemXP.Add(boostID, (int) (finalBaseXP - baseXP));
                }
            }

            // Returns whether the base ends at its rank's max level, which the preview hands back
            // to its caller.
            return finalSelectedPlayer.IsPlayerAtMaxLevelForRank(levelsData, cardGenData);
	    }

	    /// <summary>
	    /// Sums the deltas and merges the per-item xp. Success is true only if every part
	    /// succeeded, and an empty list gives zeros with success true.
	    /// </summary>
	    public static PlayerProgressionResults CombineFusionResults(List<PlayerProgressionResults> results)
	    {
            PlayerProgressionResults result = new PlayerProgressionResults();
	        result.skillDelta = 0;
	        result.success = true;
            result.itemXP = new hhDictionary<string, int>();

	        foreach (PlayerProgressionResults subResult in results)
	        {
	            result.skillDelta += subResult.skillDelta;
	            result.levelDelta += subResult.levelDelta;
	            result.xpDelta += subResult.xpDelta;
	            foreach (var idXp in subResult.itemXP)
	            {
	                result.itemXP.Add(idXp.Key, idXp.Value);
	            }
                result.success = result.success && subResult.success;
	        }
	        return result;
	    }

	    public static CurrencyDict GetCostOfFusion(ITuningData data, List<InventoryItemData> itemData)
        {
            CurrencyDict cost = new CurrencyDict();
            
            for (int i = 0, iend = itemData.Count; i < iend; ++i)
            {
                InventoryItemData fodderItem = itemData[i];
                bool isPlayer = (fodderItem) is PlayerData;
                CurrencyDict costItem = null;
                if (isPlayer)
                {
                    // Players cost by rank from the price table, while boosts carry their own
                    // Cost.
                    costItem = data.prices.PriceFusionCostPerRank[((PlayerData)fodderItem).rank];
                } 
                else if (fodderItem is BoostData)
                {
                    costItem = ((BoostData)fodderItem).Cost;
                }

				foreach (var tCost in costItem)
				{
					int val = tCost.Value;
					// Each currency of an Ace or higher player is multiplied before it is added to
					// the total.
					if(isPlayer && ((PlayerData)fodderItem).evolutionState >= EvolutionState.Ace)
						val *= data.prices.FusionEvolvedCostMultiplier;
						
					CurrencyDict t = new CurrencyDict();
					t.Add(tCost.Key, val);
					
					// Each currency is merged into the running total through its own one-entry
					// dictionary.
					cost.AddCurrency(t);
				}
            }
            return cost;
        }


	}
}
