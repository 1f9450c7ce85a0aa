using UnityEngine;

/// <summary>
/// A scroller's data source set up in the scene: the entries (and the breadcrumb prefab) are
/// given on the component, and the Scroller on the same object picks it up when its screen first
/// initializes.
/// </summary>
public class DataSourceBehaviour : MonoBehaviour, IScrollerDataSource
{
	[SerializeField] private GameObject[] items;
	[SerializeField] private BreadcrumbItemBehaviour breadcrumbPrefab;
	[SerializeField] private Transform breadcrumbParent;

	private ScrollerDataSource _source;

	public bool Initialized
	{
		get { return _source != null; }
	}

	public void Initialize()
	{
		_source = new ScrollerDataSource(items, breadcrumbPrefab, breadcrumbParent);
	}

	public int GetItemCount() { return _source.GetItemCount(); }
	public ScrollItemBehavior GetItem(int index) { return _source.GetItem(index); }
	public BreadcrumbItemBehaviour[] GetBreadcrumbItems() { return _source.GetBreadcrumbItems(); }
	public void DestroyBreadcrumbItems() { _source.DestroyBreadcrumbItems(); }
	public void RemoveItem(int index) { _source.RemoveItem(index); }
	public void UpdateItem(int index, ScrollItemBehavior item) { _source.UpdateItem(index, item); }
	public Vector2 GetItemSize(int index) { return _source.GetItemSize(index); }
}
