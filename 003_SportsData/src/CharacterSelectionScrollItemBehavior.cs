/*
 * Moves a character-selection scroll item vertically while it is dragged, interpolating toward the
 * gap to the neighbouring item in the drag direction; initialization and index changes reset it to
 * the origin.
 */
using UnityEngine;


	public class CharacterSelectionScrollItemBehavior : GeneralScrollItemBehavior
	{
		protected bool drag;
		
		protected override void OnInitializeItem (GeneralScroller scroller, int index)
		{
			drag = false;
			transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;
		}
		
		public override void OnRemoveItem (GeneralScroller scroller, int lastIndex)
		{
			
		}

		protected override void OnIndexChanged (GeneralScroller scroller, int oldIndex, int newIndex)
		{
			transform.localPosition = Vector3.zero;
		}
		
		public override void OnDrag(GeneralScroller scroller, float dragDelta) 
		{
			drag = true;
			// A positive delta looks at the next index, otherwise the previous; past either end,
			// the drag threshold signed by direction is used as the distance.
			int next = (dragDelta > 0f) ? (index + 1) : (index - 1);
			float distance = (next >= 0 && next < scroller.ItemCount) ? 
				scroller.GetMarkerDistance(index, next) : 
					scroller.DragThreshold * ((next > index) ? 1 : -1);
			
			float lerpAmount =  Mathf.Abs(dragDelta / distance);
			Vector3 tval = transform.localPosition;
			tval.y = Mathf.Lerp(0f, distance, lerpAmount);
			transform.localPosition = tval;

		}
	
		public override void OnDragEnd(GeneralScroller scroller) 
		{
			drag = false;
		}
		
	}
