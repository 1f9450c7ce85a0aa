/*
 * Turns a match result into randomized rewards. Tuning data maps a difficulty string to a
 * RewardClass and that class to a RewardGeneratorData, which holds one RewardCardGenerator per
 * result plus per-result card counts. CreatePool uses these to fix how many normal and bonus cards
 * a match yields and whether a bonus currency flag is set. The Award*FromPool methods then spend
 * those counters one card at a time, each asking the generator for the pool's stored result. Every
 * random choice passes one SortedDictionary table to DiscretePDF, asks for one key and takes
 * element 0.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData.RandomExtensions;
using UnityEngine;

namespace SportsData
{
    #region RewardCardGenerator

    /// <summary>
    /// Holds the key/int tables for one match result; with opt-in serialization only the
    /// [JsonProperty] fields are loaded from JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RewardCardGenerator
    {
        [JsonProperty] SortedDictionary<ItemRank, int> CardRankProbabilities;
        [JsonProperty] SortedDictionary<PlayerRole, int> CardRoleProbabilities;

        [JsonProperty] SortedDictionary<ItemRank, int> BonusCardRankProbabilities;
        [JsonProperty] SortedDictionary<PlayerRole, int> BonusCardRoleProbabilities;
        /// <summary>
        /// Both receive tables are keyed by BonusCardRewardState, and only a REWARD_TRUE draw
        /// counts as a yes.
        /// </summary>
        [JsonProperty] SortedDictionary<BonusCardRewardState, int> BonusCardReceiveProbabilities;
        [JsonProperty] SortedDictionary<BonusCardRewardState, int> BonusCurrencyReceiveProbabilities;

        [JsonProperty] SortedDictionary<InventoryItemType, int> InventoryItemTypeProbabilities;
        [JsonProperty] SortedDictionary<string, int> BoostCardProbabilities;
        /// <summary>
        /// Currency tables use numeric strings as keys; the drawn key itself is the amount.
        /// </summary>
        [JsonProperty] SortedDictionary<string, int> CurrencyProbabilities;
        [JsonProperty] SortedDictionary<string, int> CurrencyProbabilitiesPremium;
        [JsonProperty] SortedDictionary<string, int> BonusCurrencyProbabilities;
        [JsonProperty] SortedDictionary<string, int> BonusCurrencyProbabilitiesPremium;

        /// <summary>
        /// Rank and role are drawn independently, then an id is picked from ByRank[rank][role] with
        /// random.Next(list.Count), so every rank and role pair that can be drawn needs a list
        /// there.
        /// </summary>
        public string GeneratePlayerId(hhRandom random, PlayerDBData playerDictionary)
        {
            var rank = random.DiscretePDF(CardRankProbabilities, 1)[0];
            var role = random.DiscretePDF(CardRoleProbabilities, 1)[0];
            var list = playerDictionary.ByRank[rank][role];
            return list[random.Next(list.Count)];
        }

        /// <summary>
        /// Makes the same draws as GeneratePlayerId, then builds the player from that id.
        /// </summary>
        public PlayerData GeneratePlayerData(hhRandom random, PlayerDBData playerDictionary)
        {
            var id = GeneratePlayerId(random, playerDictionary);
            return playerDictionary.CreatePlayerInstance(id, null);
        }

        /// <summary>
        /// Same as GeneratePlayerId but with the bonus rank and role tables; it reads the same
        /// ByRank lists.
        /// </summary>
        public string GenerateBonusPlayerId(hhRandom random, PlayerDBData playerDictionary)
        {
            var rank = random.DiscretePDF(BonusCardRankProbabilities, 1)[0];
            var role = random.DiscretePDF(BonusCardRoleProbabilities, 1)[0];
            var list = playerDictionary.ByRank[rank][role];
            return list[random.Next(list.Count)];
        }

        public PlayerData GenerateBonusPlayerData(hhRandom random, PlayerDBData playerDictionary)
        {
            var id = GenerateBonusPlayerId(random, playerDictionary);
            return playerDictionary.CreatePlayerInstance(id, null);
        }

        /// <summary>
        /// The drawn key is a boost id, and the boost database builds the instance for it.
        /// </summary>
        public BoostData GenerateBoostCard(hhRandom random, ApiParams apiParams, BoostDatabase boostDB)
        {
            var id = random.DiscretePDF(BoostCardProbabilities, 1)[0];
            return boostDB.CreateBoostInstance(apiParams, id);
        }

        public InventoryItemType GetInventoryTypeToReward(hhRandom random)
        {
            return random.DiscretePDF(InventoryItemTypeProbabilities, 1)[0];
        }

        /// <summary>
        /// True only when the draw yields REWARD_TRUE; any other state means no bonus cards.
        /// </summary>
        public bool RewardBonus(hhRandom random)
        {
            var state = random.DiscretePDF(BonusCardReceiveProbabilities, 1)[0];
            if (state == BonusCardRewardState.REWARD_TRUE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test on the currency receive table; CreatePool turns a true into BonusCurrency = 1.
        /// </summary>
        public bool RewardCurrnecyBonus(hhRandom random)
        {
            var state = random.DiscretePDF(BonusCurrencyReceiveProbabilities, 1)[0];
            if (state == BonusCardRewardState.REWARD_TRUE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// PREMIUM reads the premium table and every other CurrencyType reads
        /// CurrencyProbabilities. Example: a table {"50": 3, "100": 1} that draws "100" returns
        /// 100; a non-numeric key makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int GenerateRandomCurrency(hhRandom random, CurrencyType type)
        {
            if (type == CurrencyType.PREMIUM)
            {
                return Convert.ToInt32(random.DiscretePDF(CurrencyProbabilitiesPremium, 1)[0]);
            }

            return Convert.ToInt32(random.DiscretePDF(CurrencyProbabilities, 1)[0]);
        }

        /// <summary>
        /// Mirror of GenerateRandomCurrency over the two bonus currency tables.
        /// </summary>
        public int GenerateRandomBonusCurrecy(hhRandom random, CurrencyType type)
        {
            if (type == CurrencyType.PREMIUM)
            {
                return Convert.ToInt32(random.DiscretePDF(BonusCurrencyProbabilitiesPremium, 1)[0]);
            }

            return Convert.ToInt32(random.DiscretePDF(BonusCurrencyProbabilities, 1)[0]);
        }
    }

    #endregion

    #region Rewards Generator Tuning Data

    /// <summary>
    /// Resolve a difficulty with GetRewardClassForDifficulty first, then pass that class to
    /// GetRewardGeneratorForDifficulty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RewardGeneratorTuningData
    {
        [JsonProperty]
        hhDictionary<RewardClass, RewardGeneratorData> Rewards;

        [JsonProperty]
        hhDictionary<string, RewardClass> DifficultyToRewardClass;

        [JsonProperty]
        SportsData.RandomExtensions.GaussianParams.SwrveParams EarnRewardsVideoProbability;
        /// <summary>
        /// Not serialized; it is built on the first read of EarnRewardsVideoRandom and cached, so
        /// later changes to EarnRewardsVideoProbability are not picked up.
        /// </summary>
        RandomExtensions.GaussianParams earnRewardsVideoRandom;
        public RandomExtensions.GaussianParams EarnRewardsVideoRandom
        {
            get
            {
                if(earnRewardsVideoRandom == null)
                {
                    earnRewardsVideoRandom = new RandomExtensions.GaussianParams(EarnRewardsVideoProbability);
                }
                return earnRewardsVideoRandom;
            }
        }

        /// <summary>
        /// These initializers give the values used when the JSON omits the property.
        /// </summary>
        [JsonProperty]
        public int EarnRewardsVideoFirstGame = 5;

        [JsonProperty]
        public bool ForceVideoAfter = false;

        [JsonProperty]
        public SortedDictionary< string, int> EarnRewardsCurrencyProbabilities;

        [JsonProperty]
        public int MaxOptimisticVideos;

        /// <summary>
        /// Takes the RewardClass that GetRewardClassForDifficulty returns, not the difficulty
        /// string.
        /// </summary>
        public RewardGeneratorData GetRewardGeneratorForDifficulty(RewardClass rewardClass)
        {
            return Rewards[rewardClass];
        }

        public RewardClass GetRewardClassForDifficulty(string difficulty)
        {
            return DifficultyToRewardClass[difficulty];
        }

        public enum RewardClass
        {
            NoReward,
            BaseReward,
            MediumReward,
            HardReward,
        };
    }

    // Rewards for each difficulty.
    [JsonObject(MemberSerialization.OptIn)]
    public class RewardGeneratorData
    {
        /// <summary>
        /// One generator per match result; the static RewardGenerator methods choose among them
        /// with a switch on MatchResult.
        /// </summary>
        [JsonProperty]    public RewardCardGenerator Win;
        [JsonProperty]    public RewardCardGenerator Draw;
        [JsonProperty]    public RewardCardGenerator Loss;

        /// <summary>
        /// Card counts per result: CardsWon sets CardsLeft in every pool, and BonusCardsWon sets
        /// BonusCardsLeft only when the bonus draw succeeds.
        /// </summary>
        [JsonProperty]    public SortedDictionary<MatchResult, int> CardsWon;
        [JsonProperty]    public SortedDictionary<MatchResult, int> BonusCardsWon;
        [JsonProperty]    public SortedDictionary<MatchResult, int> BonusCurrencyWon;

    }

    #endregion

    #region Reward Pool

    // Class data for randomly generated rewards for each result.
    [JsonObject(MemberSerialization.OptIn)]
    public class RewardPool : Document
    {
        /// <summary>
        /// Counters spent by the Award methods; CreatePool only ever sets BonusCurrency to 1 or
        /// leaves it at 0.
        /// </summary>
        [JsonProperty] public int CardsLeft;
        [JsonProperty] public int BonusCardsLeft;
        [JsonProperty] public int BonusCurrency;
        /// <summary>
        /// Not serialized under opt-in, so a pool read back from JSON lacks the generator and the
        /// result until they are set again; CreatePool sets both.
        /// </summary>
        public RewardGeneratorData rewardGenerator;
        public MatchResult matchResult;
    }

    #endregion

    // Utility Class for RewardPool functions
    public class RewardGenerator
    {
        /// <summary>
        /// CardsLeft always comes from CardsWon[matchResult], which throws KeyNotFoundException if
        /// that result has no entry. Example: a Win with CardsWon[Win] = 3 and BonusCardsWon[Win] =
        /// 1, a REWARD_TRUE bonus draw and a failed currency draw give CardsLeft 3, BonusCardsLeft
        /// 1 and BonusCurrency 0.
        /// </summary>
        public static RewardPool CreatePool(hhRandom random, RewardGeneratorData generator, PlayerDBData playerDictionary,
            MatchResult matchResult)
        {
            var pool = new RewardPool();
            pool.CardsLeft = generator.CardsWon[matchResult];

            switch (matchResult)
            {
                case MatchResult.Win:
                {
                    // The bonus card draw runs before the currency draw on the same random, so
                    // swapping them changes outcomes for a given random sequence.
                    if (generator.Win.RewardBonus(random))
                    {
                        pool.BonusCardsLeft = generator.BonusCardsWon[matchResult];

                    }

                    if (generator.Win.RewardCurrnecyBonus(random))
                    {
                        pool.BonusCurrency = 1;
                    }
                }

                    break;
                case MatchResult.Draw:
                {
                    if(generator.Draw.RewardBonus(random))
                    {
                        pool.BonusCardsLeft = generator.BonusCardsWon[matchResult];
                    }

                    if (generator.Draw.RewardCurrnecyBonus(random))
                    {
                        pool.BonusCurrency = 1;
                    }
                }
                    break;
                case MatchResult.Loss:
                {
                    if(generator.Loss.RewardBonus(random))
                    {
                        pool.BonusCardsLeft = generator.BonusCardsWon[matchResult];
                    }

                    if (generator.Loss.RewardCurrnecyBonus(random))
                    {
                        pool.BonusCurrency = 1;
                    }
                }
                    break;
                // Any other result keeps zero bonus cards and no bonus currency.
                default:
                    break;
            }

            // Stored so that later Award calls can pick the per-result generator without being
            // passed it.
            pool.rewardGenerator = generator;
            pool.matchResult = matchResult;

            return pool;
        }

        /// <summary>
        /// Returns null once CardsLeft is 0 or less. Otherwise the count is spent before the card
        /// is generated, so a result other than Win, Draw or Loss still uses up a card and returns
        /// null.
        /// </summary>
        public static PlayerData AwardPlayerCardFromPool(hhRandom random, RewardPool pool, PlayerDBData playerDictionary)
        {
            if (pool.CardsLeft <= 0)
            {
                return null;
            }

            pool.CardsLeft--;
            PlayerData playerReward = null;

            var matchResult = pool.matchResult;
            var generator = pool.rewardGenerator;

            switch (matchResult)
            {
                case MatchResult.Win:
                    playerReward = generator.Win.GeneratePlayerData(random, playerDictionary);
                    break;
                case MatchResult.Draw:
                    playerReward = generator.Draw.GeneratePlayerData(random, playerDictionary);
                    break;
                case MatchResult.Loss:
                    playerReward = generator.Loss.GeneratePlayerData(random, playerDictionary);
                    break;
            }

            return playerReward;
        }

        /// <summary>
        /// Boost cards spend the same CardsLeft counter as player cards, so the two kinds share one
        /// budget.
        /// </summary>
        public static BoostData AwardBoostCardFromPool(ApiParams apiParams, hhRandom random, RewardPool pool, BoostDatabase boostDB)
        {
            if (pool.CardsLeft <= 0)
            {
                return null;
            }

            pool.CardsLeft--;
            BoostData boostReward = null;

            var matchResult = pool.matchResult;
            var generator = pool.rewardGenerator;

            switch (matchResult)
            {
                case MatchResult.Win:
                    boostReward = generator.Win.GenerateBoostCard(random, apiParams, boostDB);
                    break;
                case MatchResult.Draw:
                    boostReward = generator.Draw.GenerateBoostCard(random, apiParams, boostDB);
                    break;
                case MatchResult.Loss:
                    boostReward = generator.Loss.GenerateBoostCard(random, apiParams, boostDB);
                    break;
            }

            return boostReward;
        }

        /// <summary>
        /// Spends BonusCardsLeft and uses the bonus rank and role tables; CardsLeft is untouched.
        /// </summary>
        public static PlayerData AwardBonusFromPool(hhRandom random, RewardPool pool, PlayerDBData playerDictionary)
        {
            if (pool.BonusCardsLeft <= 0)
            {
                return null;
            }

            pool.BonusCardsLeft--;
            PlayerData playerReward = null;

            var matchResult = pool.matchResult;
            var generator = pool.rewardGenerator;

            switch (matchResult)
            {
                case MatchResult.Win:
                    playerReward = generator.Win.GenerateBonusPlayerData(random, playerDictionary);
                    break;
                case MatchResult.Draw:
                    playerReward = generator.Draw.GenerateBonusPlayerData(random, playerDictionary);
                    break;
                case MatchResult.Loss:
                    playerReward = generator.Loss.GenerateBonusPlayerData(random, playerDictionary);
                    break;
            }

            return playerReward;
        }

        /// <summary>
        /// Works from the given generator and result rather than a pool, and returns 0 for a result
        /// other than Win, Draw or Loss.
        /// </summary>
        public static int AwardRandomCurrency(hhRandom random, RewardGeneratorData generator, MatchResult result, CurrencyType type)
        {
            int reward = 0;

            switch (result)
            {
                case MatchResult.Win:
                    reward = generator.Win.GenerateRandomCurrency(random, type);
                    break;
                case MatchResult.Draw:
                    reward = generator.Draw.GenerateRandomCurrency(random, type);
                    break;
                case MatchResult.Loss:
                    reward = generator.Loss.GenerateRandomCurrency(random, type);
                    break;
            }

            return reward;
        }

        /// <summary>
        /// Same dispatch over the bonus currency tables; it neither checks nor clears a pool's
        /// BonusCurrency.
        /// </summary>
        public static int AwardRandomBonusCurrency(hhRandom random, RewardGeneratorData generator, MatchResult result, CurrencyType type)
        {
            int reward = 0;

            switch (result)
            {
                case MatchResult.Win:
                    reward = generator.Win.GenerateRandomBonusCurrecy(random, type);
                    break;
                case MatchResult.Draw:
                    reward = generator.Draw.GenerateRandomBonusCurrecy(random, type);
                    break;
                case MatchResult.Loss:
                    reward = generator.Loss.GenerateRandomBonusCurrecy(random, type);
                    break;
            }

            return reward;
        }
    }
}
