/*
 * Turns a list of model items, each tagged with a prefab index, into instantiated GameObjects and
 * hands them to a Scroller through an IScrollerDataSource. Setup instantiates one prefab per
 * entry, sets up each item's ScrollerItemViewModel and subscribes to its selection event, which is
 * relayed through OnItemSelectedEvent. Clear undoes this: it unsubscribes, clears and destroys
 * each item, then terminates the Scroller. Transition and visibility callbacks are forwarded to
 * each live item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a model item with the index into ItemPrefabs of the prefab that displays it.
/// </summary>
public class ScrollerViewModelItem<T>
{
    public T Item;
    public int PrefabIndex;
}

public class ScrollerViewModel<T> : ViewModelBase<IList<ScrollerViewModelItem<T>>>
{
    /// <summary>
    /// One instantiated GameObject per model entry, in model order; null before Setup and after
    /// Clear.
    /// </summary>
    protected GameObject[] Items;

    [SerializeField] protected Scroller Scroller;
    [SerializeField] protected GameObject[] ItemPrefabs;
    [SerializeField] protected BreadcrumbItemBehaviour breadcrumbPrefab;
    [SerializeField] protected Transform breadcrumbParent;

    [SerializeField] private int[] maxCachedItems;

    public event ItemSelectedHandler OnItemSelectedEvent;

    public void Setup(IList<ScrollerViewModelItem<T>> model, int initialIndex, bool instantiateItems = true, CreateScrollerDataSourceCB createDataSourceCB = null)
    {
        // Model is assigned before the null check, so a null model replaces the previous one and
        // the method returns before the Scroller is initialized.
        this.Model = model;

        if (this.Model == null)
        {
            return;
        }

        // Create instances of the prefabs
        if (instantiateItems)
        {
            Items = new GameObject[this.Model.Count];
            for (var i = 0; i < this.Model.Count; i++)
            {
                // PrefabIndex must be a valid index into ItemPrefabs; an entry with PrefabIndex 1
                // uses the second prefab.
                var prefab = ItemPrefabs[this.Model[i].PrefabIndex];
                var itemInstance = (GameObject) Instantiate(prefab, new Vector3(0, -3000f, 0), Quaternion.identity);
                // Unity names clones like "Row(Clone)", so the third entry built from a prefab
                // named Row becomes "Row(Clone)_2".
                itemInstance.name = itemInstance.name + "_" + i;

                var itemViewModel = itemInstance.GetComponent<ScrollerItemViewModel<T>>();
                if (itemViewModel != null)
                {
                    itemViewModel.Setup(this.Model[i].Item);
                    // Clear removes this subscription again before destroying the item.
                    itemViewModel.OnItemSelectedEvent += OnItemSelected;
                }

                Items[i] = itemInstance;
            }
        }

        // A caller-supplied factory replaces the default; either way it receives Items, which
        // keeps its earlier value when instantiateItems is false.
        var scrollerDataSourceCB = createDataSourceCB ?? DefaultCreateScrollerDataSource;
        var dataSource = scrollerDataSourceCB(Items, maxCachedItems, this.Model, ItemPrefabs, this.OnItemSelected, this.breadcrumbPrefab, this.breadcrumbParent);

        // Initialize the Scroller with the DataSource for this particular model
        this.Scroller.Initialize(dataSource, initialIndex, false);
    }

    /// <summary>
    /// Called OnSetup() override it for setup purposes
    /// </summary>
    protected override void OnSetup(IList<ScrollerViewModelItem<T>> model)
    {
        // Base setup path: starts at index 0, instantiates the items and uses the default data
        // source.
        Setup(model, 0);
    }

    /// <summary>
    /// Signature for custom data source factories; it passes every input Setup has, so a factory
    /// can build its source its own way.
    /// </summary>
    public delegate IScrollerDataSource CreateScrollerDataSourceCB(GameObject[] items, int[] maxCachedItems,
        IList<ScrollerViewModelItem<T>> model, GameObject[] prefabs, ScrollerItemViewModel<T>.ItemSelectedHandler onItemSelected, BreadcrumbItemBehaviour breadcrumbPrefab, Transform breadcrumbParent);

    private IScrollerDataSource DefaultCreateScrollerDataSource(GameObject[] items, int[] maxCachedItems,
        IList<ScrollerViewModelItem<T>> model, GameObject[] prefabs, ScrollerItemViewModel<T>.ItemSelectedHandler onItemSelected, BreadcrumbItemBehaviour breadcrumbPrefab, Transform breadcrumbParent)
    {
        IScrollerDataSource dataSource = new ScrollerDataSource(Items, breadcrumbPrefab, breadcrumbParent);
        return dataSource;
    }

    public override void Clear()
    {
        base.Clear();

        // Destroy instances that were loaded
        if (Items != null)
        {
            foreach (var item in Items)
            {
                var itemViewModel = item.GetComponent<ScrollerItemViewModel<T>>();
                if (itemViewModel != null)
                {
                    // Unsubscribing before clearing and destroying stops the item from calling
                    // back into this view model.
                    itemViewModel.OnItemSelectedEvent -= OnItemSelected;
                    itemViewModel.Clear();
                }
                Destroy(item);
            }
        }
        // With Items reset, the forwarding callbacks below do nothing until the next Setup.
        Items = null;
        this.Scroller.Terminate();
    }

    /// <summary>
    /// Relays a child item's selection to this view model's own subscribers, and skips the call
    /// when there are none.
    /// </summary>
    private void OnItemSelected(T model)
    {
        if (OnItemSelectedEvent != null)
        {
            OnItemSelectedEvent(model);
        }
    }

    // -----------------------------------------------
    // Transition Methods
    // -----------------------------------------------
    public override void OnTransitionInComplete()
    {
        // Forward the callback to all the items
        if (Items != null)
        {
            foreach (var item in Items)
            {
                // Unity's overloaded null check also treats already destroyed GameObjects as null,
                // so they are skipped here.
                if (item != null)
                {
                    var itemViewModel = item.GetComponent<ScrollerItemViewModel<T>>();
                    if (itemViewModel != null)
                    {
                        itemViewModel.OnTransitionInComplete();
                    }
                }
            }
        }
    }

    public override void OnSceneBecameVisible()
    {
        // Forward the callback to all the items
        if (Items != null)
        {
            foreach (var item in Items)
            {
                if (item != null)
                {
                    var itemViewModel = item.GetComponent<ScrollerItemViewModel<T>>();
                    if (itemViewModel != null)
                    {
                        itemViewModel.OnSceneBecameVisible();
                    }
                }
            }
        }
    }

    // -----------------------------------------------
    // Declarations
    // -----------------------------------------------
    public delegate void ItemSelectedHandler(T model);
}
