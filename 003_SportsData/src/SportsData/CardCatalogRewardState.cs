/*
 * Records which country and set rewards have been granted, as string keys built by MakeKey. Add
 * keeps the list free of duplicates. The static HasReward overloads build the same key and search
 * the stored list, and one of them first fetches the document from the game state.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using dortelor.tech;
using System;

namespace SportsData
{
    public class CardCatalogRewardState : Document
    {
        [JsonProperty] private List<string> items;

        public CardCatalogRewardState()
        {
            this.items = new List<string>();
        }

        public void Add(Country country, int set)
        {
            var key = MakeKey(country, set);
            if (!this.items.Contains(key))
            {
                this.items.Add(key);
            }
        }

        public bool Exists(string id)
        {
            return this.items.Contains(id);
        }

        public IList<string> GetItems()
        {
            // Hands out the stored list itself, not a copy.
            return this.items;
        }

        public static string MakeKey(Country country, int set)
        {
            // The country text and the set number are joined with no separator; for set 12 the key
            // is the country's ToString text followed by "12".
            return country.ToString() + set;
        }

        public static bool HasReward(GameStateProxy gs, Country country, int set)
        {
            var gamecardCatalogRewards = gs.GetDocument<CardCatalogRewardState>();
            return HasReward(gamecardCatalogRewards, country, set);
        }

        public static bool HasReward(CardCatalogRewardState c, Country country, int set)
        {
            var key = MakeKey(country, set);
            return c.GetItems().Contains(key);
        }
    }
}
