/*
 * Keeps a list of collection ids that works like a set: Add ignores ids already present, Exists
 * tests membership, and GetItems returns the stored list itself.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using dortelor.tech;
using System;

namespace SportsData
{
    public class CollectionInventory : Document
    {
        [JsonProperty] private List<string> items;

        public CollectionInventory()
        {
            this.items = new List<string>();
        }

        public void Add(string id)
        {
            if (!this.items.Contains(id))
            {
                this.items.Add(id);
            }
        }

        public bool Exists(string id)
        {
            return this.items.Contains(id);
        }

        public IList<string> GetItems() { return this.items; }
    }
}
