/*
 * Supplies a scroller with an item count, items and sizes by index, edits by index, and breadcrumb
 * items.
 */
using UnityEngine;

public interface IScrollerDataSource
{
	int GetItemCount();
	ScrollItemBehavior GetItem(int index);
	BreadcrumbItemBehaviour[] GetBreadcrumbItems();
	void DestroyBreadcrumbItems();
	void RemoveItem(int index);
	void UpdateItem(int index, ScrollItemBehavior item);
	Vector2 GetItemSize(int index);
}
