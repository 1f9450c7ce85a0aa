using System;
using System.Collections.Generic;
using dortelor.tech;

namespace SportsData
{
    public static class InteractivityUtils
    {
        #region Roll functions

        /// <summary>
        /// Rolls to determine success for a given moment.
        /// </summary>
        /// <returns>True for success, false for failure.</returns>
        /// <param name="apiParams">Api parameters.</param>
        /// <param name="gs">Gamestate.</param>
        /// <param name="inputData">Initial input data.</param>
        /// <param name="momentIndex">Moment index.</param>
        internal static bool RollForSuccess(ApiParams apiParams,
                                            GameStateData gs,
                                            MatchInputData inputData,
                                            int momentIndex,
                                            TargetTypes targetType)
        {
            InteractivityTunables tunables = apiParams.tuning.interactivitytunables.Tunables;
            
            MatchInputData.MomentInputData momentInputData = inputData.MomentData[momentIndex];
            
            // Determine skill delta.
            PlayerData attackerData;
            PlayerData defenderData;
            inputData.GetPlayers(gs, apiParams.tuning, momentInputData.SelectedPlayerData, out attackerData, out defenderData);
            // Can be negative when the defender is stronger; it picks the delta tier.
            int skillDelta = attackerData.GetSkillValue() - defenderData.GetSkillValue();
            
            bool tutorialGame = inputData.gameType == GameType.INITIAL_TUTORIAL_GAME;
            
            bool rollResult = false;
            // The forced result applies only in the initial tutorial game, and only when its First
            // flag is set.
            if (tutorialGame && momentInputData.MomentOverrideData != null && momentInputData.MomentOverrideData.ForceWinState.First)
            {
                rollResult = momentInputData.MomentOverrideData.ForceWinState.Second;
            }
            else
            {
                List<CardProperties> cardProperties = GetCardProperties(apiParams.tuning, attackerData);
                
                float targetProbability = GetTargetProbability(tunables, 
                                                               targetType, 
                                                               skillDelta, 
                                                               attackerData.rank, 
                                                               cardProperties,
                                                               tutorialGame ? momentInputData.MomentOverrideData : null);
                
                float usableProbability = GetUsableProbability(tunables, targetProbability);
                
                // Draws one float from the shared random source only on this branch; the forced
                // tutorial branch draws nothing.
                rollResult = apiParams.r.NextFloat() <= usableProbability; 
            }
            
            return rollResult;
        }
        
        /// <summary>
        /// Calculates the final probability, accounting for player experience.
        /// </summary>
        /// <returns>The final probability.</returns>
        /// <param name="tunables">Tunables.</param>
        /// <param name="probability">The probability to massage.</param>
        public static float GetUsableProbability(InteractivityTunables tunables, float probability)
        {
            float newProbability = probability;
            // Only probabilities strictly above the threshold get the offset, and Max ensures the
            // boost never lowers them even when the clamp bound is below.
            if (probability > tunables.GeneralTuning.TargetTuning.ProbabilityOffsetThreshold)
            {
                float boostedProbability = (probability + tunables.GeneralTuning.TargetTuning.ProbabilityOffset).Clamp(0f, tunables.GeneralTuning.TargetTuning.MaxOffsetProbability);
                newProbability = Math.Max(probability, boostedProbability);
            }
            
            // Tunables are in percent; this returns a 0..1 fraction, for example 70 gives 0.7.
            return newProbability / 100f;
        }
        
