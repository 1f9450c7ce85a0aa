
using dortelor.tech;

namespace SportsData
{
	// An IItemPool that uses a discrete probability distribution function for the rank of each item.
	public class ItemRanksPDFPool : IItemPool<PlayerType>
	{
		private dortelor.tech.IRandom r;

		// A sorted dictionary from the ItemType to its particular PDF of ItemRanks.
		private hhSortedDictionary<PlayerType, ItemRanksDict<int>> dict = new hhSortedDictionary<PlayerType, ItemRanksDict<int>>();

		// Add an ItemType to the pool with a particular PDF of ItemRanks.
		public void AddDist(PlayerType key, ItemRanksDict<int> dists )
		{
			dict.Add(key, dists);
		}

		// Uses the random generator for future calls to TakeItem().
		public void ShuffleItems(dortelor.tech.IRandom r )
		{
			this.r = r;
		}

		// Takes an item from a pool of items.
		public ItemRank TakeItem(PlayerType itemType)
		{
			// ShuffleItems must be called first, or r is null. The itemType must have been added
			// with AddDist, or the dictionary lookup throws. One rank is drawn using the weights
			// in that type's distribution.
			return r.DiscretePDF<ItemRank>(dict[itemType],1)[0];
		}
	}
}
