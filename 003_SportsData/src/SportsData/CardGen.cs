/*
 * Builds card pack contents from the pack tuning, drawing every random choice from the shared
 * generator on ApiParams. GenerateCardPack draws a card type for each slot, and GenerateCard sends
 * each type to a player, boost, currency or energy builder. When applyImmediate is set, each
 * builder also writes its result into the game state, for example into inventory, energy levels or
 * the currency balance. When it is clear, the builder only creates the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using dortelor.tech;
using SportsData.RandomExtensions;

namespace SportsData
{
    public static class CardGen
    {
        public static InventoryItemList GenerateCardPack(ApiParams apiParams, GameStateData gameState, string cardPackType, bool applyImmediate = true)
        {
            CardPacksData cardPacks = apiParams.tuning.cardpacks;
            CardPackGenData packGenData = cardPacks.Packs[cardPackType];
            // Draws CardsPerPack card types in a single call. Each entry then becomes one card, in
            // the order drawn.
            IList<CardTypes> cardTypes = apiParams.r.DiscretePDF(packGenData.CardTypesDistribution, packGenData.CardsPerPack);
            InventoryItemList items = new InventoryItemList();
            int packIndex = 0;

            foreach (CardTypes t in cardTypes)
            {
                // packIndex counts every slot, not only player slots, so a PlayerRolesList is
                // indexed by the card's position in the whole pack. A null result, from an unknown
                // type or a zero amount, is added to the list as it is.
                InventoryItemData data = CardGen.GenerateCard(apiParams, gameState, packGenData, t, cardPackType, packIndex, applyImmediate);
                items.Add(data);
                ++packIndex;
            }
            return items;
        }

        public static InventoryItemData GenerateCard(ApiParams apiParams, GameStateData gameState, CardPackGenData packGenData, CardTypes cardType, string cardPackType = null, int packIndex = 0, bool applyImmediate = true)
        {
            switch (cardType)
            {
                case CardTypes.Player:
                    return GeneratePlayerCard(apiParams, gameState, packGenData, applyImmediate, packIndex);
                case CardTypes.Boost:
                    return GenerateBoostCard(apiParams, gameState, packGenData, applyImmediate);
                case CardTypes.Currency:
                    CurrencyType currencyType = apiParams.r.DiscretePDF(packGenData.CurrencyTypeDistribution, 1)[0];
                    // The amount is drawn from the range tuned for the chosen currency, so a range
                    // that includes 0 can yield a null card.
                    int currencyQuantity = apiParams.r.Range(packGenData.CurrencyTypeAmount[currencyType]);

                    CurrencyDict currencyDict = new CurrencyDict();
                    currencyDict.Add(currencyType, currencyQuantity);
                    return GenerateCurrencyCard(apiParams, gameState, currencyDict, applyImmediate);
                case CardTypes.Energy:
                    EnergyType energyType = apiParams.r.DiscretePDF(packGenData.EnergyTypeDistribution, 1)[0];
                    int energyAmount = apiParams.r.Range(packGenData.EnergyTypeAmount[energyType]);

                    Dictionary<EnergyType, int> energyDict = new Dictionary<EnergyType, int>();
                    energyDict.Add(energyType, energyAmount);
                    return GenerateEnergyCard(apiParams, gameState, energyDict, applyImmediate);
                default:
                    return null;
            }
        }

        static InventoryItemData GenerateBoostCard(ApiParams apiParams, GameStateData gameState, CardPackGenData packGenData, bool applyImediate)
        {
            // The drawn string is used directly as the boost id in the database.
            string boostCardType = apiParams.r.DiscretePDF(packGenData.BoostCardTypeDistribution, 1)[0];
            BoostData boost = null;
            if (applyImediate)
            {
                boost = BoostInfo.CreateBoostFromDBForInventory(apiParams, gameState, boostCardType);
            }
            else
            {
                boost = BoostInfo.CreateBoostFromDB(apiParams, boostCardType);
            }
            return boost;
        }

        static InventoryItemData GeneratePlayerCard(ApiParams apiParams, GameStateData gameState, CardPackGenData packGenData, bool applyImmediate, int packIndex = 0)
        {
            //filler card generation
            if (packGenData.FillerPlayerCardDistribution != null)
            {
                // If the drawn template is a pool default, the code falls through to normal role
                // and rank generation below. Otherwise it builds that specific template.
                string templateId = apiParams.r.DiscretePDF(packGenData.FillerPlayerCardDistribution, 1)[0];
                if (!PlayerDBData.IsPoolDefault(templateId))
                {
                    // The rank for a specific template comes from NonFillerPlayerDistribution, not
                    // from PlayerRanksDistribution.
                    ItemRank cardRank = apiParams.r.DiscretePDF(packGenData.NonFillerPlayerDistribution, 1)[0];
                    PlayerData player;
                    if (applyImmediate)
                    {
                        player = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, templateId, cardRank, packGenData.CreationType);
                    }
                    else
                    {
                        player = PlayerInfo.GetPlayerFromDBFromPool(apiParams, templateId, cardRank, packGenData.CreationType);
                    }
                    return player;
                }
            }

            PlayerRole cardRole;
            // A fixed role list takes priority over the role distribution. The list needs an entry
            // for every pack position that can hold a player.
            if (packGenData.PlayerRolesList != null)
            {
                cardRole = packGenData.PlayerRolesList[packIndex];
            }
            else
            {
                cardRole = apiParams.r.DiscretePDF(packGenData.PlayerRolesDistribution, 1)[0];
            }
            ItemRank cardLevel = apiParams.r.DiscretePDF(packGenData.PlayerRanksDistribution, 1)[0];

            PlayerData data = null;
            if (applyImmediate)
            {
                data = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, cardRole, cardLevel);
            }
            else
            {
                data = PlayerInfo.CreatePlayerFromDB(apiParams, gameState, cardRole, cardLevel);
            }
            return data;
        }
		
		public static EnergyItemData GenerateEnergyCard(ApiParams apiParams, GameStateData gameState, Dictionary<EnergyType, int> energyDict, bool applyImmediate = true)
		{
			// grab a non-zero energy
			EnergyType type = EnergyType.GameEnergy;
			int quantity = 0;
			// Picks the first entry with a positive value in dictionary order. The default type
			// only stands when nothing qualifies, and in that case null is returned.
			foreach(var kvp in energyDict) 
			{
				if (kvp.Value > 0) 
				{
					type = kvp.Key;
					quantity = kvp.Value;
					break;
				}
			}
			
			if(quantity == 0) 
				return null;

			EnergyItemData data = new EnergyItemData(type, quantity);
			// The id is assigned before the energy is applied, so it exists whether or not
			// applyImmediate is set.
			data._id = apiParams.CreateDocId<EnergyItemData>(data);

            if (applyImmediate)
            {
                var userData = gameState.GetDocument<UserData>(apiParams);
                var userEnergyData = userData.GetEnergyByType(type);
                userEnergyData.IncrementEnergyLevel(gameState._id, apiParams, quantity, apiParams.time);
            }
			
			return data;
		}

        public static CurrencyItemData GenerateCurrencyCard(ApiParams apiParams, GameStateData gameState, CurrencyDict currencyDict, bool applyImmediate = true)
        {
            // grab a non-zero currency
            CurrencyType type = CurrencyType.Standard;
            int quantity = 0;
            foreach (var kvp in currencyDict)
            {
                // Unlike energy, any non-zero amount qualifies here, including negative ones.
                if (kvp.Value != 0)
                {
                    type = kvp.Key;
                    quantity = kvp.Value;
                    break;
                }
            }

            if (quantity == 0)
                return null;

            CurrencyItemData data = new CurrencyItemData(type, quantity);
            data._id = apiParams.CreateDocId<CurrencyItemData>(data);

            if (applyImmediate)
            {
                // The whole currencyDict goes to the balance, while the returned card and the
                // analytics value describe only the first non-zero entry.
                gameState.GetDocument<UserData>(apiParams).currency.AddToBalance(gameState, apiParams, currencyDict,
                    true, CurrencyData.AnalyticsEventSource("GenerateCurrencyCard", null));
                StringBuilder viewBuilder = StaticStringBuilder.Init();
                viewBuilder.Append("economy/");
                viewBuilder.Append(type.ToString());
                viewBuilder.Append("/source/pack_");
                viewBuilder.Append(CardTypes.Currency);
                // For a Standard card this builds economy/Standard/source/pack_Currency, since the
                // enum is appended by its name.
                string currentView = viewBuilder.ToString();
                int value = quantity;
                
                Analytics.SendEventWithDefaults(currentView, value);
            }

            return data;
        }
    }
}
