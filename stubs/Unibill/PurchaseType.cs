// Plain stand-in of the Unibill billing SDK: how a product may be bought.
public enum PurchaseType
{
    Consumable,
}
