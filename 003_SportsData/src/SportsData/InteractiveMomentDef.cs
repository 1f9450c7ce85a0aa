/*
 * Describes one interactive moment: the game state it belongs to, details for each player
 * position, whether it can be skipped, a reward, a value per difficulty type and an optional
 * tutorial setup. The constructor leaves both dictionaries and the reward empty and the tutorial
 * null, so callers fill them in.
 */
using System;
using System.Collections.Generic;

namespace SportsData
{
    //Define structure for Interactive Moment definitions
    public class InteractiveMomentDef
    {
        public SoccerStates moment;
        /// <summary>
        /// SortedDictionary orders entries by PlayerType value, so home positions come before away
        /// positions.
        /// </summary>
        public SortedDictionary<PlayerType, playerInfo> playersInfos;
        public bool optional;
        public MomentReward reward;
        public SortedDictionary<DifficultyType, int> difficulty;

        public InteractiveTutorialData tutorialConfig;

        public InteractiveMomentDef()
        {
            playersInfos = new SortedDictionary<PlayerType, playerInfo>();
            difficulty = new SortedDictionary<DifficultyType, int>();
            reward = new MomentReward();
            tutorialConfig = null;
        }

        //Player Info
        public class playerInfo
        {
            public string playerID;
            public int primaryStatPoints;
            public string primaryStatString;
            public bool bigImpactPlayer;

            public playerInfo(string _playerID)
            {
                playerID = _playerID;
            }

        }
        //Define player positions on the field
        public enum PlayerType
        {
            HomePlayer1 = 0,
            HomePlayer2,
            HomePlayer3,
            HomePlayer4,
            HomePlayer5,
            AwayPlayer1,
            AwayPlayer2,
            AwayPlayer3,
            AwayPlayer4,
            AwayPlayer5,
            /// <summary>
            /// Count equals 10, the number of positions listed before it.
            /// </summary>
            Count
        }

        //Rewards for a moment
        public class MomentReward
        {
            public int xpReward = 0;
            public string matchReward = String.Empty;

            public MomentReward() { }
        }
    }
}
