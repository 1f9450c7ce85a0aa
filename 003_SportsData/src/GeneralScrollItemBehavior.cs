/*
 * Base class for scroller items: the scroller initializes each item with its index and scroller,
 * then reports index changes, removal, bumps and drags through overridable hooks.
 */
using UnityEngine;

public abstract class GeneralScrollItemBehavior : MonoBehaviour
{
  protected int index;
  protected GeneralScroller scroller;

  protected abstract void OnInitializeItem (GeneralScroller scroller, int index);
  protected abstract void OnIndexChanged(GeneralScroller scroller, int oldIndex, int newIndex);

  public void IntializeItem(GeneralScroller scroller, int index)
  {
    this.index = index;
    this.scroller = scroller;
    OnInitializeItem(scroller, index);
  }

  public void SetIndex(GeneralScroller scroller, int oldIndex, int newIndex) 
  {
    // The hook runs before index is updated, so during OnIndexChanged the field still holds the
    // old index.
    OnIndexChanged(scroller, oldIndex, newIndex);
    index = newIndex;
  }

  public virtual void OnRemoveItem(GeneralScroller scroller, int lastIndex)
  {
  }

  public virtual void OnBump(GeneralScroller scroller, float swipeDelta) 
  {
  }
 
  public virtual void OnDrag(GeneralScroller scroller, float swipeDelta) 
  {
  }

  public virtual void OnDragEnd(GeneralScroller scroller) 
  {
  }


}