        /// <summary>
        /// Calculates the interactivity target probability for a given moment.
        /// </summary>
        /// <returns>The probability, qualified as >= 0 but <= the tunable max.</returns>
        /// <param name="tunables">Tunables.</param>
        /// <param name="targetType">The type of target the player is tapping.</param>
        /// <param name="skillDelta">Skill difference of attacker - defender.</param>
        /// <param name="rank">The attacker's rank.</param>
        /// <param name="cardProperties">Attacker's card properties.</param>
        /// <param name="overrideData">Instance of data values to use instead of those that would be normally calculated, used solely for the tutorial game.</param>
        public static float GetTargetProbability(InteractivityTunables tunables, 
            TargetTypes targetType,
            int skillDelta, 
            ItemRank rank, 
            List<CardProperties> cardProperties, 
            MatchInputData.MomentOverrideData overrideData)
        {
            // Figure out which delta tier we're in.
            string deltaTier = overrideData != null && !string.IsNullOrEmpty(overrideData.DeltaTier) ? 
                overrideData.DeltaTier :
                GetDeltaTier(tunables, skillDelta);

            // Figure out how far into that delta tier we are.
            float percentIntoTier = overrideData != null && overrideData.PercentIntoTier != -1f ?
                overrideData.PercentIntoTier :
                GetPercentIntoTier(tunables, skillDelta);

            // Look up the probability tiers for that delta tier.
            List<int> probabilityTiers = tunables.GeneralTuning.TargetTuning.TierToProbabilityDefinitions[deltaTier];
            // A tier maps to a [low, high] pair; at 0.25 between 40 and 60 this gives 45.
            float interpolatedProbability = MathHelper.Lerp(probabilityTiers[0], probabilityTiers[1], percentIntoTier);
            
            // Whatever that probability is, add the Target Type bonus probability.
            float targetTypeBonusProbability = tunables.GeneralTuning.TargetTuning.TargetTypeBonusProbability[targetType];
            
            // Then the bonus Card Type probability.
            float cardTypeBonusProbability = 0f;
            foreach (CardProperties prop in cardProperties)
            {
                // The rank must have an entry for every card property passed, or the lookup
                // throws.
                float cardTypeRankBonus = tunables.GeneralTuning.TargetTuning.TargetCardRankBonusProbability[rank][prop]; 
                cardTypeBonusProbability += cardTypeRankBonus;
            }

            float bonusTypeBonusProbability = tunables.GeneralTuning.TargetTuning.TargetCardRankPerTargetTypeBonusProbability[rank][targetType];

            // Just add em.
            float finalProbability = interpolatedProbability
                + targetTypeBonusProbability
                + cardTypeBonusProbability
                + bonusTypeBonusProbability;
            
            // Limit precision.
            return (MathHelper.RoundToInt(finalProbability).Clamp(0, (int)tunables.GeneralTuning.TargetTuning.MaxDisplayedProbability));
        }

        /// <summary>
        /// Gets the delta tier based on the difference in players' skill.
        /// </summary>
        /// <returns>The delta tier.</returns>
        /// <param name="tunables">Tunables.</param>
        /// <param name="playerDifference">Player difference.</param>
        public static string GetDeltaTier(InteractivityTunables tunables, int playerDifference)
        {
            // Determine which bucket we're in.
            foreach (KeyValuePair<string, List<int>> group in tunables.GeneralTuning.TargetTuning.DeltaTierDefinitions)
            {
                List<int> rangeLimits = group.Value;
                if (rangeLimits[0] <= playerDifference && playerDifference <= rangeLimits[1])
                {
                    return group.Key;
                }
            }
            
            // A delta outside every tier throws; the tiers must cover all possible skill deltas.
            throw new InvalidTransformationException("Unable to get delta tier for moment.");
        }

        /// <summary>
        /// Calculates how far into the current tier the skill delta is.
        /// </summary>
        /// <returns>The percent into tier.</returns>
        /// <param name="tunables">Tunables.</param>
        /// <param name="skillDelta">Skill delta.</param>
        public static float GetPercentIntoTier(InteractivityTunables tunables, int skillDelta)
        {
            string tier = GetDeltaTier(tunables, skillDelta);

            int steps = tunables.GeneralTuning.TargetTuning.DeltaTierDefinitions[tier][1] - tunables.GeneralTuning.TargetTuning.DeltaTierDefinitions[tier][0];
            float percentIntoTier = 0f;
            if (steps > 0)
            {
                // A positive delta is measured from the tier's low end and a negative one from its
                // high end: for tier [-10, -1], -4 from -1 gives 3 / 9, so about 0.33.
                int delta = skillDelta - tunables.GeneralTuning.TargetTuning.DeltaTierDefinitions[tier][skillDelta >= 0 ? 0 : 1];
                percentIntoTier = delta / (float)steps;
            }
            
            // Abs turns the negative case into a positive fraction; a zero-width tier gives 0.
            return Math.Abs(percentIntoTier);
        }

