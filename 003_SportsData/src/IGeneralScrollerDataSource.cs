/// <summary>
/// Supplies a GeneralScroller with its items by index, and takes back an item the scroller
/// stops showing in the given display slot.
/// </summary>
public interface IGeneralScrollerDataSource
{
	int GetItemCount();
	GeneralScrollItemBehavior GetItem(int index);
	void UnparentItem(int index);
}
