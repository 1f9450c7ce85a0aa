/*
 * Defines a pool that hands out an ItemRank per requested item type and can be reshuffled;
 * GrabBagItemPool fulfils it with its own serialized GrabBag built from the given one through
 * GrabBag's constructor.
 */
namespace SportsData
{
    public interface IItemPool<T>
    {
        ItemRank TakeItem(T itemType);
        void ShuffleItems(dortelor.tech.IRandom r);
    }

    public class GrabBagItemPool<T> : IItemPool<T>
    {
        [Newtonsoft.Json.JsonProperty]
        private GrabBag<T> bag;

        public GrabBagItemPool(GrabBag<T> bag)
        {
            this.bag = new GrabBag<T>(bag);
        }

        public void ShuffleItems(dortelor.tech.IRandom r)
        {
            this.bag.ShuffleItems(r);
        }

        public ItemRank TakeItem(T itemType)
        {
            return this.bag.TakeItem(itemType);
        }
    }

}
