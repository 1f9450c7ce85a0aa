/*
 * Evolves a base player by consuming a fodder player with the same template. CanEvolvePlayer
 * checks whether the pair is allowed. Evolve updates achievement stats, removes the fodder from
 * the state, rewrites the base player's growth data, then reapplies event boosts. Before rewriting
 * the base player, ApplyEvolutionResultsToPlayer stores an EvolutionSnapshot in it, holding the
 * fodder's inputs and the base's previous xp. Fusion reads these snapshots to rebuild evolved
 * players.
 */
using System.Collections.Generic;
using dortelor.tech;
using SportsData.Util;
using Newtonsoft.Json;

namespace SportsData
{
    public static class Evolution
    {
        private static bool IsPlayerInLineup(PlayerData player, List<string> lineup)
        {
            // A linear scan by _id, so it costs one comparison per lineup entry.
            foreach (string id in lineup)
            {
                if (id == player._id)
                    return true;
            }
            return false;
        }

        public static bool CanEvolvePlayer(PlayerData basePlayer, PlayerData fodderPlayer, List<string> lineup)
        {
            // Cant evolve unclaimed players
            if (fodderPlayer == null)
                return false;

            // Both players must be Normal!
            // Cant evolve it if someone else already is the base player, or if someone is fodder
            if (basePlayer.evolutionState != EvolutionState.Normal || fodderPlayer.evolutionState != EvolutionState.Normal)
                return false;

            // Cannot evolve different players together
            if (basePlayer.templateId != fodderPlayer.templateId)
                return false;

            // Cannot evolve two players that are both in the lineup
            if (IsPlayerInLineup(fodderPlayer, lineup) && IsPlayerInLineup(basePlayer, lineup) == true)
                return false;

            // Cannot Evolve a player with itself
            if(basePlayer._id == fodderPlayer._id)
                return false;
    
            return true;
        }

     
        public static bool Evolve(ApiParams apiParams, GameStateData state, PlayerData basePlayer, PlayerData fodderPlayer)
        {
            // The lineup is read before any change, so a failed check leaves the state and stats
            // untouched.
            if (!CanEvolvePlayer(basePlayer, fodderPlayer, state.GetDocument<TeamData>().lineup.players))
                return false;

            AchievementStatTracker stats = state.GetDocument<AchievementStatTracker>(apiParams);
            stats.IncrementStat(1, AchievementStat.Complete, "Record", "Evolve");
            // Both max-level checks run while the fodder still exists in the state, before its
            // removal below.
            bool basePlayerIsMaxLevel = basePlayer.IsPlayerAtMaxLevelForRank(apiParams.tuning.playerlevels, apiParams.tuning.cardpacks.Cards.Player[basePlayer.rank]);
            bool fodderPlayerIsMaxLevel = fodderPlayer.IsPlayerAtMaxLevelForRank(apiParams.tuning.playerlevels, apiParams.tuning.cardpacks.Cards.Player[fodderPlayer.rank]);
            if(state.IsUser() && basePlayerIsMaxLevel && fodderPlayerIsMaxLevel)
            {
                stats.IncrementStat(1, AchievementStat.Complete, "Record", "EvolveMaxLevels");

                //We need this here as the StatBuckets call EvolveMaxLevels isn't hit in the client side FakedAchievementData
                //and thus we never hit the achievement for it in AchievementManager.CheckForAchievements
                TransformApi.UpdateAchievementState(apiParams, state);
            }
            // Only the fodder is removed from the state. Its PlayerData object is still read by
            // ApplyEvolutionResultsToPlayer on the next call.
            state.RemoveTransformPlayer(apiParams, fodderPlayer._id, state.GetDocument<TeamData>(apiParams));

            ApplyEvolutionResultsToPlayer(apiParams.tuning, basePlayer, fodderPlayer);

            // Apply any changes to event boosts based on this player.
            MatchFlowContext matchFlowContext = state.GetDocument<MatchFlowContext>(apiParams);
            // Runs last so event boosts see the base player's new skill values.
            matchFlowContext.ApplyEventBoosts(apiParams, basePlayer);


            return true;
        }

        /// <summary>
        /// Records what went into an evolution so the result can be rebuilt later. Fodder captures
        /// the consumed player, and xp captures the base player's xp before it was reset to 0.
        /// </summary>
        public class EvolutionSnapshot
        {
            // dont write to this directly
            [JsonProperty]
            public EvolutionInput fodder;

            // NEVER write to this, only use getter for xp
            [JsonProperty]
            public double xp
            {
                get; private set;
            }

