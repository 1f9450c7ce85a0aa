/*
 * Paged ScrollRect that lays items from an IScrollerDataSource end to end along one axis and snaps
 * the nearest one to an anchor point in the view. Initialize builds a fresh content object sized
 * to the items, and CreateMarkerItems records each item's centre in itemPositions. ScrollToIndex
 * and the snap in LateUpdate both work the same way: UpdateSeekPosition computes a content target
 * that puts the highlighted item on the anchor, and UpdateContentPosition tweens toward it.
 * UpdateItems only pulls items from the data source when they fall near the highlighted index and
 * overlap the view, and it parents and activates them. displayedItems, itemPositions,
 * highlightedIndex and seekIndex are shared by all of these, so itemPositions must exist before
 * any scroll or visibility call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[ScreenListener(ScreenListenerEvent.OnFirstTimeInitialize)]
public class Scroller : ScrollRect
{
    /// <summary>
    /// Gap between neighbouring items along the scroll axis. It is added once between each pair and
    /// never before the first item.
    /// </summary>
    [SerializeField]
    protected float itemSpacing;

    /// <summary>
    /// After release, once the axis speed drops below this value, LateUpdate kills inertia and
    /// tweens to the highlighted item. With the default 1000, a release at 800 snaps right away.
    /// </summary>
    [SerializeField]
    protected float velocitySnapThreshold = 1000;

    /// <summary>
    /// Each frame the tween progress grows by unscaled delta time times this value. The default 5
    /// therefore finishes any snap in about 0.2 seconds, whatever the distance and whatever
    /// Time.timeScale is.
    /// </summary>
    [SerializeField]
    protected float snapSpeed = 5;

    /// <summary>
    /// Fraction across the view rect, from xMin at 0 to xMax at 1, where the highlighted item comes
    /// to rest. The default 0.5 centres it.
    /// </summary>
    [SerializeField]
    protected float horizontalAnchor = 0.5f;

    /// <summary>
    /// Same as horizontalAnchor, measured from the view rect's yMin at 0 to its yMax at 1.
    /// </summary>
    [SerializeField]
    protected float verticalAnchor = 0.5f;

    /// <summary>
    /// Minimum release speed for a short drag to count as a flick that steps exactly one item.
    /// </summary>
    [SerializeField]
    protected float flickVelocity = 100;

    /// <summary>
    /// When false, drag begin and end are ignored, so user input never scrolls the content.
    /// </summary>
    [SerializeField]
    protected bool enableScroll = true;

    [SerializeField]
    [Tooltip("Will attempt to scroll only to the edge of the list.")]
    protected bool scrollToEdge = false;

    [HideInInspector]
    public bool Interactable = true;

    // Data source
    protected IScrollerDataSource dataSource;

    /// <summary>
    /// Items currently shown, keyed by their data-source index.
    /// </summary>
    protected Dictionary<int, ScrollItemBehavior> displayedItems = new Dictionary<int, ScrollItemBehavior>();

    public UnityEvent OnHighlightItem;

    protected GameObject contentsObject;

    /// <summary>
    /// Centre of each item in content space, indexed like the data source.
    /// </summary>
    protected List<Vector3> itemPositions;

    protected int highlightedIndex = 0;
    public int HighlightedIndex { get { return highlightedIndex; } }

    protected bool dragging = false;

    protected float viewWidth = 0;

    protected float viewHeight = 0;

    protected float viewOffset = 0;

    /// <summary>
    /// Index that seekPositon was last computed for; -1 forces the next UpdateSeekPosition to
    /// recompute.
    /// </summary>
    protected int seekIndex = -1;

    protected bool initialized = false;

    /// <summary>
    /// Content position the snap tween starts from. The tween's progress is measured against it.
    /// </summary>
    protected Vector3 startPosition;

    /// <summary>
    /// Content anchored position that places the highlighted item on the anchor point.
    /// </summary>
    protected Vector3 seekPositon;

    public IEnumerable<ScrollItemBehavior> DisplayedItems { get { return displayedItems.Values; } }

    /// <summary>
    /// Null when the highlighted index has no displayed item, for example before the first
    /// UpdateItems.
    /// </summary>
    public GameObject HighlightedItem { get { return displayedItems.ContainsKey(highlightedIndex) ? displayedItems[highlightedIndex].gameObject : null; } }

    /// <summary>
    /// Uses a DataSourceBehaviour on the same GameObject as the data source, initialising it first
    /// if needed. The value-changed listener is added even when no such component exists, but it
    /// only acts once initialized is set.
    /// </summary>
    public void OnFirstTimeInitialize()
    {
        var component = GetComponent<DataSourceBehaviour>();

        if (component != null)
        {
            if (!component.Initialized)
            {
                component.Initialize();
            }

            dataSource = component;

            Initialize();
        }

        onValueChanged.AddListener(OnValueChanged);
    }

    /// <summary>
    /// Starts at index 0 with the data source found in OnFirstTimeInitialize.
    /// </summary>
    public virtual void Initialize()
    {
        var firstItem = dataSource.GetItem(0);

        var item = firstItem.GetComponent<RectTransform>();

        Initialize(dataSource, 0);
    }

    protected virtual void OnInitialize(IScrollerDataSource dataSource)
    {
    }

    /// <summary>
    /// Once a vertical scroller has been initialised, UpdateItems activates every item in its index
    /// window, even if it does not overlap the view.
    /// </summary>
    private bool verticalForce = false;

    /// <summary>
    /// Rebuilds the content object from scratch, sizes it, records item positions, and jumps
    /// straight to initialIndex. viewWidth and viewHeight are added to here, so they hold the sum
    /// of all item sizes only when they start at 0, as Terminate leaves them.
    /// </summary>
    public virtual void Initialize(IScrollerDataSource dataSource,
        int initialIndex,
        bool forceReparent = false)
    {
        OnInitialize(dataSource);

        if (vertical)
        {
            verticalForce = true;
        }

        this.dataSource = dataSource;

        // Remove existing contents
        if (contentsObject != null)
        {
            // The previous content object and any children still parented to it are destroyed, so
            // the new layout starts empty.
            Destroy(contentsObject);
        }

        contentsObject = new GameObject("Contents", new Type[] { typeof(RectTransform) });

        // Set layer
        contentsObject.layer = 5;

        content = contentsObject.RectTransform();

        var breadcrumbItems = dataSource.GetBreadcrumbItems();
        var hasBreadcrumbItems = breadcrumbItems != null;

        // Get content height
        var width = 0f;
        var height = 0f;

        // Sums item sizes plus spacing along both axes. Example: five items 200 wide with spacing
        // 20 give viewWidth 5*200 + 4*20 = 1080. The cross-axis size of the content is the largest
        // item size on that axis.
        for (int i = 0; i < dataSource.GetItemCount(); i++)
        {
            var itemSize = dataSource.GetItemSize(i);

            viewWidth += itemSize.x + (i == 0 ? 0 : itemSpacing);
            viewHeight += itemSize.y + (i == 0 ? 0 : itemSpacing);

            if (itemSize.y > width)
            {
                width = itemSize.y;
            }

            if (itemSize.x > height)
            {
                height = itemSize.x;
            }

            // Each breadcrumb gets its index and a callback that scrolls to that index.
            if (breadcrumbItems != null && i < breadcrumbItems.Length)
            {
                breadcrumbItems[i].Set(i, BreadcrumbScrollToIndex);
            }
        }

        var contentestRect = content.GetComponent<RectTransform>();

        var itemCount = dataSource.GetItemCount();

        var viewRect = (RectTransform)transform;
        var contentSizeDelta = Vector2.zero;

        if (horizontal)
        {
            // Equals view width times anchor. For example, an 800-wide view with anchor 0.5 gives
            // 400.
            viewOffset = viewRect.rect.width / (1.0f / horizontalAnchor);
            // Adds one full view length to the summed item length, so the first and last items can
            // both reach the anchor. Example: 1080 + 800 = 1880 wide.
            contentSizeDelta = new Vector2(viewWidth + viewRect.rect.width, width);
        }
        else
        if (vertical)
        {
            viewOffset = viewRect.rect.height / (1.0f / verticalAnchor);
            contentSizeDelta = new Vector2(height, viewHeight + viewRect.rect.height);
        }

        // Set size and position of the contents
        contentestRect.SetParent(transform, false);
        contentestRect.anchoredPosition3D = Vector3.zero;
        contentestRect.sizeDelta = contentSizeDelta;
        content = contentestRect;

        // Must run before ScrollToIndex, because seeking and visibility both read itemPositions.
        CreateMarkerItems();

        initialized = true;

        ScrollToIndex(initialIndex, true);

        // Parents and places every item, not only the visible ones that UpdateItems would handle.
        if (forceReparent)
        {
            for (int i = 0; i < dataSource.GetItemCount(); i++)
            {
                var item = dataSource.GetItem(i);

                var trans = item.GetComponent<RectTransform>();

                if (trans.parent != content.transform)
                {
                    trans.SetParent(content.transform, false);
                }

                trans.anchoredPosition3D = itemPositions[i];
            }
        }
    }

    /// <summary>
    /// Deactivates shown items and resets the layout state, so a later Initialize starts from zero
    /// sums and recomputes its seek target.
    /// </summary>
    public virtual void Terminate()
    {
        foreach (var kvp in displayedItems)
        {
            kvp.Value.ItemActive = false;
        }

        displayedItems.Clear();

        itemPositions = null;
        initialized = false;
        viewWidth = 0f;
        viewHeight = 0f;
        seekIndex = -1;

        if (dataSource != null)
        {
            dataSource.DestroyBreadcrumbItems();
        }
    }

    /// <summary>
    /// Order matters: the seek target is computed for the new index, the content is moved, then
    /// visibility is refreshed at the new position before listeners are told.
    /// </summary>
    public void ScrollToIndex(int index, bool instant = false)
    {
        StopMovement();

        highlightedIndex = index;

        UpdateSeekPosition();
        UpdateContentPosition(instant);
        UpdateItems();
        OnHighlightedItemChanged(instant);
    }

    /// <summary>
    /// Taps on the breadcrumb already highlighted are ignored, so haptics fire only on a real
    /// change.
    /// </summary>
    private void BreadcrumbScrollToIndex(int index)
    {
        if (highlightedIndex != index)
        {
            ScrollToIndex(index);

            BreadcrumbItemBehaviour.TryHaptics();
        }
    }

    /// <summary>
    /// Does nothing when the data source has no breadcrumbs.
    /// </summary>
    public void TrySetupBreadcrumbCards()
    {
        var breadcrumbItems = dataSource.GetBreadcrumbItems();

        if (breadcrumbItems != null)
        {
            for (int i = 0; i < breadcrumbItems.Length; i++)
            {
                breadcrumbItems[i].TrySetupCard();
            }
        }
    }

    public void RemoveAllItems()
    {
        if (dataSource == null)
        {
            return;
        }

        // Walks from the last index down, so each index passed to RemoveItem is still in range as
        // the count shrinks.
        for (int i = dataSource.GetItemCount() - 1; i >= 0; i--)
        {
            RemoveItem(i);
        }
    }

    /// <summary>
    /// Removes one item, shrinks the content by its size plus one spacing, and shifts the remaining
    /// positions. It then refreshes displayed items in place and moves the highlight back when
    /// needed.
    /// </summary>
    public void RemoveItem(int index)
    {
        var size = dataSource.GetItemSize(index);

        dataSource.RemoveItem(index);

        var viewRect = (RectTransform)transform;

        // Get width
        var offset = 0f;

        // Example: removing a 200-wide item with spacing 20 gives offset 220, and the content
        // becomes 220 narrower.
        if (horizontal)
        {
            offset = size.x + itemSpacing;
            content.sizeDelta = new Vector2(content.sizeDelta.x - offset, content.sizeDelta.y);
        }
        else
        if (vertical)
        {
            offset = size.y + itemSpacing;
            content.sizeDelta = new Vector2(content.sizeDelta.x, content.sizeDelta.y - offset);
        }

        // Remove last position
        itemPositions.RemoveAt(itemPositions.Count - 1);

        // Update positions
        for (int i = 0; i < itemPositions.Count; i++)
        {
            // After the last position is dropped, each remaining position moves by half the
            // offset: 110 to the right in the example, or down for vertical.
            var position = itemPositions[i];

            if (horizontal)
            {
                position.x += offset / 2f;
            }
            else
            if (vertical)
            {
                position.y -= offset / 2f;
            }

            itemPositions[i] = position;
        }

        // Get displayed item at this index, if any and dispose it
        if (displayedItems.ContainsKey(index))
        {
            DeactivateItem(index);
        }

        // Remove any items that do not exist in the data source
        var invalidItems = displayedItems.Where(x => x.Key >= dataSource.GetItemCount()).ToList();

        // Displayed keys at or past the new count have no data left and are deactivated.
        foreach (var kvp in invalidItems)
        {
            DeactivateItem(kvp.Key);
        }

        // Update displayed items
        foreach (var kvp in displayedItems)
        {
            // Each remaining displayed item is rebound to whatever data now sits at its key and
            // moved to that key's updated position.
            dataSource.UpdateItem(kvp.Key, kvp.Value);

            // Refresh layout

            var rect = kvp.Value.GetComponent<RectTransform>();

            rect.anchoredPosition3D = itemPositions[kvp.Key];
        }

        UpdateItems();

        // The highlight steps back one, clamped at 0, when the removed index is at or before it.
        if (index <= highlightedIndex)
        {
            highlightedIndex = Mathf.Max(highlightedIndex - 1, 0);
        }

        // If positions remain, -1 forces a fresh seek. If the list is empty, matching
        // highlightedIndex makes UpdateSeekPosition skip its read of itemPositions.
        seekIndex = itemPositions.Count > 0 ? -1 : highlightedIndex;

        OnHighlightedItemChanged();
    }

    /// <summary>
    /// Places item centres end to end from the content's leading edge plus viewOffset. Example:
    /// sizes 200 and 200 with spacing 20 put item 0 at start + 100 and item 1 at start + 100 + 20 +
    /// 200 = start + 320.
    /// </summary>
    private void CreateMarkerItems()
    {
        var itemCount = dataSource.GetItemCount();

        var viewRect = (RectTransform)transform;

        // Generate evenly positioned items
        itemPositions = new List<Vector3>(itemCount);

        // Move to offset
        if (horizontal)
        {
            var offset = content.rect.xMin + viewOffset;

            var previousSize = Vector2.zero;

            for (int i = 0; i < itemCount; i++)
            {
                var currentSize = dataSource.GetItemSize(i);

                offset += previousSize.x / 2f + currentSize.x / 2f;

                itemPositions.Add(new Vector3(offset, 0f, 0f));

                offset += itemSpacing;

                previousSize = currentSize;
            }
        }
        else
        if (vertical)
        {
            var offset = content.rect.yMin + viewOffset;

            var previousSize = Vector2.zero;

            for (int i = 0; i < itemCount; i++)
            {
                var currentSize = dataSource.GetItemSize(i);

                offset += previousSize.y / 2f + currentSize.y / 2f;

                // Vertical positions are negated, so items run downward from the top.
                itemPositions.Add(new Vector3(0f, -offset, 0f));

                offset += itemSpacing;

                previousSize = currentSize;
            }
        }
    }

    /// <summary>
    /// Builds the item's rect in the scroller's local space by shifting its content position by the
    /// content's current anchored position.
    /// </summary>
    private Rect GetRelativeItemRect(Vector3 position, Vector2 size)
    {
        return Rect.MinMaxRect(
            position.x + content.anchoredPosition.x - size.x / 2,
            position.y + content.anchoredPosition.y - size.y / 2,
            position.x + content.anchoredPosition.x + size.x / 2,
            position.y + content.anchoredPosition.y + size.y / 2);
    }

    private Vector3 GetRelativeItemPosition(Vector3 itemPosition)
    {
        return itemPosition + content.anchoredPosition3D;
    }

    /// <summary>
    /// Does nothing for an index that is not displayed.
    /// </summary>
    private void DeactivateItem(int index)
    {
        if (displayedItems.ContainsKey(index))
        {
            displayedItems[index].ItemActive = false;
            displayedItems.Remove(index);
        }
    }

    private bool IsItemVisible(int index)
    {
        var viewRect = GetComponent<RectTransform>().rect;

        var itemPosition = itemPositions[index];
        var itemSize = dataSource.GetItemSize(index);

        var itemRect = GetRelativeItemRect(itemPosition, itemSize);

        return itemRect.Overlaps(viewRect);
    }

    /// <summary>
    /// First deactivates displayed items that no longer overlap the view. Then, around the
    /// highlighted index, it fetches, parents and activates items that do overlap, and reports each
    /// one's fade progress.
    /// </summary>
    protected void UpdateItems()
    {
        // Make a list according to visibility
        var inactiveItems = displayedItems
            .Where(x => !IsItemVisible(x.Key))
            .Select(x => x.Key)
            .ToArray();

        // Remove inactive items
        foreach (var idx in inactiveItems)
        {
            DeactivateItem(idx);
        }

        // Get data viewRect

        var viewRect = GetComponent<RectTransform>().rect;

        // Only indices within 10 of the highlight are considered. Example: highlight 3 with 50
        // items checks 0 to 12, because the bounds clamp to 0 and 13.
        for (int i = Mathf.Clamp(highlightedIndex - 10, 0, dataSource.GetItemCount()); i < Mathf.Clamp(highlightedIndex + 10, 0, dataSource.GetItemCount()); i++)
        {
            var item = displayedItems.ContainsKey(i) ? displayedItems[i] : null;

            var itemPosition = itemPositions[i];
            var itemSize = dataSource.GetItemSize(i);

            // Relative item rect
            var itemRect = GetRelativeItemRect(itemPosition, itemSize);

            // Create or recycle the item if
            // [itemRect] overlaps [viewRect]

            if (itemRect.Overlaps(viewRect) || verticalForce)
            {
                // Reached for items that overlap the view, or for every item in the window once
                // verticalForce is set. An item the data source returns as null is skipped.
                if (item == null)
                {
                    // Get an item from the data source
                    item = dataSource.GetItem(i);
                }

                if (item != null)
                {
                    // If the item has just become active since the last check
                    // we need to give it a parent, add it to the list, and
                    // alert it that it's going to be active
                    if (!item.ItemActive)
                    {
                        // Give item's RectTransform its parent
                        // We do this here instead of when dataSource gets the item
                        // in case dataSource gets the item as a timesaver or something

                        var rectTransform = item.GetComponent<RectTransform>();

                        if (rectTransform.parent != content.transform)
                        {
                            rectTransform.SetParent(content.transform, false);
                        }
                        
                        // Newly activated items are placed at their recorded position. Items that
                        // were already active keep theirs.
                        rectTransform.anchoredPosition = itemPositions[i];

                        // Activate the item
                        displayedItems[i] = item;
                        // Registering before ItemActive is set means OnItemBecameActive sees the
                        // item already tracked.
                        item.ItemActive = true;

                        OnItemBecameActive(item);
                    }

                    // Percent complete for fades [0.0 ... 1.0]
                    var progress = 0f;
                    
                    if (horizontal)
                    {
                        // Position of the item centre across the view, scaled so that with anchor
                        // 0.5 the left edge gives 0, the centre 0.5 and the right edge 1. The
                        // result is clamped to 0–1.
                        progress = Mathf.Clamp(Mathf.InverseLerp(viewRect.xMin, viewRect.xMax, itemRect.center.x) / (horizontalAnchor * 2), 0, 1);
                    }
                    else
                    if (vertical)
                    {
                        progress = Mathf.Clamp(Mathf.InverseLerp(viewRect.yMin, viewRect.yMax, itemRect.center.y) / (verticalAnchor * 2), 0, 1);
                    }
                    
                    
                    // Update the item
                    item.OnPositionChanged(progress);
                }
            }
        }

        
    }

    /// <summary>
    /// Ignores ScrollRect value changes that arrive before Initialize has finished.
    /// </summary>
    private void OnValueChanged(Vector2 normalizedPosition)
    {
        if (initialized)
        {
            UpdateItems();
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (enableScroll)
        {
            base.OnBeginDrag(eventData);
            dragging = true;

        }
        
    }

    /// <summary>
    /// On release, a fast short drag steps one item. Otherwise the snap tween is restarted from
    /// where the content now is. The local startPosition is the press point; this.startPosition is
    /// the tween field.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (enableScroll)
        {
            base.OnEndDrag(eventData);
            dragging = false;

            if (dataSource != null)
            {
                Vector2 endPosition;
                RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, eventData.pressEventCamera, out endPosition);

                Vector2 startPosition;
                RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.pressPosition, eventData.pressEventCamera, out startPosition);

                var highlightedItemSize = dataSource.GetItemSize(highlightedIndex);

                if (horizontal)
                {
                    var delta = endPosition.x - startPosition.x;

                    // A flick needs speed above flickVelocity, a drag shorter than half the
                    // highlighted item's size, and some movement.
                    if (Mathf.Abs(velocity.x) > flickVelocity && Mathf.Abs(delta) < highlightedItemSize.x / 2f && delta != 0)
                    {
                        // Dragging left or down (negative delta) moves to the next item; the other
                        // way moves to the previous one. The result is clamped to valid indices.
                        var targetIndex = delta < 0 ? highlightedIndex + 1 : highlightedIndex - 1;

                        ScrollToIndex(Mathf.Clamp(targetIndex, 0, dataSource.GetItemCount() - 1));
                    }
                    else
                    {
                        this.startPosition = content.anchoredPosition3D;
                    }
                }
                else
                if (vertical)
                {
                    var delta = endPosition.y - startPosition.y;

                    if (Mathf.Abs(velocity.y) > flickVelocity && Mathf.Abs(delta) < highlightedItemSize.y / 2f && delta != 0)
                    {
                        var targetIndex = delta < 0 ? highlightedIndex + 1 : highlightedIndex - 1;

                        ScrollToIndex(Mathf.Clamp(targetIndex, 0, dataSource.GetItemCount() - 1));
                    }
                    else
                    {
                        this.startPosition = content.anchoredPosition3D;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Runs only in play mode after initialisation. While the content is dragged or coasting, the
    /// highlight follows the item nearest the anchor. Once the finger is up and the speed is under
    /// the threshold, the content snaps to that item.
    /// </summary>
    protected override void LateUpdate()
    {
        if (Application.isPlaying && initialized)
        {
            base.LateUpdate();

            if (dragging || velocity != Vector2.zero)
            {
                UpdateHighlightedItem();
            }

            var snap = false;

            if (horizontal)
            {
                snap = Mathf.Abs(velocity.x) < velocitySnapThreshold;
            }
            else
            if (vertical)
            {
                snap = Mathf.Abs(velocity.y) < velocitySnapThreshold;
            }

            // StopMovement clears ScrollRect inertia, so the tween alone drives the content from
            // here.
            if (!dragging && snap)
            {
                StopMovement();
                UpdateSeekPosition();
                UpdateContentPosition();
            }

            OnLateUpdate();
        }
    }

    /// <summary>
    /// Computes seekPositon only when the highlight has changed since the last computation. This
    /// keeps startPosition fixed across the frames of one tween.
    /// </summary>
    protected void UpdateSeekPosition()
    {
        if (seekIndex != highlightedIndex)
        {
            var viewRect = (RectTransform)transform;

            // Position of the measurement - view rect center in world space
            var contentPosition = Vector3.zero;

            if (horizontal)
            {
                // Anchor point in the view's local space. Example: a rect from -400 to 400 with
                // anchor 0.5 gives 0.
                contentPosition = new Vector3(Mathf.Lerp(viewRect.rect.xMin, viewRect.rect.xMax, horizontalAnchor), 0, 0);
            }
            else
            if (vertical)
            {
                contentPosition = new Vector3(0, Mathf.Lerp(viewRect.rect.yMin, viewRect.rect.yMax, verticalAnchor), 0);
            }

            var itemPosition = itemPositions[highlightedIndex];

            // Clamps the target item position between the two edges, so short lists or end items
            // do not pull the content past the list's edge. Example: viewWidth 2000 in an 800 view
            // gives edges 600 and -600.
            if (scrollToEdge)
            {
                if (horizontal)
                {
                    var leftEdge = Mathf.Max(viewWidth / 2 - viewRect.rect.width / 2, 0);
                    var rightEdge = Mathf.Min(viewWidth / -2 + viewRect.rect.width / 2, 0);

                    if (itemPosition.x > leftEdge)
                    {
                        itemPosition = new Vector3(leftEdge, 0);
                    }
                    else
                    if (itemPosition.x < rightEdge)
                    {
                        itemPosition = new Vector3(rightEdge, 0);
                    }
                }
                else
                if (vertical)
                {
                    var topEdge = Mathf.Max(viewHeight / 2 - viewRect.rect.height / 2, 0);
                    var bottomEdge = Mathf.Min(viewHeight / -2 + viewRect.rect.height / 2, 0);

                    if (itemPosition.y > topEdge)
                    {
                        itemPosition = new Vector3(0, topEdge);
                    }
                    else
                    if (itemPosition.y < bottomEdge)
                    {
                        itemPosition = new Vector3(0, bottomEdge);
                    }
                }
            }

            if (horizontal)
            {
                var seekPosition = itemPosition + content.anchoredPosition3D - contentPosition;

                startPosition = content.anchoredPosition3D;
                // Works out to anchor point minus item position. Example: an item at 320 with the
                // anchor at 0 gives a content target of -320.
                this.seekPositon = content.anchoredPosition3D - seekPosition;
                seekIndex = highlightedIndex;
            }
            else
            if (vertical)
            {
                var seekPosition = itemPosition + content.anchoredPosition3D - contentPosition;
                
                startPosition = content.anchoredPosition3D;
                this.seekPositon = content.anchoredPosition3D - seekPosition;
                seekIndex = highlightedIndex;
            }
        }
    }

    /// <summary>
    /// Moves the content toward seekPositon. An instant move jumps there; otherwise progress is
    /// read back from the current position along the scroll axis and advanced by one frame's step.
    /// </summary>
    protected void UpdateContentPosition(bool instant = false)
    {
        // Tween to target position
        if (content.anchoredPosition3D != seekPositon)
        {
            if (instant)
            {
                content.anchoredPosition = seekPositon;

            }
            else
            if (horizontal)
            {
                var progress = Mathf.InverseLerp(startPosition.x, seekPositon.x, content.anchoredPosition.x);

                // Because progress is re-derived from the current position each frame, the tween
                // keeps its place even if other code moved the content slightly.
                progress = Mathf.Clamp(progress + Time.unscaledDeltaTime * snapSpeed, 0, 1);

                content.anchoredPosition = instant ? seekPositon : Vector3.Lerp(startPosition, seekPositon, progress);
            }
            else
            if (vertical)
            {
                var progress = Mathf.InverseLerp(startPosition.y, seekPositon.y, content.anchoredPosition.y);
                
                progress = Mathf.Clamp(progress + Time.unscaledDeltaTime * snapSpeed, 0, 1);

                content.anchoredPosition = instant ? seekPositon : Vector3.Lerp(startPosition, seekPositon, progress);
            }
        }
    }

    /// <summary>
    /// Picks the displayed item whose centre, in view space, is nearest the anchor point. Items not
    /// displayed can never be chosen.
    /// </summary>
    protected void UpdateHighlightedItem()
    {
        // Measure visible items and find the highlighted one relative to the
        // visible area

        int prevHighlightedIndex = highlightedIndex;

        var nearestValue = float.MaxValue;

        var viewRect = (RectTransform)transform;

        var contentPosition = Vector3.zero;

        if (horizontal)
        {
            contentPosition = (Vector2)new Vector2(Mathf.Lerp(viewRect.rect.xMin, viewRect.rect.xMax, horizontalAnchor), 0);
        }
        else
        if (vertical)
        {
            contentPosition = new Vector3(0, Mathf.Lerp(viewRect.rect.yMin, viewRect.rect.yMax, verticalAnchor), 0);
        }

        foreach (var kvp in displayedItems)
        {
            if (kvp.Value != null)
            {
                var itemPosition = GetRelativeItemPosition(itemPositions[kvp.Key]);

                var dist = Vector3.Distance(contentPosition, itemPosition);

                if (Mathf.Abs(dist) < nearestValue)
                {
                    highlightedIndex = kvp.Key;
                    nearestValue = dist;
                }
            }
        }

        // Listeners and breadcrumbs are notified only when the nearest item actually changed.
        if (prevHighlightedIndex != highlightedIndex)
        {
            OnHighlightedItemChanged();
        }
    }

    protected virtual void OnItemBecameActive(ScrollItemBehavior item)
    {

    }

    /// <summary>
    /// Fires OnHighlightItem, then refreshes each breadcrumb, telling it whether it is the
    /// highlighted one and whether to skip animation.
    /// </summary>
    protected virtual void OnHighlightedItemChanged(bool instant = false)
    {
        OnHighlightItem.Invoke();

        var breadcrumbItems = dataSource.GetBreadcrumbItems();

        if (breadcrumbItems != null)
        {
            for (int i = 0; i < breadcrumbItems.Length; i++)
            {
                breadcrumbItems[i].Refresh(i == highlightedIndex, instant);
            }
        }
    }

    protected virtual void OnLateUpdate()
    {

    }
}
