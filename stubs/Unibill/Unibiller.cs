// Plain stand-in of the Unibill billing SDK: no store is reached, so every purchase fails
// (unpaid) and raises onPurchaseFailed. Only a test's own call to TestSetPurchaseSucceeds makes
// purchases of an item complete, with a receipt shaped as Google Play's.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Unibill;
using Unibill.Impl;
using UnityEngine;

public static class Unibiller
{
    private static readonly Dictionary<string, PurchasableItem> s_Items = new Dictionary<string, PurchasableItem>();
    private static readonly HashSet<string> s_TestSucceeding = new HashSet<string>();

    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;

    /// <summary>The store this build bills through: FakeStore in the editor, else Google Play.</summary>
    public static BillingPlatform BillingPlatform
    {
        get { return Application.isEditor ? BillingPlatform.FakeStore : BillingPlatform.GooglePlay; }
    }

    public static void Initialise(List<ProductDefinition> products)
    {
        s_Items.Clear();
        foreach (ProductDefinition product in products)
        {
            s_Items[product.PlatformSpecificId] = new PurchasableItem(product.PlatformSpecificId, null, BillingPlatform);
        }
    }

    /// <summary>The item Initialise defined with that id, or null.</summary>
    public static PurchasableItem GetPurchasableItemByLocalId(string localId)
    {
        PurchasableItem item;
        return localId != null && s_Items.TryGetValue(localId, out item) ? item : null;
    }

    public static void initiatePurchase(PurchasableItem item, string developerPayload)
    {
        if (item != null && s_TestSucceeding.Contains(item.LocalId))
        {
            if (onPurchaseCompleteEvent != null)
            {
                onPurchaseCompleteEvent(new PurchaseEvent(item, MakeReceipt(item, developerPayload)));
            }
            return;
        }
        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.PaymentDeclined));
        }
    }

    /// <summary>
    /// For tests only: from now on, purchases of the item with this id succeed (succeeds true) or
    /// fail again (false).
    /// </summary>
    public static void TestSetPurchaseSucceeds(string localId, bool succeeds = true)
    {
        if (succeeds)
        {
            s_TestSucceeding.Add(localId);
        }
        else
        {
            s_TestSucceeding.Remove(localId);
        }
    }

    // Google Play's receipt: the purchase data as a JSON string, its signature (none: nothing
    // signs here) and the developer payload.
    private static string MakeReceipt(PurchasableItem item, string developerPayload)
    {
        string purchaseData = JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "orderId", Guid.NewGuid().ToString() },
            { "productId", item.LocalId },
            { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
            { "purchaseState", 0 },
            { "developerPayload", developerPayload },
        });
        return JsonSerializer.Serialize(new Dictionary<string, string>
        {
            { "json", purchaseData },
            { "signature", string.Empty },
            { "developerPayload", developerPayload },
        });
    }
}
