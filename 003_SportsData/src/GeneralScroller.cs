using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
 
public class GeneralScroller : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	#region Inspector
	//the number of items shown beside the center item
	[SerializeField]
	protected int backgroundItemCount;
	//the width of the center spacing
	[SerializeField]
	protected float centerSpaceMargin;

	//The scrollbar for which tracks the primary item's position in the scroller
	[SerializeField]
	protected Scrollbar scrollbar;

	//show items left and right of center
	[SerializeField]
	protected bool showPreceeding;

	//Only trigger once per drag action
	[SerializeField]
	protected bool dragOnce;
	
	//Flag for disabling scrolling
	[SerializeField]
	public bool Interactable = true;
	#endregion
	
	
	//Direction 
	[SerializeField]
	public GeneralScrollerDirection Direction;


	//We need to track all of the markers we create
	protected List<GameObject> markerItems = new List<GameObject>() ;
	protected float inverseScaleFactor = 1;
	//primary item (the one highlighted)
	public GameObject SelectedObject { get; private set; }

	//show items left and right of center
	public bool ShowPreceeding { get { return showPreceeding; }}

	//Event delegates
	public UnityEvent OnItemHighlighted;

	/// <summary>Returns the index of the highlighted item</summary>
	public int SelectedIndex { get { return selectedIndex;} }
	/// <summary>Returns the objects currently visible in the scroller</summary>
	public IEnumerable<GameObject> VisibleObjects { get { return displayedItems.Where((cell) => cell != null).Select((cell) => cell.gameObject); } }
	/// <summary>Get or set the data source</summary>
	public IGeneralScrollerDataSource DataSource { get { return dataSource; } set { dataSource = value;} }
	public int CenterMarkerIndex
	{
		get
		{
			return showPreceeding ? backgroundItemCount : 0;
		}
	}
	public float DragThreshold
	{
		get{return dragThreshold;}
	}
	public int ItemCount
	{
		get{return markerItems.Count;}
	}
	
	//State
	protected IGeneralScrollerDataSource dataSource;
	protected int selectedIndex = 0;
	protected GeneralScrollItemBehavior[] displayedItems;
	protected float dragThreshold;
	protected float dragStart;
	
	private bool dragHandled = false;
	private bool dragStarted = false;
	
	//Virtual functions to set up scrollers
	protected virtual void Awake()
	{
		//Since we don't know the number of items we're going to need in advance, create an array before we know the size.
		//this adjusts to the settings of whether we show items on both sides of the middle, or the one
		
		int countToUse = showPreceeding ? (backgroundItemCount * 2) + 1 : backgroundItemCount + 1;
		// With backgroundItemCount 2 this is 5 slots with the center at 2, or 3 slots with the
		// center at 0 when only following items are shown.
		displayedItems = new GeneralScrollItemBehavior[countToUse];
		
		//For every element in the array, create a marker
		for(int i=0; i < countToUse; i++)
		{
			GameObject markerObject = CreateMarkerObject();
			markerObject.transform.SetParent(transform);
			// Marker positions come from the RectTransform's rect as it is during Awake, and only
			// Awake places them, so resizing later does not move them.
			markerObject.transform.localPosition = CalculateOffset(i);
			markerObject.transform.localScale = Vector3.one;
			markerObject.name += "[" + i + "]";
			markerItems.Add(markerObject);
		}
		
		//Once all markers are created setting them to the proper z-depth
		//The graphic raycaster for contentPanel must be on the bottom of the canvas for tooltips to work.  We'll keep every marker one below it
		int panelDepth = transform.childCount - markerItems.Count;
		// Later siblings draw on top. Without preceding items and a count of 2, depths are 2, 1,
		// 0, so the center draws last. With preceding items, the center and everything left of it
		// get CenterMarkerIndex, and slots to the right get lower values.
		for(int i=0;i <markerItems.Count; i++)
			markerItems[i].transform.SetSiblingIndex(panelDepth + GetMarkerDepth(i));
		
		//Set up the drag threshold
		dragThreshold = GetMarkerDistance(CenterMarkerIndex, CenterMarkerIndex + 1);
	}
	
	//The depth to set the panel to.
	protected int GetMarkerDepth(int index)
	{
		if(showPreceeding)
			return index > CenterMarkerIndex ? CenterMarkerIndex - (index - CenterMarkerIndex) : CenterMarkerIndex;
		else
			return backgroundItemCount - index;
	}
	
	//Watch for scroll wheel inputs
	private void Update()
	{
		// The wheel axis is scaled by 10, or by 30 while Shift is held, and truncated. A delta of
		// 0.1 moves 1 item, or 3 with Shift, and a delta below 0.1 moves none, though UpdateItems
		// still runs.
		if(!Interactable)
			return;
		float mouseWheelDelta = Input.GetAxis("Mouse ScrollWheel");
		int numberToMove = (int)(Mathf.Abs(mouseWheelDelta) * (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 30 : 10));
		if(mouseWheelDelta > 0)
		{
			// A positive wheel delta raises the selected index; ShiftLeft clamps it to the last
			// item.
			ShiftLeft(numberToMove);
			UpdateItems();
		}
		else if(mouseWheelDelta < 0)
		{
			ShiftRight(numberToMove);
			UpdateItems();
		}
	}
	
	/// <summary>
	/// No range check here; ShiftLeft and ShiftRight clamp the index.
	/// </summary>
	public void ScrollToIndex(int index)
	{
		if(index < selectedIndex)
		{
			ShiftRight(selectedIndex - index);
			UpdateItems();
		}
		else if(index > selectedIndex)
		{
			ShiftLeft(index - selectedIndex);
			UpdateItems();
		}
	}

	//After a model update, we call update items to refresh the display
	public void UpdateItems()
	{
		GameObject prevSelected = SelectedObject;
		// The window of data indices that can be shown. With selectedIndex 7, backgroundItemCount
		// 2 and preceding items shown, data 5..9 map to slots 0..4, capped at the item count.
		int startingIndex = Mathf.Max(0, selectedIndex - (showPreceeding ? backgroundItemCount : 0));
		int finalCount = Mathf.Min(selectedIndex + backgroundItemCount + 1, dataSource.GetItemCount());
		
		//Step over all of the items in range of our current index
		for(int index = startingIndex; index < finalCount; index++)
		{
			//Determine what index we're updating in the displayed list: the index minus the current selected index plus the offset of the central marker
			int targetIndex = Mathf.Max(0, index + CenterMarkerIndex - selectedIndex);
			
			//Only update empty slots
			if(displayedItems[targetIndex] == null)
			{
				//Assign the parent of the item to the marker index, then move it to the proper location.  This allows us to
				//move items to wherever they belong without questioning which type object we're moving
				GeneralScrollItemBehavior data = dataSource.GetItem(index);
				data.transform.SetParent(markerItems[targetIndex].transform);
				data.IntializeItem(this, targetIndex);
				displayedItems[targetIndex] = data;
				OnItemUpdated(data);
			}
		}
		
		GeneralScrollItemBehavior scrBehavior = displayedItems[CenterMarkerIndex];
		SelectedObject = scrBehavior == null ? null : scrBehavior.gameObject;
		// HighlightedItemChanged reads the same center slot again and fires OnItemHighlighted only
		// when the center object changed.
		if(SelectedObject != prevSelected)
			HighlightedItemChanged();
		
		//if we have a scrollbar, track its value as well
		if(scrollbar != null)
		{
			// Maps indices 0..count-1 onto 0..1; index 3 of 7 items gives 0.5.
			scrollbar.value = (float)selectedIndex / (float)Mathf.Max(1, dataSource.GetItemCount() - 1);
		}
	}
	
	//Get rid of all items in the display
	public virtual void ClearDisplay()
	{
		for(int i=0; i <displayedItems.Count(); i++)
		{
			//Only adjust filled slots
			if(displayedItems[i] != null)
			{
				//Set the parent to null so we can ignore its old parent.  We don't want child objects to reactivate
				displayedItems[i].transform.SetParent(null);
				displayedItems[i].OnRemoveItem(this,i);
				displayedItems[i] = null;
				dataSource.UnparentItem(i);
			}
		}
		// SelectedObject and the scrollbar keep their old values until UpdateItems runs.
		selectedIndex = 0;
	}
	//Places markers 
	protected Vector3 CalculateOffset(int index)
	{
		// Each marker gets an equal share of the rect. A width of 500 with 5 markers gives 100, so
		// slot 3 sits at min.x + 300 plus the margin.
		int markerCount = (showPreceeding ? backgroundItemCount * 2 : backgroundItemCount) + 1;
		
		//Get the panel size of this element
		RectTransform rTransform = GetComponent<RectTransform>();

		//Add margin if the item is to the left or right of the center
		float positionMargin = centerSpaceMargin * (index > CenterMarkerIndex ? 1 : -1);

		if (Direction == GeneralScrollerDirection.Horizontal)
		{
			//Determine the width of each marker, relative to the panel we're building in
			float markerWidth = rTransform.rect.width / markerCount;

			
			//Determine the absolute x position of the item, taking into account the popped marker
			float targetPosition = ((rTransform.rect.min.x + (markerWidth * index)) * inverseScaleFactor);
			// Only the center marker gets no margin; earlier slots move back by centerSpaceMargin
			// and later ones forward. The result is clamped inside the rect.
			if (index != CenterMarkerIndex)
				targetPosition += positionMargin;
			//Get the new position and return it
			return new Vector3(Mathf.Clamp(targetPosition, rTransform.rect.min.x, rTransform.rect.max.x),0);
		}
		else
		{
			float markerHeight = rTransform.rect.height / markerCount;

			float targetHeight = ((rTransform.rect.min.y + (markerHeight * index)) * inverseScaleFactor);
			if (index != CenterMarkerIndex)
				targetHeight += positionMargin;

			return new Vector3(0, Mathf.Clamp(targetHeight, rTransform.rect.min.y, rTransform.rect.max.y));
		}
	}
	
	//Create a marker
	protected GameObject CreateMarkerObject()
	{
		//Construct a rect transform on the object, which we really don't need for any real purpose except to know where it should be sized and placed
		GameObject markerObject = new GameObject("MarkerObject", typeof(RectTransform));
		return markerObject;
	}
	//Increase the selected index by a given amount and shift all items to the left
	protected void ShiftLeft(int shiftAmount)
	{
		selectedIndex += shiftAmount;
		//Stop from going too far right
		if(selectedIndex >= DataSource.GetItemCount())
		{
			// Clamps at the last item. With 10 items, selected 8 and a shift of 4, the index would
			// reach 12, so the shift becomes 4 - 3 = 1 and the index 9.
			shiftAmount -= selectedIndex - (DataSource.GetItemCount() - 1);
			selectedIndex = DataSource.GetItemCount() - 1;
		}

		// Walking from slot 0 upward, the destination i - shiftAmount has already been moved or
		// emptied, so no item still waiting to move is overwritten.
		if(shiftAmount > 0)
		{
			//Starting from the leftmost item, take every visible item and shift it left
			for(int i=0;i<displayedItems.Count(); i++)
			{
				//Ignore empty slots
				if(displayedItems[i] != null)
				{
					
					//If we're not clipping, shift it left
					if(i - shiftAmount >= 0)
					{
						//If we remove the parent of the icon item, any children will not be activated next time they're
						//assigned a parent, until the icon is clicked again
						displayedItems[i].transform.SetParent(markerItems[i - shiftAmount].transform);
						displayedItems[i].SetIndex(this, i, i - shiftAmount);
						//Shift the item to the reference List
						displayedItems[i - shiftAmount] = displayedItems[i];
						displayedItems[i] = null;
					}
					else//If we are clipping, we no longer need the data.  We'll need to remake this item the next time
						//it becomes needed
					{
						displayedItems[i].transform.SetParent(null);
						displayedItems[i].OnRemoveItem(this, i);
						displayedItems[i] = null;
						// UnparentItem receives the slot index i, not a data index.
						dataSource.UnparentItem(i);
					}
				}
			}
		}
	}
	//Decrease the selected index by a given amount and shift all items to the right
	protected void ShiftRight(int shiftAmount)
	{
		selectedIndex -= shiftAmount;
		//Stop from going too far left
		if(selectedIndex < 0)
		{
			// Clamps at zero. With selected 1 and a shift of 3, the index would reach -2, so the
			// shift becomes 1 and the index 0.
			shiftAmount -= selectedIndex * -1;
			selectedIndex = 0;
		}
		
		if(shiftAmount > 0)
		{
			//We only need to shift the items right by populated entries
			//iterate from the right side to protect from clashes
			for(int i = displayedItems.Count() - 1; i >=0; i--)
			{
				
				//Ignore empty slots
				if(displayedItems[i] != null)
				{
					//Don't move items past the edge
					if(i + shiftAmount < displayedItems.Count())
					{
						//If we remove the parent of the icon item, any children will not be activate next time they're
						//assigned a parent, until the icon is clicked again
						displayedItems[i].transform.SetParent(markerItems[i + shiftAmount].transform);
						displayedItems[i].SetIndex(this, i, i + shiftAmount);
						//Shift the item to the reference List
						displayedItems[i + shiftAmount] = displayedItems[i];
						displayedItems[i] = null;
					}
					else//If we are clipping, we no longer need the data.  We'll need to remake this item the next time
						//it becomes needed
					{
						displayedItems[i].transform.SetParent(null);
						displayedItems[i].OnRemoveItem(this, i);
						displayedItems[i] = null;
						dataSource.UnparentItem(i);
					}
				}
			}
		}
	}
	//Centerline item is different
	protected virtual void HighlightedItemChanged()
	{
		GeneralScrollItemBehavior centerItem = displayedItems[CenterMarkerIndex];
		SelectedObject = centerItem == null ? null : centerItem.gameObject;
		if(OnItemHighlighted != null)
			OnItemHighlighted.Invoke();
	}
	
	//Drag and drop and other mouse interaction functions
	public void OnBeginDrag(PointerEventData eventData)
	{
		dragStarted = true;
		dragStart = Direction == GeneralScrollerDirection.Horizontal ? eventData.position.x : eventData.position.y;
	}
	protected float GetDragDelta(float currentDrag)
	{
		return (currentDrag - dragStart) * inverseScaleFactor;
	}

	//Okay, here's the hard one.  We want to move between items
	public void OnDrag(PointerEventData eventData)
	{
		
		//Ignore this if we're not interactable
		if(!Interactable)
			return;

		//Find the amount of drag
		float dragDelta = GetDragDelta(Direction == GeneralScrollerDirection.Horizontal ? eventData.position.x : eventData.position.y);

		// Whole threshold steps covered by the drag. With a threshold of 100, a delta of -250
		// gives 2.
		float numberToMove = Mathf.Floor(Mathf.Abs(dragDelta) / dragThreshold);
		
		//Handle the drag once per drag action optionally
		if(!dragOnce || !dragHandled)
		{
			if(dragDelta <= -dragThreshold)
			{
				// Shifts only if the target stays in range; otherwise the center item is bumped,
				// and dragStart is kept, so the bump keeps reporting the full delta.
				if(selectedIndex + numberToMove < dataSource.GetItemCount())
				{
					ShiftLeft((int)numberToMove);
					UpdateItems();
					dragHandled = true;
				}
				else
				{
					displayedItems[CenterMarkerIndex].OnBump(this,dragDelta);
					return;
				}
			}
			else if(dragDelta >= dragThreshold)
			{
				if(selectedIndex - numberToMove >= 0)
				{
					ShiftRight((int)numberToMove);
					UpdateItems();
					dragHandled = true;
				}
				else
				{
					displayedItems[CenterMarkerIndex].OnBump(this,dragDelta);
					return;
				}
			}
			// Resetting dragStart measures the next step from the current pointer. With dragOnce,
			// dragHandled stays true until OnEndDrag, so one drag shifts at most once.
			if(dragHandled)
			{
				dragStart = Direction == GeneralScrollerDirection.Horizontal ? eventData.position.x : eventData.position.y;
				if(!dragOnce)
					dragHandled = false;
				return;
			}
		}
		
		//Do not update if the drag delta hasn't changed. (IE beginning of drag to threshold crossing
		if (dragDelta != 0)
		{
			//Every item in the scroller needs to understand how much we've dragged so they can each move
			foreach (var child in displayedItems)
				if (child != null)
					child.OnDrag(this, dragDelta - (Mathf.Sign(dragDelta) * numberToMove * dragThreshold));
		}
	}

	//How far away from the center point is the team (ie far left or right)
	public int GetOffsetFromCenter(int index)
	{
		if(showPreceeding)
			return index < CenterMarkerIndex ? CenterMarkerIndex - index : index - CenterMarkerIndex;
		else
			return index - CenterMarkerIndex;
	}
	
	//Get the distancce between markers in the scroller
	public float GetMarkerDistance(int markerFrom, int markerTo)
	{
		Vector3 start = markerItems[markerFrom].transform.localPosition;
		Vector3 end = markerItems[markerTo].transform.localPosition;

		return Direction == GeneralScrollerDirection.Horizontal ? end.x - start.x : end.y - start.y;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		//When the drag ends, tell all items they're done dragging
		if(!dragStarted)
			return;
			
		foreach(var child in displayedItems)
			if(child != null)
				child.OnDragEnd(this);

		// Clearing both flags lets the next drag shift again when dragOnce is set.
		dragHandled = false;
		dragStarted = false;
	}
	//Added so inheriting objects can add callbacks here
	protected virtual void OnItemUpdated(GeneralScrollItemBehavior item){}
}
