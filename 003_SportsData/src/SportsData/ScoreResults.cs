using System.Collections.Generic;

namespace SportsData
{
    /// <summary>
    /// The outcome of a match as worked out from its moments: points (Score) and scoring plays
    /// (Goals; a field goal adds points but no goal) for each side, the result for the user,
    /// whether the match ran into overtime, and the score change of each moment type.
    /// </summary>
    public class ScoreResults
    {
        public int PlayerScore;
        public int OpponentScore;
        public int PlayerGoals;
        public int OpponentGoals;
        public MatchResult MatchResult;
        public bool Overtime;
        public Dictionary<MatchFlowData.Moment, int> MomentResults;
    }
}
