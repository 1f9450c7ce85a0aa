/*
 * SlotAnimationParent relays an indexed animation call to one of its slots. Each slot shuffles the
 * item handed to it through SetItem, which also reparents that item's transform under the slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotAnimationEvent : MonoBehaviour
{
    public interface SlotItem
    {
        void Shuffle();
        Transform GetTransform();
    }
    SlotItem item;
    public void SetItem(SlotItem item)
    {
        this.item = item;
        // Passing false keeps the item's local position, rotation and scale instead of its world
        // placement.
        this.item.GetTransform().RectTransform().SetParent(this.transform,false);
    }
    public void AnimationEvent()
    {
        // An event on a slot with no item yet is ignored.
        if(item!=null)
            this.item.Shuffle();
    }
}
public class SlotAnimationParent : MonoBehaviour
{
    [SerializeField]
    List<SlotAnimationEvent> slots;

    public void CallEvent(int slotIndex)
    {
        // slotIndex must be a valid index into slots, or the list access throws.
        slots[slotIndex].AnimationEvent();
    }
}