            public class EvolutionInput
            {
                [JsonProperty]
                private double totalSkillPoints;
                [JsonProperty]
                private SportsData.eGrowthCurveType levelCurve;

                [JsonProperty]
                public double xp{ get; private set; }
                [JsonProperty]
                public string templateId{ get; private set; }
                /// <summary>
                /// Holds the fodder's own snapshot, if it had evolved before, so the chain can be
                /// followed back through earlier evolutions.
                /// </summary>
                [JsonProperty]
                public EvolutionSnapshot evoSnapshot{ get; private set; }
				
                public EvolutionInput()
                {
							 // parameterless constructor for JsonFX
                }
				
                /// <summary>
                /// Copies the player's values when constructed, so later changes to the player do
                /// not alter the stored totals, curve or xp.
                /// </summary>
                public EvolutionInput(PlayerData player)
                {
                    templateId = player.templateId;
                    totalSkillPoints = player.GetRawSkillValue();
                    levelCurve = player.levelCurve;
                    xp = player.xp;
                    evoSnapshot = player.evolutionSnapshot;
                }

                public double GetTotalSkillPoints()
                {
                    return totalSkillPoints;
                }

                public int GetLevel(PlayerLevelsData levelsData)
                {
                    return levelsData.GetLevel(levelCurve, xp);
                }
            }

            public EvolutionSnapshot()
            {
                // parameterless constructor for JsonFX
            }

            public EvolutionSnapshot(PlayerData basePlayer, PlayerData fodderPlayer)
            {
                fodder = new EvolutionInput(fodderPlayer);
                xp = basePlayer.xp;
            }
        }

        public static void ApplyEvolutionResultsToPlayer(ITuningData tuning, PlayerData basePlayer,
            PlayerData fodderPlayer)
        {
            // The snapshot must be taken first, because the base player's xp is reset below.
            basePlayer.evolutionSnapshot = new EvolutionSnapshot(basePlayer, fodderPlayer);

            PlayerLevelsData levelsData = tuning.playerlevels;
            PlayerCardGenData genData = tuning.cardpacks.Cards.Player[basePlayer.rank];

            // The new starting skill is the mean of both players' raw skill plus a bonus.
            double currentSkillPoints = (basePlayer.GetRawSkillValue() + fodderPlayer.GetRawSkillValue())/2.0;
            // Both levels are integers, so the halving truncates before the division below: levels
            // 5 and 6 give 5.
            double avgLevel = (basePlayer.GetLevel(levelsData) + fodderPlayer.GetLevel(levelsData))/2;

            // The level becomes a fraction of the rank's potential levels. With 20 potential
            // levels, level 5 gives 0.25.
            avgLevel /= genData.TotalPotentialLevels;

            // Interpolates from the low bonus to the high bonus by that fraction. With low 2, high
            // 6 and fraction 0.25, the bonus is 3.
            double potentialBonus = basePlayer.growthData.evolutionBonusHigh -
                                    basePlayer.growthData.evolutionBonusLow;
            potentialBonus *= avgLevel;
            potentialBonus += basePlayer.growthData.evolutionBonusLow;

            currentSkillPoints += potentialBonus;

            // The new potential growth uses the same interpolation between evolutionPotentialLow
            // and evolutionPotentialHigh.
            double newPotential = basePlayer.growthData.evolutionPotentialHigh -
                                  basePlayer.growthData.evolutionPotentialLow;
            newPotential *= avgLevel;
            newPotential += basePlayer.growthData.evolutionPotentialLow;

            // The evolved player starts again at xp 0 on the pro growth curve, with its raw skill
            // set to the new starting total.
            basePlayer.xp = 0.0;
            basePlayer.growthData.totalStartingSkillPoints = currentSkillPoints;
            basePlayer.growthData.totalPotentialSkillGrowth = newPotential;
            basePlayer.levelCurve = eGrowthCurveType.GrowthCurvePro;
            basePlayer.SetRawSkillValue(basePlayer.growthData.totalStartingSkillPoints);
        }

        public static CurrencyDict GetCostOfEvolution(PricesData prices, PlayerData basePlayer)
        {
            // The cost depends only on the base player's rank, looked up in the prices table.
            CurrencyDict cost = prices.PriceEvolutionCostPerRank[basePlayer.rank];
            Debug.Log("Price for rank " + basePlayer.rank + ":");
            Util.Debug.Log("{0} Standard", cost[CurrencyType.Standard]);
            return cost;
        }
    }
}
