// Plain stand-in of the Unibill billing SDK: an item that can be bought. No store answers with
// product details, so the title is the item's id and the localized price stays empty.
using System.Collections.Generic;
using Unibill.Impl;

public class PurchasableItem
{
    public string Id { get; private set; }
    public string LocalId { get; private set; }
    public string localizedTitle { get; private set; }
    public string localizedPriceString { get; private set; }

    public PurchasableItem(string id, Dictionary<string, object> hash, BillingPlatform platform)
    {
        Id = id;
        LocalId = id;
        localizedTitle = id;
        localizedPriceString = string.Empty;
    }
}
