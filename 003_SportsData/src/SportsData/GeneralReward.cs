/*
 * Turns a ladder reward into concrete contents and grants them to a player's game state.
 * CreateFromLadderReward resolves each card entry into PlayerData or BoostData, draws random
 * values through apiParams.r, and merges a generated card pack and weighted energy into its
 * Currency, Energy and card lists. Apply then credits currency, adds cards to inventory and
 * changes energy, and CreateAndApplyFromLadderReward runs the two steps in that order.
 * CalculateCardDuplicates groups the cards by template id for display. It relies on
 * LadderData.PlayerDataRandomState staying index-aligned with PlayerCards, an alignment that
 * AddPlayerFromLadderReward keeps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using dortelor.tech;

namespace SportsData
{
    public class GeneralReward
    {
        /// <summary>
        /// One group of same-template cards: Item is the first instance seen for that template, and
        /// Count is how many copies were found.
        /// </summary>
        public class DuplicateCardInfo
        {
            public InventoryItemData Item;
            public int Count;
        }

        public string Id;
        public string Title;

        public Dictionary<CurrencyType, int> Currency;
        public Dictionary<CurrencyType, int> BonusCurrency;
        public Dictionary<EnergyType, int> Energy;
        public Dictionary<EnergyType, int> EnergyExtension;
        public string CardPackType;
        public RewardBundleTypes BundleType;
        public SportsData.TrophyRewardType TrophyType;
        public string TrophyModelName;
        public SportsData.ColorData TrophyModelPrimaryColor;
        public SportsData.ColorData TrophyModelSecondaryColor;

        //REWARDED ITEMS
        public List<PlayerData> PlayerCards;
        public List<BoostData> BoostCards;
        public List<PlayerData> BonusPlayerCards;
        public bool IsBonusIncluded;
        //player creation info
        public List<string> TemplateCardIDs;
        public List<string> KitPatterns;
        public List<string> KitPalettes;


        /// <summary>
        /// Set by CreateFromLadderReward; CalculateCardDuplicates reads it whenever PlayerCards is
        /// non-null.
        /// </summary>
        public LadderRewardData LadderData;

        /// <summary>
        /// Appends the card and its random flag together, so flag i always describes
        /// PlayerCards[i]; adding to PlayerCards alone would shift which cards later count as
        /// mystery.
        /// </summary>
        private void AddPlayerFromLadderReward(PlayerData playerData, bool randomlyCreated)
        {
            PlayerCards.Add(playerData);
            LadderData.PlayerDataRandomState.Add(randomlyCreated);
        }

        /// <summary>
        /// Boosts carry no random flag; CalculateCardDuplicates puts every boost in the boost
        /// group.
        /// </summary>
        private void AddBoostCardFromLadderReward(BoostData boostData)
        {
            BoostCards.Add(boostData);
        }

        public class LadderRewardData
        {
            /// <summary>
            /// Parallel to PlayerCards: true marks a randomly created (mystery) card, false a
            /// specific one.
            /// </summary>
            public List<bool> PlayerDataRandomState;

            public LadderRewardData()
            {
                PlayerDataRandomState = new List<bool>();
            }
        }


        /// <summary>
        /// Counts one copy under id. The first sighting stores itemData with Count 0 and the shared
        /// increment raises it to 1. For ids "a", "a", "b" the result is a:2 and b:1, and only the
        /// second "a" returns true. A null dict or itemData changes nothing and returns false.
        /// </summary>
        static bool UpdateDuplicateDict(hhDictionary<string, DuplicateCardInfo> dict, InventoryItemData itemData, string id)
        {
            bool isPreexisting = false;
            if (dict != null && itemData != null)
            {
                isPreexisting = dict.ContainsKey(id);

                if (!isPreexisting)
                {
                    var temp = new DuplicateCardInfo();
                    temp.Count = 0;
                    temp.Item = itemData;
                    dict.Add(id, temp);
                }

                dict[id].Count++;
            }
            return isPreexisting;
        }

        /// <summary>
        /// Orders groups by rank, highest first: the comparer returns -1 when the first player
        /// ranks higher. Each Item must be PlayerData. List.Sort is unstable, so groups of equal
        /// rank may come out in any order.
        /// </summary>
        static void SortPlayerList(List<DuplicateCardInfo> duplicateInfo)
        {
            if (duplicateInfo != null)
            {
                duplicateInfo.Sort(delegate (DuplicateCardInfo dupe1, DuplicateCardInfo dupe2)
                {
                    int result = 0;

                    var player1 = dupe1.Item as PlayerData;
                    var player2 = dupe2.Item as PlayerData;

                    if (player1.rank > player2.rank)
                    {
                        result = -1;
                    }
                    else if (player1.rank < player2.rank)
                    {
                        result = 1;
                    }

                    return result;
                });
            }
        }


        /// <summary>
        /// Same descending order as SortPlayerList, but compares BoostData.ItemRank, so each Item
        /// here must be BoostData.
        /// </summary>
        static void SortBoostList(List<DuplicateCardInfo> duplicateInfo)
        {
            if (duplicateInfo != null)
            {
                duplicateInfo.Sort(delegate (DuplicateCardInfo dupe1, DuplicateCardInfo dupe2)
                {
                    int result = 0;

                    var player1 = dupe1.Item as BoostData;
                    var player2 = dupe2.Item as BoostData;

                    if (player1.ItemRank > player2.ItemRank)
                    {
                        result = -1;
                    }
                    else if (player1.ItemRank < player2.ItemRank)
                    {
                        result = 1;
                    }

                    return result;
                });
            }
        }


        /// <summary>
        /// Each output list gets one entry per template id. Template ids go to the specific group
        /// through players freshly built from dbData. PlayerCards go to the mystery group when
        /// flagged random, otherwise to the specific group. Boosts go to their own group. The same
        /// template can therefore appear in both player groups. Example: cards [A, A, B] with flags
        /// [true, false, true] give mystery A×1 and B×1, and specific A×1.
        /// </summary>
        public void CalculateCardDuplicates(PlayerDBData dbData, out List<DuplicateCardInfo> mysteryData, out List<DuplicateCardInfo> specificData, out List<DuplicateCardInfo> boostData, bool sortByRank)
        {
            var mysteryPlayers = new hhDictionary<string, DuplicateCardInfo>();
            var specificPlayers = new hhDictionary<string, DuplicateCardInfo>();
            var boosts = new hhDictionary<string, DuplicateCardInfo>();

            if (TemplateCardIDs != null)
            {
                foreach (var templateId in TemplateCardIDs)
                {
                    // A new player instance is built only to give the group an Item to show; the
                    // reward's own lists are not touched.
                    var freshPlayer = PlayerInfo.CreatePlayerFromDB(dbData, templateId);

                    UpdateDuplicateDict(specificPlayers, freshPlayer, freshPlayer.templateId);
                }
            }

            if (PlayerCards != null)
            {
                for (int index = 0; index < PlayerCards.Count; ++index)
                {
                    var player = PlayerCards[index];
                    string key = player.templateId; 

                    // A card whose index is past the end of the flag list, or whose flag list is
                    // null, counts as specific.
                    if (LadderData.PlayerDataRandomState != null && index < LadderData.PlayerDataRandomState.Count && LadderData.PlayerDataRandomState[index])
                    {
                        UpdateDuplicateDict(mysteryPlayers, player, key);
                    }
                    else
                    {
                        UpdateDuplicateDict(specificPlayers, player, key);
                    }
                }
            }

            if (BoostCards != null)
            {
                for (int i = 0; i < BoostCards.Count; ++i)
                {
                    var boost = BoostCards[i];
                    string key = boost.TemplateId; 

                    UpdateDuplicateDict(boosts, boost, key);
                }
            }

            // The outputs are always new, non-null lists, empty when no cards were found. Without
            // sorting, they follow the dictionaries' enumeration order.
            mysteryData = new List<DuplicateCardInfo>( mysteryPlayers.Values );
            specificData = new List<DuplicateCardInfo>( specificPlayers.Values );
            boostData = new List<DuplicateCardInfo>( boosts.Values );

            if (sortByRank)
            {
                SortPlayerList(mysteryData);
                SortPlayerList(specificData);

                SortBoostList(boostData);
            }
        }

        /// <summary>
        /// Counts at most four display items: premium and standard currency, then game and event
        /// energy, each only when present with a positive amount. Other currency or energy types
        /// are ignored.
        /// </summary>
        public int CalculateMiscCount()
        {
            int itemsToDisplay = 0;


            if (Currency != null && Currency.ContainsKey(CurrencyType.Premium) && Currency[CurrencyType.Premium] > 0)
            {
                itemsToDisplay++;
            }

            if (Currency != null && Currency.ContainsKey(CurrencyType.Standard) && Currency[CurrencyType.Standard] > 0)
            {
                itemsToDisplay++;
            }

            if (Energy != null && Energy.ContainsKey(EnergyType.GameEnergy) && Energy[EnergyType.GameEnergy] > 0)
            {
                itemsToDisplay++;
            }

            if (Energy != null && Energy.ContainsKey(EnergyType.EventEnergy) && Energy[EnergyType.EventEnergy] > 0)
            {
                itemsToDisplay++;
            }

            return itemsToDisplay;
        }

        /// <summary>
        /// Builds a reward by resolving ladder card entries into concrete cards and merging a
        /// generated card pack into the totals. Nothing is granted here. Currency and Energy are
        /// copied, so the merges below leave the ladder reward's dictionaries as they are;
        /// EnergyExtension is taken by reference.
        /// </summary>
        public static GeneralReward CreateFromLadderReward(ApiParams apiParams, GameStateData gameState, LadderReward reward)
        {
            GeneralReward result = new GeneralReward();

            result.Id = reward.Id;
            result.Title = reward.Title;

            // Currency and Energy are copied here, while EnergyExtension is shared with the ladder
            // reward.
            result.Currency = reward.Currency != null ? new Dictionary<CurrencyType, int>(reward.Currency) : null;
            result.Energy = reward.Energy != null ? new Dictionary<EnergyType, int>(reward.Energy) : null;
            result.EnergyExtension = reward.EnergyExtension;

            // The lists and LadderData are created up front, so the Add helpers can append from
            // the first card on.
            result.PlayerCards = new List<PlayerData>();
            result.BoostCards = new List<BoostData>();
            result.LadderData = new LadderRewardData();

            if (reward.Cards != null)
            {
                foreach (var card in reward.Cards)
                {
                    // Each entry takes one branch only, checked in the order ById, Random, ByPool.
                    // An entry with several of these set uses the first one, and an entry with
                    // none adds nothing.
                    if (card.ById != null)
                    {
                        // A non-null Id wins over BoostId, so a ById entry yields either a player
                        // or a boost, never both. A null result from either lookup is dropped, and
                        // players added here are flagged as specific.
                        if (card.ById.Id != null)
                        {
                            var playerData = PlayerInfo.CreatePlayerFromDB(apiParams, card.ById.Id);
                            if (playerData != null)
                            {
                                result.AddPlayerFromLadderReward(playerData, false);
                            }
                        }
                        else if (card.ById.BoostId != null)
                        {
                            var boostData = BoostInfo.CreateBoostFromDB(apiParams, card.ById.BoostId);
                            if (boostData != null)
                            {
                                result.AddBoostCardFromLadderReward(boostData);
                            }
                        }
                    }
                    else if (card.Random != null)
                    {
                        // Default to completely random if not specified
                        ItemRank iRank = ItemRank.None;
                        PlayerRole iRole = PlayerRole.None;
                        Country iCountry = Country.None;

                        if (card.Random.Rank != null)
                        {
                            // DiscretePDF is asked for one draw from the weighted table, and [0]
                            // takes that single value.
                            iRank = apiParams.r.DiscretePDF<ItemRank>(card.Random.Rank, 1)[0];
                        }

                        if (card.Random.Role != null)
                        {
                            iRole = apiParams.r.DiscretePDF<PlayerRole>(card.Random.Role, 1)[0];
                        }

                        if (card.Random.Country != null)
                        {
                            iCountry = apiParams.r.DiscretePDF<Country>(card.Random.Country, 1)[0];
                        }

                        PlayerData playerReward = null;

                        // When a country was drawn, it selects the player and any drawn role is
                        // not passed on. Otherwise the role, possibly None, is used with the rank.
                        if (iCountry != Country.None)
                        {
                            playerReward = PlayerInfo.CreatePlayerFromDB(apiParams, gameState, iCountry, iRank);
                        }
                        else
                        {
                            playerReward = PlayerInfo.CreatePlayerFromDB(apiParams, gameState, iRole, iRank);
                        }

                        result.AddPlayerFromLadderReward(playerReward, true);
                    }
                    else if (card.ByPool != null)
                    {
                        PlayerData playerReward = null;
                        // A pool pick with a fixed template counts as specific. Only a pick
                        // without a template is flagged random, hence the negated flag below.
                        bool hadTemplate = !String.IsNullOrEmpty(card.ByPool.TemplateId);
                        if (hadTemplate)
                        {
                            playerReward = PlayerInfo.GetPlayerFromDBFromPool(apiParams, card.ByPool.TemplateId, card.ByPool.Pool, card.ByPool.CreationType);
                        }
                        else
                        {
                            playerReward = PlayerInfo.GetPlayerFromDBFromPool(apiParams, card.ByPool.Pool, card.ByPool.CreationType);
                        }

                        result.AddPlayerFromLadderReward(playerReward, !hadTemplate);
                    }
                }
            }

            // The pack is generated now and its contents are merged into this reward's totals, so
            // Apply later grants them with everything else.
            if (reward.CardPack != null)
            {
                if (!String.IsNullOrEmpty(reward.CardPack.PackType))
                {
                    result.CardPackType = reward.CardPack.PackType;

                    var cardPack = CardGen.GenerateCardPack(apiParams, gameState, result.CardPackType, false);

                    var rewards = cardPack.GetAll<InventoryItemData>();
                    for (int i = 0, iMax = rewards.Count; i < iMax; i++)
                    {
                        switch (rewards[i].inventoryItemType)
                        {
                            // Currency from the pack adds onto amounts that are already there. For
                            // example, a ladder Standard amount of 100 plus 50 from the pack gives
                            // 150.
                            case InventoryItemType.Currency:
                                var data = (CurrencyItemData)rewards[i];
                                if (result.Currency == null)
                                {
                                    result.Currency = new Dictionary<CurrencyType, int>();
                                }
                                if (result.Currency.ContainsKey(data._ctype))
                                {
                                    result.Currency[data._ctype] += data._amount;
                                }
                                else
                                {
                                    result.Currency.Add(data._ctype, data._amount);
                                }
                                break;
                            case InventoryItemType.Player:
                                if (result.PlayerCards == null)
                                {
                                    result.PlayerCards = new List<PlayerData>();
                                }

                                // Every player from the pack is flagged random, so it lands in the
                                // mystery group of CalculateCardDuplicates.
                                result.AddPlayerFromLadderReward((PlayerData)rewards[i], true);
                                break;
                            case InventoryItemType.Boost:
                                if (result.BoostCards == null)
                                {
                                    result.BoostCards = new List<BoostData>();
                                }

                                result.AddBoostCardFromLadderReward((BoostData)rewards[i]);
                                break;
                            case InventoryItemType.Energy:
                                var energy = (EnergyItemData)rewards[i];
                                if (result.Energy == null)
                                {
                                    result.Energy = new Dictionary<EnergyType, int>();
                                }
                                // A missing energy type is seeded with 0 so the += below always
                                // has an entry to add to.
                                if (!result.Energy.ContainsKey(energy._etype))
                                {
                                    result.Energy.Add(energy._etype, 0);
                                }
                                result.Energy[energy._etype] += energy._amount;
                                break;
                        }
                    }
                }

                // BundleType is looked up by name in the price tuning, separately from PackType,
                // so it can be set even when no pack was generated.
                if (!String.IsNullOrEmpty(reward.CardPack.BundleType))
                {
                    result.BundleType = apiParams.tuning.prices.RewardBundleTypes[reward.CardPack.BundleType];
                }
            }

            // Each energy type maps to a weighted table of amount strings. One string is drawn,
            // parsed as an int and added on top. For example, a current GameEnergy of 2 and a
            // drawn "3" give 5. Int32.Parse throws FormatException on text that is not a number.
            if (reward.EnergyWeightedAmounts != null)
            {
                if (result.Energy == null)
                {
                    result.Energy = new Dictionary<EnergyType, int>();
                }

                foreach (var energy in reward.EnergyWeightedAmounts)
                {
                    if (!result.Energy.ContainsKey(energy.Key))
                    {
                        result.Energy.Add(energy.Key, 0);
                    }

                    result.Energy[energy.Key] += Int32.Parse(apiParams.r.DiscretePDF<string>(energy.Value, 1)[0]);
                }
            }

            return result;
        }

        public static void Apply(ApiParams apiParams, GameStateData gameState, GeneralReward reward)
        {
            // A null reward grants nothing. CardPackType and BundleType are not used here, because
            // the pack contents were already merged into the lists at creation.
            if (reward != null)
            {
                var userData = gameState.GetDocument<UserData>(apiParams);
                CurrencyDict dict = null;
                // Currency and BonusCurrency are credited in separate calls, each with its own
                // analytics source label.
                if (reward.Currency != null)
                {
                    dict = new CurrencyDict();
                    foreach (var key in reward.Currency.Keys)
                    {
                        dict[key] = reward.Currency[key];
                    }

                    userData.currency.AddToBalance(gameState, apiParams, dict, true, CurrencyData.AnalyticsEventSource("ApplyGeneralRewardsToUser - Currency"));
                }

                if (reward.BonusCurrency != null)
                {
                    dict = new CurrencyDict();
                    foreach (var key in reward.BonusCurrency.Keys)
                    {
                        dict[key] = reward.BonusCurrency[key];
                    }

                    userData.currency.AddToBalance(gameState, apiParams, dict, true, CurrencyData.AnalyticsEventSource("ApplyGeneralRewardsToUser - Bonus Currency"));
                }

                if (reward.TemplateCardIDs != null)
                {
                    foreach (var id in reward.TemplateCardIDs)
                    {
                        // Each template id makes a new instance through the player database, so
                        // repeating an id grants repeated cards.
                        var playerData = apiParams.tuning.playerdb.CreatePlayerInstance(id, apiParams);
                        gameState.AddTransformPlayerDataToInventory(apiParams, playerData);
                    }
                }

                if (reward.PlayerCards != null)
                {
                    foreach (var playerCard in reward.PlayerCards)
                    {
                        gameState.AddTransformPlayerDataToInventory(apiParams, playerCard);
                    }
                }

                if (reward.BoostCards != null)
                {
                    foreach (var boostCard in reward.BoostCards)
                    {
                        gameState.AddTransformBoostDataToInventory(apiParams, boostCard);
                    }
                }

                if (reward.BonusPlayerCards != null)
                {
                    foreach (var aBonusPlayerCard in reward.BonusPlayerCards)
                    {
                        gameState.AddTransformPlayerDataToInventory(apiParams, aBonusPlayerCard);
                    }
                }

                if (reward.Energy != null)
                {
                    foreach (var energyType in reward.Energy.Keys)
                    {
                        var amount = reward.Energy[energyType];

                        // A positive amount raises the energy level. Zero or a negative amount
                        // triggers a full refill instead, so {GameEnergy: 0} refills and
                        // {GameEnergy: 5} adds 5.
                        if (amount > 0)
                        {
                            userData.GetEnergyByType(energyType).IncrementEnergyLevel(gameState._id, apiParams, reward.Energy[energyType], (long)apiParams.time);
                        }
                        else
                        {
                            userData.GetEnergyByType(energyType).RefillEnergy(gameState._id, apiParams);
                        }
                    }
                }

                if (reward.EnergyExtension != null)
                {
                    foreach (var energyType in reward.EnergyExtension.Keys)
                    {
                        // EnergyExtension raises the maximum energy rather than the current level.
                        userData.GetEnergyByType(energyType).IncrementMaxEnergy(gameState._id, apiParams, reward.EnergyExtension[energyType], (long)apiParams.time);
                    }
                }
            }
        }

        public static GeneralReward CreateAndApplyFromLadderReward(ApiParams apiParams, GameStateData gameState, LadderReward reward)
        {
            // Building comes before granting, and the same instance is returned so the caller can
            // show exactly what was granted.
            GeneralReward result = CreateFromLadderReward(apiParams, gameState, reward);
            Apply(apiParams, gameState, result);

            return result;
        }

        public static void Apply(ApiParams apiParams, GameStateData gameState, List<GeneralReward> reward)
        {
            // The list itself must be non-null. Elements are granted in order, and a null element
            // is skipped by the single-reward Apply.
            for (int i = 0, iMax = reward.Count; i < iMax; i++)
            {
                Apply(apiParams, gameState, reward[i]);
            }
        }

        public override string ToString()
        {
            // The string starts with Title. Currency segments begin with ": " and all others with
            // ", ". BonusCurrency, BoostCards and BonusPlayerCards are not included.
            StringBuilder result = new StringBuilder(Title);

            if (Currency != null)
            {
                foreach (var key in Currency.Keys)
                {
                    result.Append(string.Format(": Currency: Type: {0}, Amount: {1}", key.ToString(), Currency[key]));
                }
            }
            if (Energy != null)
            {
                foreach (var key in Energy.Keys)
                {
                    result.Append(string.Format(", Energy: Type: {0}, Amount: {1}", key.ToString(), Energy[key]));
                }
            }
            if (EnergyExtension != null)
            {
                foreach (var key in EnergyExtension.Keys)
                {
                    result.Append(string.Format(", Energy Extension: Type: {0}, Amount: {1}", key.ToString(), EnergyExtension[key]));
                }
            }
            if (PlayerCards != null)
            {
                foreach (var key in PlayerCards)
                {
                    result.Append(string.Format(", Player: Name:{0}, Lastname:{1}, Role:{2}, Rank:{3}", key.firstName, key.lastName, key.role, key.rank));
                }
            }
            if (TemplateCardIDs != null)
            {
                foreach (var key in TemplateCardIDs)
                {
                    result.Append(string.Format(", TemplateID: {0}", key));
                }
            }
            if (KitPatterns != null)
            {
                foreach (var key in KitPatterns)
                {
                    result.Append(string.Format(", KitPattern: {0}", key));
                }
            }
            if (KitPalettes != null)
            {
                foreach (var key in KitPalettes)
                {
                    result.Append(string.Format(", KitPalette: {0}", key));
                }
            }

            return result.ToString();
        }

        public static GeneralReward CreateCurrency(CurrencyType type, int p)
        {
            // Only Currency is set; card lists, Energy and LadderData stay null.
            return new GeneralReward()
            {
                Currency = new Dictionary<CurrencyType, int>()
                {
                    { type, p }
                }
            };
        }

        public static GeneralReward CreateEnergy(EnergyType type, int p)
        {
            // Only Energy is set; card lists, Currency and LadderData stay null.
            return new GeneralReward()
            {
                Energy = new Dictionary<EnergyType, int>()
                {
                    { type, p }
                }
            };
        }

        /// <summary>
        /// Counts entries to display. Each currency or energy type with a positive amount counts as
        /// one, and each template id, player card and boost card counts as one more. For example,
        /// Standard 100, Premium 0 and two player cards give 3. BonusPlayerCards and
        /// EnergyExtension are not counted.
        /// </summary>
        public int GetNumberOfRewards()
        {
            int numRewards = 0;

            //One card per pack
            if (this.BundleType != null || this.CardPackType != null)
            {
                // A reward with a pack or bundle type set shows as a single item, whatever else it
                // holds.
                return 1;
            }

            if (Currency != null)
            {
                foreach (var key in this.Currency.Keys)
                {
                    //If there is something to display, then show it.
                    if (this.Currency[key] > 0)
                    {
                        numRewards++;
                    }
                }
            }

            if (Energy != null)
            {
                foreach (var key in Energy.Keys)
                {
                    //If there is something to display, then show it.
                    if (Energy[key] > 0)
                    {
                        numRewards++;
                    }
                }
            }
            if (this.TemplateCardIDs != null)
            {
                numRewards += TemplateCardIDs.Count;
            }
            if (PlayerCards != null)
            {
                numRewards += PlayerCards.Count;
            }
            if (BoostCards != null)
            {
                numRewards += BoostCards.Count;
            }

            return numRewards;
        }

        /// <summary>
        /// Only PlayerCards and BoostCards are counted, and the reward is bulk when there are more
        /// than five: 4 players plus 2 boosts is bulk, while exactly 5 is not.
        /// </summary>
        public bool IsBulkCardReward()
        {
            int numRewards = 0;

            if (PlayerCards != null)
            {
                numRewards += PlayerCards.Count;
            }
            if (BoostCards != null)
            {
                numRewards += BoostCards.Count;
            }

            if (numRewards > 5)
            {
                return true;
            }

            return false;
        }

    }
}
