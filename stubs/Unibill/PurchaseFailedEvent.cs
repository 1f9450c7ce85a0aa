// Plain stand-in of the Unibill billing SDK: a purchase that did not go through, and why.
namespace Unibill
{
    public enum PurchaseFailureReason
    {
        UserCancelled,
        ExistingTransaction,
        PaymentDeclined,
    }

    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }

        public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
        {
            PurchasedItem = purchasedItem;
            Reason = reason;
        }
    }
}
