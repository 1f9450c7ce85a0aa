using System;
using System.Collections.Generic;

namespace SportsData
{
    /// <summary>
    /// Tuning of the match flow ("matchflow" section): how many moments a match has, which cards
    /// each moment takes, and what each moment's success or failure scores.
    /// </summary>
    public class MatchFlowData
    {
        /// <summary>
        /// The plays of a match. The first seven are in lineup order, each played by the player of
        /// the lineup slot with the same index (QB, RB, WR, KCK, LB1, LB2, DB); a jump ball is a
        /// contested catch.
        /// </summary>
        public enum Moment
        {
            Invalid = -1,
            Pass = 0,
            TapRun,
            Catch,
            FieldGoal,
            Tackle,
            PassKnockDown,
            PassDefense,
            JumpBall,
            Count,
        }

        /// <summary>
        /// The cards a moment is played with: how many the user picks and the roles they may have.
        /// </summary>
        public class MomentRule
        {
            public int PlayerCount;
            public List<PlayerRole> ValidPlayerRoles = new List<PlayerRole>();
        }

        /// <summary>
        /// Moments of a whole match, overtime included, and of regulation time alone.
        /// </summary>
        public int TotalMomentCount;
        public int RegulationMomentCount;

        public Dictionary<Moment, MomentRule> MomentRules = new Dictionary<Moment, MomentRule>();

        /// <summary>
        /// Score change of a moment by its result: positive points go to the user, negative ones
        /// to the opponent, 0 scores nothing.
        /// </summary>
        public Dictionary<Moment, Dictionary<bool, int>> InteractiveMomentResultScores = new Dictionary<Moment, Dictionary<bool, int>>();

        /// <summary>
        /// The opponent's goals and score when a match is left before any moment was played.
        /// </summary>
        public int AbortMatchOpponentGoals;
        public int AbortMatchOpponentScore;

        public int GetScore(Moment moment, bool result)
        {
            return InteractiveMomentResultScores[moment][result];
        }

        /// <summary>
        /// Settings class of each moment's interactive tutorial.
        /// </summary>
        public static readonly Dictionary<Moment, Type> InteractiveTutorials = new Dictionary<Moment, Type>
        {
            { Moment.Pass, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.TapRun, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.Catch, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.FieldGoal, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.Tackle, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.PassKnockDown, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.PassDefense, typeof(MatchFlowTutorial.MomentTutorialSettings) },
            { Moment.JumpBall, typeof(MatchFlowTutorial.MomentTutorialSettings) },
        };

        /// <summary>
        /// The play each moment's success counts as in the achievement stats ("Matchflow.<play>").
        /// </summary>
        public static readonly Dictionary<Moment, string> MomentResultBindings = new Dictionary<Moment, string>
        {
            { Moment.Pass, "Completion" },
            { Moment.TapRun, "Rush" },
            { Moment.Catch, "Reception" },
            { Moment.FieldGoal, "FieldGoal" },
            { Moment.Tackle, "Tackle" },
            { Moment.PassKnockDown, "PassBreakup" },
            { Moment.PassDefense, "Interception" },
            { Moment.JumpBall, "JumpBall" },
        };

        /// <summary>
        /// The user's team has the ball.
        /// </summary>
        public static bool GetIsOffensiveMoment(Moment moment)
        {
            switch (moment)
            {
                case Moment.Pass:
                case Moment.TapRun:
                case Moment.Catch:
                case Moment.FieldGoal:
                case Moment.JumpBall:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The opponent has the ball.
        /// </summary>
        public static bool GetIsDefensiveMoment(Moment moment)
        {
            switch (moment)
            {
                case Moment.Tackle:
                case Moment.PassKnockDown:
                case Moment.PassDefense:
                    return true;
                default:
                    return false;
            }
        }
    }
}
