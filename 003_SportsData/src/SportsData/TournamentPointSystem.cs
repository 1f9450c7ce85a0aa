using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// Point system that allows to define the weight and method that is used to calculate tournament points for a match
    /// </summary>
    public class TournamentPointSystem
    {
        /// <summary>
        /// Types of the point systems
        /// </summary>
        public enum PointSystemType
        {
            /// <summary>
            /// Simple counting of info like wins, losses etc
            /// </summary>
            Simple,
            /// <summary>
            /// Taking efficieny into account
            /// </summary>
            Efficiency
        }

        /// <summary>
        /// Type of the point system
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public PointSystemType Type { get; internal set; }
        
        /// <summary>
        /// Weights for match result data
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        hhDictionary<TournamentParameterType, TournamentPointMap> Parameters { get; set; }

        private static Dictionary<string, int> mo;

        /// <summary>
        /// Parameters constructor
        /// </summary>
        public TournamentPointSystem() { }

        /// <summary>
        /// Returns point weights for a given parameter type
        /// </summary>
        /// <param name="type">Paramater type</param>
        /// <returns>Point map for the given parameter type</returns>
        public TournamentPointMap this[TournamentParameterType type]
        {
            // Throws if the tuning document has no map for this parameter type; GetPointsForType
            // checks ContainsKey first, but this indexer does not.
            get
            {
                return Parameters[type];
            }
            set
            {
                Parameters[type] = value;
            }
        }

        /// <summary>
        /// Initializes all parameters to default for testing
        /// </summary>
        public void TestInitialize()
        {
            // Replaces any loaded parameters, so only these four parameter types are scored after
            // this call and Goal is left out.
            Parameters = new hhDictionary<TournamentParameterType, TournamentPointMap>();

            Parameters.Add(TournamentParameterType.MatchResult, new TournamentPointMap());
            Parameters[TournamentParameterType.MatchResult].Add("Loss", 1);
            Parameters[TournamentParameterType.MatchResult].Add("Win", 5);
            Parameters[TournamentParameterType.MatchResult].Add("Draw", 3);

            // MomentResult and Shutout get empty maps. MomentResult then scores zero, because
            // GetPointsForKey checks ContainsKey for moment keys.
            Parameters.Add(TournamentParameterType.MomentResult, new TournamentPointMap());
            Parameters.Add(TournamentParameterType.Shutout, new TournamentPointMap());

            // WinStreak gets an empty map, so a streak above 1 without a loss throws on
            // map[PointMapKey.Base] in GetPointsForType.
            Parameters.Add(TournamentParameterType.WinStreak, new TournamentPointMap());
        }
        
        /// <summary>
        /// Returns the total number of points for the given match result
        /// </summary>
        public int GetTotalPoints(TransformApi.WriteMatchResultsOutParams outParams)
        {
            int total = 0;

            // Only parameter types present in the tuning document add to the total; a missing type
            // adds nothing.
            foreach (var kvp in Parameters)
            {
                total += GetPointsForType(kvp.Key, outParams);
            }

            // Both multipliers apply to the summed points and the result is rounded once. For
            // example, 10 points with EventBonus 1.5 and multiplier 1 gives 15.
            return MathHelper.RoundToInt(total * outParams.EventBonus * outParams.EnergyOverChargeMultiplier);
        }

        /// <summary>
        /// Returns the number of points for the given parameter type and key
        /// </summary>
        public int GetPointsForKey(TournamentParameterType type, PointMapKey key, TransformApi.WriteMatchResultsOutParams outParams)
        {
            // The weight of the map
            TournamentPointMap map = this[type];
            
            // Moment keys are looked up with ContainsKey, so a moment missing from the map scores
            // zero instead of throwing.
            if (type == TournamentParameterType.MomentResult)
            {
                var pointsForMoment = 0;
                // This goes through the implicit conversion, which parses the key's Value as a
                // Moment name, so only moment keys are valid here.
                var moment = (MatchFlowData.Moment) key;
                if (outParams.ScoreResults.MomentResults.ContainsKey(moment) &&
                    outParams.ScoreResults.MomentResults[moment] > 0 && map.ContainsKey(key))
                {
                    pointsForMoment = map[key];
                }
                return pointsForMoment;
            }
            // Every case except Regulation reads map[key] only when its condition holds, so a
            // missing key throws only when that result actually occurs.
            switch ((string)key)
                    {
                        case "Win":
                            return outParams.ScoreResults.MatchResult == MatchResult.Win ? map[key] : 0;
                    case "Loss":
                            return outParams.ScoreResults.MatchResult == MatchResult.Loss ? map[key] : 0;
                        case "Draw":
                            return outParams.ScoreResults.MatchResult == MatchResult.Draw ? map[key] : 0;
                        case "Regulation":
                            // Points scale with the player's goal count. For example, weight 2 and
                            // 3 goals gives 6.
                            return map[key] * outParams.ScoreResults.PlayerGoals;
                        case "Overtime":
                            // Overtime pays only if the match went to overtime and the player is
                            // ahead on score.
                            return outParams.ScoreResults.Overtime && outParams.ScoreResults.PlayerScore > outParams.ScoreResults.OpponentScore ? map[key] : 0;
                        case "Shutout":
                            return outParams.ScoreResults.OpponentGoals == 0 ? map[key] : 0;
                        default:
                            return 0;
                    }
                }

        /// <summary>
        /// Gets the number of points for the given parameter type
        /// </summary>
        public int GetPointsForType(TournamentParameterType type, TransformApi.WriteMatchResultsOutParams outParams)
        {
            int points = 0;
            if (Parameters.ContainsKey(type))
            {
                switch (type)
                {
                    case TournamentParameterType.Goal:
                        points = GetPointsForKey(type, PointMapKey.Regulation, outParams) + GetPointsForKey(type, PointMapKey.Overtime, outParams);
                        break;
                    case TournamentParameterType.MatchResult:
                        // The implicit MatchResult conversion throws for any result other than
                        // Win, Draw or Loss.
                        points = GetPointsForKey(type, (PointMapKey)outParams.ScoreResults.MatchResult, outParams);
                        break;
                    case TournamentParameterType.Shutout:
                        points = GetPointsForKey(type, PointMapKey.Shutout, outParams);
                        break;
                    case TournamentParameterType.MomentResult:
                        var keys = PointMapKey.GetKeysForParameter(TournamentParameterType.MomentResult);
                        keys.ForEach(x => points += GetPointsForKey(type, x, outParams));
                        break;
                    case TournamentParameterType.WinStreak:
                        // A streak must be at least 2, and the match must not be a loss.
                        if (outParams.WinStreak > 1 && outParams.ScoreResults.MatchResult != MatchResult.Loss)
                        {
                            TournamentPointMap map = this.Parameters[type];
                            int baseBonus = map[PointMapKey.Base];
                            int bonusStreakIncrement = map[PointMapKey.Increase];
                            int cap = map[PointMapKey.Cap];
                            // A streak of 2 earns Base, and each extra win adds Increase, capped
                            // at Cap. With Base 5, Increase 2, Cap 10 and a streak of 4, this
                            // gives min(5+4, 10) = 9.
                            points = System.Math.Min(baseBonus + (bonusStreakIncrement * (outParams.WinStreak - 2)), cap);
                        }
                        break;
                }
            }
            return points;
        }
    }

}
