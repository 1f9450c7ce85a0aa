/*
 * View model for one scroller entry. OnItemSelected raises OnItemSelectedEvent with the entry's
 * model, and ScrollerViewModel subscribes to that event in Setup so it can pass selections upward.
 */
using UnityEngine;

public class ScrollerItemViewModel<T> : ViewModelBase<T>
{
    public event ItemSelectedHandler OnItemSelectedEvent;

    public void OnItemSelected()
    {
        this.SelectItem(this.Model);
    }

    /// <summary>
    /// Called OnSetup() override it for setup purposes
    /// </summary>
    protected override void OnSetup(T model)
    {}

    protected void SelectItem(T model)
    {
        // With no subscriber, selecting the item does nothing.
        if (OnItemSelectedEvent != null)
        {
            OnItemSelectedEvent(model);
        }
    }

    // -----------------------------------------------
    // Declarations
    // -----------------------------------------------
    public delegate void ItemSelectedHandler(T model);
}
