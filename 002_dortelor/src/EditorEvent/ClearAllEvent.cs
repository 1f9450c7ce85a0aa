/*
 * Event type with no fields of its own, derived from EventManager.BaseEvent.
 */
using UnityEngine;
using dalnevex.soccer;
  
namespace EditorEvent
{
    public class ClearAllEvent : EventManager.BaseEvent
    {
    }
}
