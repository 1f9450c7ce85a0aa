/*
 * Shows rewards in a scroller by pooling view objects per prefab. The data source holds a copied
 * list of reward data and, for each prefab, a fixed-size array of view slots. When the scroller
 * asks for an item, the source reuses an inactive view of the matching prefab or instantiates a
 * new one into an empty slot, and then pushes the reward into that view's model. Terminate unhooks
 * handlers, destroys the pooled views and nulls the data list, so it must be the last call. The
 * scroller forwards screen transition and visibility callbacks to every pooled view model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GeneralRewardScrollItemBehavior<T> : ScrollItemBehavior where T : RewardBase
{
    /// <summary>
    /// Passes the reward to the ScrollerItemViewModel&lt;T&gt; on the same GameObject, which must
    /// have that component.
    /// </summary>
    public void UpdateRewardData(ScrollerViewModelItem<T> rewardData)
    {
        ScrollerItemViewModel<T> viewModel = GetComponent<ScrollerItemViewModel<T>>();
        viewModel.Setup(rewardData.Item);
    }
}


public class GeneralRewardScrollerDataSource<T> : IScrollerDataSource where T : RewardBase
{
    private List<ScrollerViewModelItem<T>> _dataItems;
	private ScrollItemBehavior[][] _viewItems;
    private ScrollerItemViewModel<T>.ItemSelectedHandler _onItemSelected;

	/// <summary>
	/// viewItemCount needs an entry for each prefab, and entry i caps how many views of prefab i
	/// can exist. For example, prefabs [A, B] with counts [4, 2] allow four A views and two B
	/// views. ToList copies the data, so later changes to rewardData are not seen here.
	/// </summary>
	public GeneralRewardScrollerDataSource(int[] viewItemCount, IEnumerable<ScrollerViewModelItem<T>> rewardData, GameObject[] rewardPrefabs, ScrollerItemViewModel<T>.ItemSelectedHandler onItemSelected)
    {
		_viewItems = new ScrollItemBehavior[rewardPrefabs.Length][];
		for (int i = 0; i < rewardPrefabs.Length; ++i) {
			_viewItems[i] = new ScrollItemBehavior[viewItemCount[i]];
		}

        this._onItemSelected = onItemSelected;

        _dataItems = rewardData.ToList();
		RewardPrefabs = rewardPrefabs;
    }

    public List<ScrollerViewModelItem<T>> DataItems
    {
        get { return _dataItems; }
    }

	public ScrollItemBehavior[][] ViewItems
    {
        get { return _viewItems; }
    }

	public GameObject[] RewardPrefabs {
		get;
		set;
	}


    /// <summary>
    /// Each view model is unsubscribed and cleared before its view is deactivated and destroyed.
    /// Every slot and prefab array is then nulled, and the data list is cleared and dropped.
    /// </summary>
    public void Terminate()
    {
        for (int i = 0; i < _viewItems.Length; ++i) {
			if (_viewItems[i] != null) {
				for (int j = 0; j < _viewItems[i].Length; ++j) {
					ScrollItemBehavior scrollItem = _viewItems[i][j];
					if (scrollItem != null) {
						ScrollerItemViewModel<T> viewModel = scrollItem.GetComponent<ScrollerItemViewModel<T>>();
						if(viewModel != null) {
							viewModel.OnItemSelectedEvent -= _onItemSelected;
							viewModel.Clear();
						}
						scrollItem.ItemActive = false;
						UnityEngine.Object.Destroy(scrollItem);
					}

					_viewItems[i][j] = null;
				}

				_viewItems[i] = null;
			}
        }

        _dataItems.Clear();
        _dataItems = null;
    }

    public int GetItemCount()
    {
        return _dataItems.Count;
    }

	public ScrollItemBehavior GetItem(int index)
    {
		ScrollerViewModelItem<T> rewardData = _dataItems[index];
		// Returns null when every slot for the item's prefab already holds an active view.
		ScrollItemBehavior newScrollItem = GetNextViewItem(rewardData);
		return newScrollItem != null ? newScrollItem.GetComponent<ScrollItemBehavior>() : null;
    }
    
	/// <summary>
	/// Scans the prefab's slots in order. An inactive view met before any empty slot is reused, and
	/// otherwise the first empty slot gets a new instance. For example, slots [active, inactive,
	/// empty] reuse slot 1, while [active, active, empty] fill slot 2. Both paths apply the reward
	/// data.
	/// </summary>
	private ScrollItemBehavior GetNextViewItem(ScrollerViewModelItem<T> rewardData)
    {
		int prefabIndex = rewardData.PrefabIndex;
		ScrollItemBehavior[] viewItems = _viewItems[prefabIndex];
        for (int i = 0; i < viewItems.Length; ++i)
        {
			GeneralRewardScrollItemBehavior<T> viewItem = viewItems[i] != null ? viewItems[i].GetComponent<GeneralRewardScrollItemBehavior<T>>() : null;
            if (viewItem == null)
            {
				GameObject newViewItemObject = InstancePrefab(prefabIndex);
				viewItem = newViewItemObject.GetComponent<GeneralRewardScrollItemBehavior<T>>();
				
                viewItem.UpdateRewardData(rewardData);
				viewItems[i] = viewItem;
                return viewItem;
            }
            
            if (!viewItem.ItemActive)
            {
				viewItem.UpdateRewardData(rewardData);
                return viewItem;
            }
        }

        return null;
    }

	private GameObject InstancePrefab(int prefabIndex) {
		// The selection handler is subscribed only here, once per new instance, so a reused view
		// keeps a single subscription.
		GameObject newViewItemObject = MonoBehaviour.Instantiate((UnityEngine.Object)RewardPrefabs[prefabIndex], new Vector3(0, -3000, 0), Quaternion.identity) as GameObject;
		ScrollerItemViewModel<T> viewModel = newViewItemObject.GetComponent<ScrollerItemViewModel<T>>();
		if (viewModel != null) {
            viewModel.OnItemSelectedEvent += _onItemSelected;
		}

		return newViewItemObject;
	}

	public BreadcrumbItemBehaviour[] GetBreadcrumbItems() {
		return null;
	}

	public void DestroyBreadcrumbItems() {

	}

   /// <summary>
   /// Removes only the data entry and leaves the pooled views untouched.
   /// </summary>
   public void RemoveItem(int index)
    {
        _dataItems.RemoveAt(index);
    }

    public void UpdateItem(int index, ScrollItemBehavior item)
    {
		GeneralRewardScrollItemBehavior<T> viewItem = item.GetComponent<GeneralRewardScrollItemBehavior<T>>();
        viewItem.UpdateRewardData(_dataItems[index]);
    }

    public Vector2 GetItemSize(int index)
    {
		// The size is read from the prefab's RectTransform rather than from a spawned instance.
		int prefabIndex = _dataItems[index].PrefabIndex;
		RectTransform dragableRT = RewardPrefabs[prefabIndex].RectTransform();
        return dragableRT.sizeDelta;
    }
}

[ScreenListener(ScreenListenerEvent.OnTransitionInComplete | ScreenListenerEvent.OnSceneBecameVisible)]
public class GeneralRewardScroller<T> : Scroller where T : RewardBase
{
    private GeneralRewardScrollerDataSource<T> rewardDataSource;

    protected override void OnInitialize(IScrollerDataSource dataSource)
    {
        // The cast throws InvalidCastException if the scroller was given any other data source
        // type.
        rewardDataSource = (GeneralRewardScrollerDataSource<T>)dataSource;
    }

    public override void Terminate()
    {
        // The data source is torn down before the base scroller's own teardown.
        rewardDataSource.Terminate();

        base.Terminate();
    }

    public void OnTransitionInComplete()
    {
        // Reaches every non-null pooled view model, whether or not its view is currently active.
        if (rewardDataSource != null)
        {
			ScrollItemBehavior[][] viewItems = rewardDataSource.ViewItems;
			Debug.Assert(viewItems != null);
            for (int i = 0; i < viewItems.Length; ++i)
            {
				if (viewItems[i] != null) {
					for(int j = 0; j < viewItems[i].Length; ++j) {
						ScrollItemBehavior viewItem = viewItems[i][j];
						if (viewItem != null)
						{
							ScrollerItemViewModel<T> viewModel = viewItem.GetComponent<ScrollerItemViewModel<T>>();

							if (viewModel != null)
							{
								viewModel.OnTransitionInComplete();
							}
						}
					}
				}
            }
        }
    }

    public void OnSceneBecameVisible()
    {
        // Mirrors OnTransitionInComplete but calls OnSceneBecameVisible on each pooled view model.
        if (rewardDataSource != null)
        {
			ScrollItemBehavior[][] viewItems = rewardDataSource.ViewItems;
			Debug.Assert(viewItems != null);

			for (int i = 0; i < viewItems.Length; ++i) {
				if (viewItems[i] != null) {
					for(int j = 0; j < viewItems[i].Length; ++j) {
						ScrollItemBehavior viewItem = viewItems[i][j];
						if (viewItem != null)
						{
							ScrollerItemViewModel<T> viewModel = viewItem.GetComponent<ScrollerItemViewModel<T>>();

							if (viewModel != null)
							{
								viewModel.OnSceneBecameVisible();
							}
						}
					}
				}
			}
        }
    }
}
