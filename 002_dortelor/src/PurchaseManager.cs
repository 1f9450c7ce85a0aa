/*
 * Runs in-app purchases through Unibill and turns completed ones into game rewards.
 * InitializeUnibill registers a consumable product for each id in the platform's tuning price
 * tables. StartTransaction marks a transaction pending, shows a waiting spinner that closes when
 * the flag clears, and asks Unibill to buy the item. Unibill's failure and completion events,
 * hooked in Start, clear the flag. A failure raises onCancelled or onFailed; a completion packages
 * the platform receipt, applies the PurchaseCurrency transform, sends it to the server and raises
 * onPurchased with a GeneralReward. PurchaseStoreOffer subscribes its own handlers to these
 * callbacks for the length of one offer purchase.
 */
using dalnevex.soccer;
using dortelor.tech.ui;
using SportsData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started, and the last instance
    /// to start replaces any earlier one.
    /// </summary>
    public static PurchaseManager Instance;
    public Action onCancelled;
    public Action onFinished;
    public Action onFailed;
    /// <summary>
    /// Raised with a reward after an IAP completes and after an energy store purchase;
    /// PurchaseStoreOffer adds OnStoreOfferSuccess here while an offer is in flight.
    /// </summary>
    public Action<GeneralReward> onPurchased;

    /// <summary>
    /// The caller's result callback for an offer bought through IAP: on failure it is called with
    /// false and cleared, on success it is handed to the offer's ClaimOffer.
    /// </summary>
    private Action<bool, GeneralReward> storeOfferCallBack;
    /// <summary>
    /// Non-null while an IAP-backed offer is in flight; PurchaseStoreOffer rejects another offer
    /// until OnStoreOfferFailed or OnStoreOfferSuccess resets it, and OnPurchaseSuccess sends its
    /// key to the server.
    /// </summary>
    private ClientInterfaces.IStoreOffer storedOffer = null;
    /// <summary>
    /// Kept from PurchaseStoreOffer so that OnStoreOfferSuccess can pass it to ClaimOffer after the
    /// asynchronous purchase returns.
    /// </summary>
    private bool fromStore;

    public bool TranscationPending { get { return _transactionPending; } }

    private bool _transactionPending = false;
    /// <summary>
    /// Seconds the PurchaseDelay coroutine waits before it starts a purchase.
    /// </summary>
    private float purchaseDelay = 5.0f;

    public void Start()
    {
        Instance = this;
        // OnDestroy removes these same handlers, so a destroyed manager gets no further Unibill
        // callbacks.
        Unibiller.onPurchaseFailed += OnPurchaseFailed;
        Unibiller.onPurchaseCompleteEvent += OnPurchaseSuccess;

        Debug.Log("Purchase Manager Initialized", "PurchaseManager");
    }

    public void OnDestroy()
    {
        Unibiller.onPurchaseFailed -= OnPurchaseFailed;
        Unibiller.onPurchaseCompleteEvent -= OnPurchaseSuccess;
    }

    public void InitializeUnibill()
    {
        // Google Play is the default store, and the editor uses the fake store. The platform name
        // is the key into the tuning IAPStores table, so that table needs an entry for each
        // platform used.
        Unibill.Impl.BillingPlatform billingPlatform = Unibill.Impl.BillingPlatform.GooglePlay;
        if (Application.isEditor)
        {
            billingPlatform = Unibill.Impl.BillingPlatform.FakeStore;
        }

        IAPStoreDataDict iapStoreDict = GameStateManager.Instance.tuning.prices.IAPStores[billingPlatform.ToString()];

        List<Unibill.ProductDefinition> products = new List<Unibill.ProductDefinition>();
        // Each store item type's IdToItemNameMap contributes its keys as product ids, all
        // registered as consumables.
        foreach (IAPStoreData iapStore in iapStoreDict.Values)
        {
            foreach (string iapStoreItemName in iapStore.IdToItemNameMap.Keys)
            {
                products.Add(new Unibill.ProductDefinition(iapStoreItemName, PurchaseType.Consumable));
            }
        }
       

        Unibiller.Initialise(products);
    }

    /// <summary>
    /// If the caller passes null, only the flag and the spinner are set up, and the caller must end
    /// them with FinishTransaction or CancelTransaction. If an item is passed, Unibill's completion
    /// or failure event clears the flag.
    /// </summary>
    public void StartTransaction(PurchasableItem item = null)
    {
        // Only one transaction may be pending at a time; the assert catches a second start before
        // the first ends.
        Debug.Assert(!_transactionPending);
        _transactionPending = true;

        // The predicate turns true once a finish, cancel, failure or success handler clears
        // _transactionPending, which is the signal for the spinner to close.
        ModalDialogManager.Instance.ShowWaitingSpinnerDialog(() =>
        {
            return !_transactionPending;
        });

        if (item != null)
        {
            // Sync-on-pause is switched off for the purchase, and OnPurchaseFailed and
            // OnPurchaseSuccess raise the matching enable event with the same Reason string.
            EventManager.Raise(new DisableSyncOnPauseEvent() { Reason = "UniBiller" });
           
            Unibiller.initiatePurchase(item, System.Guid.NewGuid().ToString());
        }
    }

    /// <summary>
    /// Starts the same Unibill purchase as StartTransaction, but only after purchaseDelay seconds,
    /// with its own new GUID.
    /// </summary>
    private System.Collections.IEnumerator PurchaseDelay(PurchasableItem item)
    {

        yield return new WaitForSeconds(purchaseDelay);
        Unibiller.initiatePurchase(item, System.Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Ends a transaction that was started without an item and notifies onFinished; while a store
    /// offer is in flight, this also reaches OnStoreOfferFailed.
    /// </summary>
    public void FinishTransaction()
    {
        _transactionPending = false;
        Debug.Log("Purchase Finished: ", "PurchaseManager");

        if (onFinished != null)
        {
            onFinished();
        }
    }

    public void CancelTransaction()
    {
        _transactionPending = false;
        if (onCancelled != null)
        {
            onCancelled();
        }
    }


 
    /// <summary>
    /// Both steps before the switch run for every failure reason, so the pending flag and
    /// sync-on-pause are restored even when no callback fires.
    /// </summary>
    void OnPurchaseFailed(Unibill.PurchaseFailedEvent failedEvent)
    {
        EventManager.Raise(new EnableSyncOnPauseEvent() { Reason = "UniBiller" });

        _transactionPending = false;
        switch (failedEvent.Reason)
        {  
            case Unibill.PurchaseFailureReason.UserCancelled:

                Debug.Log("Purchase canceled: " + failedEvent.PurchasedItem.Id, "PurchaseManager");
                if (onCancelled != null)
                {
                    onCancelled();
                }

                break;
            // This reason raises no callback and shows no dialog, so a store offer waiting on this
            // purchase keeps its handlers and storedOffer stays set.
            case Unibill.PurchaseFailureReason.ExistingTransaction:
                break;
            default:
                Debug.Log("Purchase failed: " + failedEvent.PurchasedItem.Id, "PurchaseManager");

                MessageBoxConfig messageBoxConfig;
                // The product id goes into the dialog id; for example, a failed item with Id
                // gems_10 gives DialogIAPPurchaseFailed-gems_10.
                String dialogId = "DialogIAPPurchaseFailed-" + failedEvent.PurchasedItem.Id;
                messageBoxConfig = new MessageBoxConfig(
                    I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_ERROR_TITLE"),
                    I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_ERROR_MESSAGE"),
                    MessageBoxConfig.ButtonConfig.Accept,
                    null,
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    MessageBoxConfig.Size.Normal,
                    true,
                    true,
                    true,
                    dialogId,
                    0,
                    MessageBoxConfig.Button.Close);

                EventManager.Raise(new ShowMessageBoxEvent(messageBoxConfig));

                if (onFailed != null)
                {
                    onFailed();
                }

                break;
        }


    }

     void OnPurchaseSuccess(Unibill.PurchaseEvent purchaseEvent)
    {
        EventManager.Raise(new EnableSyncOnPauseEvent() { Reason = "UniBiller" });
        PurchasableItem item = purchaseEvent.PurchasedItem;

        _transactionPending = false;

        Debug.Log("Purchase Success: " + item.Id, "PurchaseManager");


        var purchaseCurrencyParams = new SportsData.TransformApi.PurchaseCurrencyParams();
        purchaseCurrencyParams.BillingPlatform = Unibiller.BillingPlatform.ToString();
        purchaseCurrencyParams.BundleID = item.LocalId;

        GameStateManager gameStateManager = GameStateManager.Instance;
        UserData user = gameStateManager.GetGameStateProxy(SportsData.TeamType.UserTeam).user;

        // Integer division truncates; for example, 125500 ticks gives a SessionTime of 125.
        int timePlayed = MainBootstrap.SessionTimeTicks / 1000;
        purchaseCurrencyParams.SessionTime = timePlayed;
        purchaseCurrencyParams.SessionNumber = user.sessionNumber;
        purchaseCurrencyParams.PremiumBalance = user.currency.balance[CurrencyType.Premium];
        purchaseCurrencyParams.StandardBalance = user.currency.balance[SportsData.CurrencyType.Standard];

        // Finds the store item type whose table lists this product's LocalId, and the first match
        // wins. If none matches, StoreItemType keeps the value that a new PurchaseCurrencyParams
        // starts with.
        IAPStoreDataDict iapData = gameStateManager.tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];
        foreach (IAPStoreItemType iapType in iapData.Keys)
        {
            IAPStoreData data = iapData[iapType];
            if (data.IdToItemNameMap.ContainsKey(item.LocalId))
            {
                purchaseCurrencyParams.StoreItemType = iapType;
                break;
            }            
        }

        // Premium and standard items set the matching currency. Card packs leave CurrencyType at
        // its initial value, and that value becomes the reward's currency key below.
        switch (purchaseCurrencyParams.StoreItemType)
        {
            case IAPStoreItemType.IAP_PREMIUM_STORE_ITEM:
                purchaseCurrencyParams.CurrencyType = CurrencyType.Premium;
                break;
            case IAPStoreItemType.IAP_STANDARD_STORE_ITEM:
                purchaseCurrencyParams.CurrencyType = CurrencyType.Standard;
                break;
            case IAPStoreItemType.IAP_CARDPACK_STORE_ITEM:
                break;

            default:
                Debug.LogError("No StoreItemType specified during purchase", "PurchaseManager");
                break;
        }
        
        purchaseCurrencyParams.KochavaID = "YOUR_KOCHAVA_APP_GUID";

        // These stay empty on editor platforms, so the server gets an empty Receipt and ReceiptID
        // there.
        string base64Data = string.Empty;
        string base64Signiture = string.Empty;
        string developerPayload = string.Empty;

        // Parsing the Platform specific data so it is in correct format for server
        switch (Application.platform)
        {

            case RuntimePlatform.IPhonePlayer:

                // On iOS the whole receipt text is base64-encoded as the Receipt. The ReceiptID is
                // the transaction-id read from the base64 purchase-info value nested inside that
                // receipt.
                byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(purchaseEvent.Receipt);
                base64Data = System.Convert.ToBase64String (dataBytes);
                // Null when the receipt has no purchase-info key, which the else branch handles.
                string base64iOSposinfoData = GetValueFromAppleReceiptFormat(purchaseEvent.Receipt, "purchase-info");
                if( base64iOSposinfoData != null )
                {
                    Debug.Log( "ENCODED:", "PurchaseManager" );
                    Debug.Log( base64iOSposinfoData, "PurchaseManager" );

                    // base 64 decode the string
                    byte[] bytes = System.Convert.FromBase64String(base64iOSposinfoData);

                    // convert that back to a string
                    string posInfo = System.Text.Encoding.UTF8.GetString(bytes);

                    // parse the transaction-id out
                    Debug.Log( "DECODED:", "PurchaseManager" );
                    Debug.Log( posInfo, "PurchaseManager" );
                    // The decoded info uses the same quoted key-and-value layout, so the same
                    // parser reads it; developerPayload becomes null if transaction-id is absent.
                    developerPayload = GetValueFromAppleReceiptFormat(posInfo, "transaction-id");
                }
                else
                {
                    Debug.LogWarning( "Unable to find the purchase info in the IAP receipt", "PurchaseManager" );
                }

                break;

            case RuntimePlatform.Android:

                // On Android the receipt is a JSON object of strings. The json, signature and
                // developerPayload members are all required, because the Dictionary indexer throws
                // KeyNotFoundException for a missing key.
                Dictionary<string,string> rRequestPayLoad = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,string>> (purchaseEvent.Receipt);
               
                // We need the Json string (which has developer id in it)
                string googlejson = rRequestPayLoad["json"];
                // The raw purchase JSON and the signature are also sent unencoded, each in its own
                // field.
                purchaseCurrencyParams.GooglePlayPurchaseData = googlejson;

                byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(googlejson);

                // We need the signature
                string googleSignature = rRequestPayLoad["signature"];
                purchaseCurrencyParams.GooglePlayDataSignature = googleSignature;
                byte[] sigBytes = System.Text.Encoding.UTF8.GetBytes(googleSignature);
                
                // We use standard bin format to get the data ready for delivery
                List<byte> rDataBytes = new List<byte> ();
                // The Receipt layout is the JSON bytes, a zero byte, the signature bytes and
                // another zero byte; for example, json "ab" and signature "c" give bytes 61 62 00
                // 63 00, which encode to base64 YWIAYwA=.
                rDataBytes.AddRange (jsonBytes);
                rDataBytes.Add ((byte)0);
                rDataBytes.AddRange (sigBytes);
                rDataBytes.Add ((byte)0);
                byte[] finalBytes = rDataBytes.ToArray();

                base64Data = System.Convert.ToBase64String (finalBytes);

                // Finally, can get the dev logging string
                developerPayload = rRequestPayLoad ["developerPayload"];

                break;

            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                break;

            // Other platforms assert and carry on with empty receipt fields.
            default:
                Debug.Assert(false, "Not yet implemented");
                break;
        }

        purchaseCurrencyParams.Receipt = base64Data;
        purchaseCurrencyParams.ReceiptID = developerPayload;
        purchaseCurrencyParams.StoreOffer = string.Empty;
        // The offer key links this IAP to a store offer started by PurchaseStoreOffer; without an
        // offer, StoreOffer stays empty.
        if( storedOffer != null )
        {
            purchaseCurrencyParams.StoreOffer = storedOffer.GetOfferKey();
        }

        // The transform returns AmountPurchased and an optional PurchaseBonusReward, which are
        // used below; the current transaction is then sent to the server, tagged onPurchased.
        var result = gameStateManager.DoTransformWithResult<SportsData.TransformApi.PurchaseCurrencyParamsOut, SportsData.TransformApi.PurchaseCurrencyParams>(SportsData.TransformApi.PurchaseCurrency, purchaseCurrencyParams);

        gameStateManager.SendCurrentTransactionToServer("onPurchased");

        Dictionary<string,string> keyValues = new Dictionary<string,string>();
        keyValues["[IAP_PACK]"] = item.localizedTitle;
        keyValues["[x]"] = result.AmountPurchased.ToString();
        keyValues["[C]"] = I2.Loc.LocalizationManager.GetTermTranslation("Store Items/CURRENCY_TYPE_Premium");


        string title = string.Empty;
        string message = string.Empty;

        // Currency items use the plain completion title, while other items, such as card packs,
        // put the item's localized title in front of it.
        if( purchaseCurrencyParams.StoreItemType == IAPStoreItemType.IAP_PREMIUM_STORE_ITEM ||
            purchaseCurrencyParams.StoreItemType == IAPStoreItemType.IAP_STANDARD_STORE_ITEM )
        {
            title = I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_COMPLETE_TITLE");
            message= I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_COMPLETE_MESSAGE");
        }
        else
        {
            title = string.Format("{0} {1}", item.localizedTitle, I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_COMPLETE_TITLE"));
            message= I2.Loc.LocalizationManager.GetTermTranslation("Store Items/IAP_PREMIUM_PURCHASE_COMPLETE_MESSAGE");
        }

        GeneralReward reward = new GeneralReward();
        reward.Currency = new Dictionary<CurrencyType, int>();
        reward.Currency[purchaseCurrencyParams.CurrencyType] = result.AmountPurchased;
        reward.Title = title;

        // Only an EnergyExtension bonus is copied into the reward, as Timer energy; all other
        // bonus types are dropped.
        if (result.PurchaseBonusReward != null)
        {
            switch (result.PurchaseBonusReward.BonusRewardType)
            {
                case BonusRewardType.EnergyExtension:
                    reward.EnergyExtension = new Dictionary<EnergyType, int>();
                    reward.EnergyExtension[SportsData.EnergyType.Timer] = result.PurchaseBonusReward.Amount;
                    break;
                default:
                    // ignore all other types, we don't use them
                    break;
            }

        }

        // While a store offer is in flight, OnStoreOfferSuccess is one of the listeners, and it
        // claims the offer.
        if (onPurchased != null)
        {
            onPurchased(reward);
        }
    }

    /// <summary>
    /// Splits on double quotes and returns the token two places after the first token that equals
    /// key, skipping the separator between them. For example, "purchase-info" = "abc"; splits into
    /// "", purchase-info, " = ", abc, ";", so the key at index 1 yields abc. Returns null if the
    /// key is absent or has fewer than two tokens after it.
    /// </summary>
    string GetValueFromAppleReceiptFormat(string input, string key)
    {
        string[] components = input.Split('\"');

        int keyIndex = System.Array.IndexOf(components, key);

        if (keyIndex >= 0 &&
            keyIndex < components.Length - 2)
        {
            return components[keyIndex + 2];
        }

        return null;
    }

    /// <summary>
    /// Offers with a card pack are claimed directly, and offers tied to an IAP store item start a
    /// real purchase that finishes through the temporary handlers. An offer with neither, or one
    /// that cannot be claimed, reports false right away.
    /// </summary>
    public void PurchaseStoreOffer(ClientInterfaces.IStoreOffer storeOffer, bool fromStore, System.Action<bool, GeneralReward> callBack)
    {
        //This is set in order to prevent double purchases.
        if(storedOffer != null)
        {
            // Rejects a second offer while one is in flight, reporting false with an empty reward.
            callBack(false, new GeneralReward());
            return;
        }

        string packId = storeOffer.GetOfferCardPack();
        string storeId = storeOffer.GetIAPStoreItem();
        this.fromStore = fromStore;

        if (storeOffer.CanClaimOffer() == SportsData.StoreOfferClaimResult.Ok)
        {
            // Claims won't need to use any IAP functionality
            if (!string.IsNullOrEmpty(packId))
            {
                storeOffer.ClaimOffer(fromStore, callBack);
            }
            else if (!string.IsNullOrEmpty(storeId))
            {
                // Set before the purchase starts, so it blocks re-entry and lets OnPurchaseSuccess
                // send the offer key.
                storedOffer = storeOffer; 
                IAPStoreItem pack = GameStateManager.Instance.tuning.prices.IAPStoreItems[storeId];
              
                // Every way the transaction can end other than success goes to OnStoreOfferFailed,
                // including FinishTransaction. Each handler removes all four subscriptions, so
                // they don't pile up across offers.
                onCancelled += OnStoreOfferFailed;
                onFailed += OnStoreOfferFailed;
                onFinished += OnStoreOfferFailed;
                onPurchased += OnStoreOfferSuccess;
                storeOfferCallBack = callBack;

                IAPStoreDataDict iapData = GameStateManager.Instance.tuning.prices.IAPStores[Unibiller.BillingPlatform.ToString()];

                // determine what go google player id we need in order to start the purchase
                var iapID = iapData[IAPStoreItemType.IAP_PREMIUM_STORE_ITEM].ItemNameToId(storeId);
                // The store item name is looked up in the premium table, then standard, then card
                // pack, and the first non-empty id wins.
                if (string.IsNullOrEmpty(iapID))
                {
                    iapID = iapData[IAPStoreItemType.IAP_STANDARD_STORE_ITEM].ItemNameToId(storeId);
                }
                if (string.IsNullOrEmpty(iapID))
                {
                    iapID = iapData[IAPStoreItemType.IAP_CARDPACK_STORE_ITEM].ItemNameToId(storeId);
                }

                PurchasableItem purchasableItem = Unibiller.GetPurchasableItemByLocalId(iapID);
                // With a non-null item this starts the Unibill purchase. A null item would only
                // show the spinner, and the offer would wait for FinishTransaction or
                // CancelTransaction.
                StartTransaction(purchasableItem);
            }
            else
            {
                Debug.LogError("Error with store offer, Invalid tuning Data.");
                callBack(false, new GeneralReward());
            }
        }
        else
        {
            callBack(false, new GeneralReward());
        }
    }

    /// <summary>
    /// Unhooks all four offer handlers and frees storedOffer for the next offer. Because the
    /// callback is nulled after use, the caller gets false at most once.
    /// </summary>
    void OnStoreOfferFailed()
    {
        onCancelled -= OnStoreOfferFailed;
        onFailed -= OnStoreOfferFailed;
        onFinished -= OnStoreOfferFailed;
        onPurchased -= OnStoreOfferSuccess;
        storedOffer = null;

        if( storeOfferCallBack != null )
        {
            storeOfferCallBack(false, new GeneralReward());
            storeOfferCallBack= null;
        }
    }

    /// <summary>
    /// After unhooking, the caller's callback goes to ClaimOffer, so the caller's result comes from
    /// the claim and not from the IAP reward passed in here.
    /// </summary>
    void OnStoreOfferSuccess(GeneralReward reward)
    {
        onCancelled -= OnStoreOfferFailed;
        onFailed -= OnStoreOfferFailed;
        onFinished -= OnStoreOfferFailed;
        onPurchased -= OnStoreOfferSuccess;
        storedOffer.ClaimOffer(fromStore, storeOfferCallBack);
        // Cleared only after ClaimOffer returns, so another offer is still rejected while the
        // claim runs.
        storedOffer = null;

    }

    /// <summary>
    /// Energy store items do not use IAP: the PurchaseEnergyStoreItem transform runs with the item
    /// id, and its reward goes straight to onPurchased.
    /// </summary>
    internal void PurchaseEnergyStoreItem(EnergyStoreItem storeItem)
    {
        SportsData.TransformApi.PurchaseEnergyStoreItemParams request = new SportsData.TransformApi.PurchaseEnergyStoreItemParams();
        request.storeItemId = storeItem.ItemId;
        SportsData.TransformApi.PurchaseEnergyStoreItemResult purchaseEnergyStoreItemResult = GameStateManager.Instance.DoTransformWithResult<SportsData.TransformApi.PurchaseEnergyStoreItemResult, SportsData.TransformApi.PurchaseEnergyStoreItemParams>(SportsData.TransformApi.PurchaseEnergyStoreItem, request);

        if (onPurchased != null)
        {
            onPurchased(purchaseEnergyStoreItemResult.reward);  
        }
    }
}
