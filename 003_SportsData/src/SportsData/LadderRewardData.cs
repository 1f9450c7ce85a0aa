/*
 * Holds the ladder reward tuning. ByNumOfPlayedGames maps a string key to a rule with a game-count
 * threshold (Value), a Title and a LadderReward payload. The lookups walk that dictionary and pick
 * the rules whose threshold the given game count has reached, or exactly hits. Before returning
 * each reward they copy the rule's key and Title onto it. GetNumOfGamesUntilNextReward gives the
 * distance to the nearest threshold at or above the current count.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;

namespace SportsData
{
    public class LadderRewardCardId
    {
        public string Id;
        public string BoostId;
    }

    public class LadderRewardRandomPlayer
    {
        public SortedDictionary<Country, int> Country;
        public SortedDictionary<ItemRank, int> Rank;
        public SortedDictionary<PlayerRole, int> Role;
    }

    public class LadderRewardPoolPlayer
    {
        public PlayerCreationType CreationType;
        public string Pool;
        public SortedDictionary<ItemRank, int> Rank;
        public string TemplateId;
    }

    public class LadderRewardCard
    {
        public LadderRewardCardId ById;
        public LadderRewardRandomPlayer Random;
        public LadderRewardPoolPlayer ByPool;
    }

    public class LadderRewardCardpack
    {
        public string BundleType; //get the first pack with the same bundle type with equipped team
        public string PackType; //get the pack with the specific type
    }

    public class LadderRewardRule
    {
        public int Value;
        public string Title;
        /// <summary>
        /// This reference is handed out as-is by FindRewards and GetRewards, and both write Id and
        /// Title straight into this object.
        /// </summary>
        public LadderReward Rewards;
    }

    public class LadderReward
    {
        /// <summary>
        /// This is not read from JSON. FindRewards or GetRewards sets it to the rule's dictionary
        /// key, so it stays null until one of them has run for this reward.
        /// </summary>
        [JsonIgnore]
        public string Id;
        [JsonIgnore]
        public string Title; 
        public LadderRewardCard[] Cards;
        public LadderRewardCardpack CardPack;
        public Dictionary<CurrencyType, int> Currency;
        public Dictionary<EnergyType, int> Energy;
        public Dictionary<EnergyType, int> EnergyExtension;

        public Dictionary<EnergyType, SortedDictionary<string, int>> EnergyWeightedAmounts;

        /// <summary>
        /// EnergyWeightedAmounts takes priority over Energy when both are set. GameEnergy is chosen
        /// when its key is present, and EventEnergy otherwise, so an empty dictionary also gives
        /// EventEnergy. EnergyType.Count is returned when neither dictionary is set.
        /// </summary>
        public EnergyType GetEnergyRewardType()
        {
            //This is a bad hack, hopefully we can do a logic refactor to allow for
            //getting more than one energy at one reward
            if (EnergyWeightedAmounts != null)
            {
                return EnergyWeightedAmounts.ContainsKey(EnergyType.GameEnergy) ? EnergyType.GameEnergy : EnergyType.EventEnergy;
            }
            if (Energy != null)
            {
                if (Energy.ContainsKey(EnergyType.GameEnergy))
                {
                    return EnergyType.GameEnergy;
                }
                return EnergyType.EventEnergy;
            }

            return EnergyType.Count;
        }
    }

    public class LadderRewardData
    {
        //UntilNextRewardDisplayThreshold is a display only value
        //Game logic doesnt consider it at all when deciding future rewards
        public int UntilNextRewardDisplayThreshold = 0;
        public Dictionary<string, LadderRewardRule> ByNumOfPlayedGames;

        /// <summary>
        /// Returns null when rules is null. Otherwise it returns the rewards whose threshold is
        /// reached (value &gt;= Value), or hit exactly when equalsOnly is set. Example: with rules
        /// a=5 and b=10, value 7 gives [a]; value 10 with equalsOnly gives [b]; value 10 without it
        /// gives [a, b]. Results follow the dictionary's enumeration order, not Value.
        /// </summary>
        private LadderReward[] FindRewards(int value, Dictionary<string, LadderRewardRule> rules, bool equalsOnly = false)
        {
            if(rules == null)
            {
                return null;
            }

            var result = new List<LadderReward>();
            foreach (var key in rules.Keys)
            {
                var rule = rules[key];

                bool add = false;

                if (equalsOnly)
                {
                    add = value == rule.Value;
                }
                else
                {
                    add = value >= rule.Value;
                }
                
                if (add)
                {
                    // The reward is read from ByNumOfPlayedGames by the same key, and both public
                    // callers pass that same dictionary as rules.
                    var playerReward = ByNumOfPlayedGames[key].Rewards;
                    playerReward.Id = key;
                    playerReward.Title = ByNumOfPlayedGames[key].Title;
                    result.Add(playerReward);
                }
            }
            return result.ToArray();
        }

        public LadderReward[] GetPossibleRewardForNumOfPlayedGames(int numOfGames)
        {
            return FindRewards(numOfGames, ByNumOfPlayedGames);
        }

        public LadderReward[] GetRewardForNumOfPlayedGames(int numOfGames)
        {
            return FindRewards(numOfGames, ByNumOfPlayedGames, true);
        }

        public IEnumerable<LadderRewardRule> GetRewards()
        {
            // Only the first entry is checked, so once it has been stamped the loop is skipped.
            // First() throws on an empty dictionary.
            if(ByNumOfPlayedGames.First().Value.Rewards.Id == null)
            {
                foreach (var key in ByNumOfPlayedGames.Keys)
                {
                    var playerReward = ByNumOfPlayedGames[key].Rewards;
                    playerReward.Id = key;
                    playerReward.Title = ByNumOfPlayedGames[key].Title;
                }
            }

            return ByNumOfPlayedGames.Values.AsEnumerable();

        }

        //This method only returns the number of games until the next
        //reward is reached
        //The displayed value needs to consider UntilNextRewardDisplayThreshold
        public int GetNumOfGamesUntilNextReward(int currentPlayedGames)
        {
            int result = 0;
            var rewardValues = new List<int>();
            foreach (var key in ByNumOfPlayedGames.Keys)
            {
                rewardValues.Add(ByNumOfPlayedGames[key].Value);
            }
            // Sorting makes the first threshold at or above currentPlayedGames the nearest one.
            // Example: thresholds 10, 5, 20 with 7 games played give 10 - 7 = 3. Exactly 10 games
            // gives 0. 25 games, or no rules, leaves result at 0.
            rewardValues.Sort();
            foreach (var value in rewardValues)
            {
                if (currentPlayedGames <= value)
                {
                    result = value - currentPlayedGames;
                    break;
                }
            }
            return result;
        }
    }
}
