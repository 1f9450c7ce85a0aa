using UnityEngine;
using SportsData;

namespace dalnevex.soccer
{
    /// <summary>
    /// Base card view proxy.
    /// This is the base class to army and power card view.
    /// It provide interfaces to refresh view and get item data.
    /// </summary>
    public abstract class BaseCardViewProxy : MonoBehaviour
    {
        /// <summary>
        /// Gets the type of the card.
        /// </summary>
        /// <returns>The card type.</returns>
        public abstract InventoryItemType GetCardType();

        /// <summary>
        /// Gets the Id which is playerID or powerID.
        /// </summary>
        /// <returns>The identifier.</returns>
        public abstract string GetId();

        /// <summary>
        /// Gets the item data.
        /// </summary>
        /// <returns>The item data.</returns>
        public abstract InventoryItemData GetItemData();

        /// <summary>
        /// Sets the size.
        /// It changes the size of card view.
        /// </summary>
        /// <param name="size">Size.</param>
        public abstract void SetSize(CardTypes.CardSize size);

        /// <summary>
        /// Updates the view.
        /// Request from server index.
        /// </summary>
        /// <param name="itemData">Item data.</param>
        /// <param name="initParams">Init parameters.</param>
        public abstract void UpdateView(InventoryItemData itemData,CardTypes.CardInitParams initParams);

        /// <summary>
        /// Updates the view.
        /// Request from database index.
        /// If the card is new card, it will trigger request from server to get meta data.
        /// </summary>
        public abstract void UpdateView();

        /// <summary>
        /// Minimals the update.
        /// It will only update count of card.
        /// Level number is not updated with it.
        /// </summary>
        /// <param name="itemData">Item data.</param>
        public abstract void MinimalUpdate(InventoryItemData itemData);

        /// <summary>
        /// Forces the refresh.
        /// It will update player/power image all the time.
        /// </summary>
        public abstract void ForceRefresh();

        /// <summary>
        /// Sets the enabled state.
        /// It just change the interactable state and play animation.
        /// </summary>
        /// <param name="val">If set to <c>true</c> value.</param>
        public abstract void SetEnabled(bool val);

        /// <summary>
        /// Sets the selected state.
        /// It will play animation only.
        /// </summary>
        /// <param name="val">If set to <c>true</c> value.</param>
        public abstract void SetSelected(bool val);

        /// <summary>
        /// Blocks the events.
        /// </summary>
        /// <param name="val">If set to <c>true</c> value.</param>
        public abstract void BlockEvents(bool val);

        /// <summary>
        /// Disables the view. Here view is CardSimpleView
        /// </summary>
        public abstract void DisableView();

        /// <summary>
        /// Reset simpleview.
        /// </summary>
        public abstract void Reset();
    }
}
