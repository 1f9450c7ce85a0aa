// Plain stand-in of the Unibill billing SDK: a completed purchase and its store receipt.
namespace Unibill
{
    public class PurchaseEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        public string Receipt { get; private set; }

        public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
        {
            PurchasedItem = purchasedItem;
            Receipt = receipt;
        }
    }
}