        #endregion

        #region Helper Functions

        public static List<CardProperties> GetCardProperties(ITuningData tuning, PlayerData cardData)
        {
            List<CardProperties> cardProperties = new List<CardProperties>();
            
            if (cardData.evolutionState == EvolutionState.Ace)
            {
                cardProperties.Add(CardProperties.Elite);
            }

            PlayerLevelsData levelsTuning = tuning.playerlevels;
            // Each rank needs card-gen data, or the lookup throws.
            PlayerCardGenData cardGenData = tuning.cardpacks.Cards.Player[cardData.rank];
            if (cardData.IsPlayerAtMaxLevelForRank(levelsTuning, cardGenData))
            {
                cardProperties.Add(CardProperties.MaxLevel);
            }
            
            return cardProperties;
        }
        #endregion

        #region Match Result Helper Functions
        
        public static ScoreResults GetScoreResults(MatchFlowData matchFlowData, MatchResultData matchResultData)
        {
            ScoreResults result = new ScoreResults() { MomentResults = new Dictionary<MatchFlowData.Moment, int>() };
            // A null or empty moment list counts as an aborted match and takes the loss branch.
            if (matchResultData != null && matchResultData.MomentState != null && matchResultData.MomentState.Count > 0)
            {
                // Sum the score.
                MatchInputData input = matchResultData.matchInput;
                for (int momentIndex = 0; momentIndex < matchResultData.MomentState.Count; momentIndex++)
                {
                    bool momentPassed = matchResultData.MomentState[momentIndex];
                    MatchInputData.MomentInputData inputData = input.MomentData[momentIndex];
                    // The table value is added on a pass and subtracted on a fail, so fail entries
                    // must be negative or zero for the opponent to score.
                    int scoreDelta = matchFlowData.InteractiveMomentResultScores[inputData.Moment][momentPassed];
                    
                    if (momentPassed)
                    {
                        result.PlayerScore += scoreDelta;
                        // A scoring field goal adds points but not a goal.
                        if (scoreDelta != 0 && inputData.Moment != MatchFlowData.Moment.FieldGoal)
                        {
                            result.PlayerGoals++;
                        }
                    }
                    else
                    {
                        result.OpponentScore -= scoreDelta;
                        if (scoreDelta != 0)
                        {
                            result.OpponentGoals++;
                        }   
                    }
                    
                    // Keyed by moment type, so a repeated moment keeps only the last delta.
                    result.MomentResults[inputData.Moment] = scoreDelta;
                }
                
                // Overtime if the match completed all of its moments.
                result.Overtime = matchResultData.MomentState.Count == matchResultData.matchInput.MomentData.Count;
                
                // Calculate the result.
                int scoreOutput = result.PlayerScore - result.OpponentScore;
                if (scoreOutput > 0)
                {
                    result.MatchResult = MatchResult.Win;
                }
                else if (scoreOutput == 0)
                {
                    result.MatchResult = MatchResult.Draw;
                }
                else
                {
                    result.MatchResult = MatchResult.Loss;
                }
            }
            else
            {
                // Handle the unfinished match case.  Note no overtime calculation, because we can't know.
                result.OpponentGoals = matchFlowData.AbortMatchOpponentGoals;
                result.OpponentScore = matchFlowData.AbortMatchOpponentScore;
                result.MatchResult = MatchResult.Loss;
                result.Overtime = false;
            }
            
            return result; 
        }
        #endregion
    } 
}
