/*
 * Drives the in-game store screen, with tabs for premium currency, secondary currency, energy,
 * card packs and special offers. Currency and energy rows are built once in OnFirstTimeInitialize
 * from the store contents. Card packs and special offers are rebuilt by coroutines on every
 * transition in and returned to object pools on transition out. Tab changes go through
 * SetActiveTab, which updates the cached SetupParams and swaps scrollers behind an animation. Item
 * clicks register PurchaseManager callbacks that route the reward to either the general reward
 * flow or the slot machine screen, and every outcome handler removes those callbacks again. Deep
 * link events are parsed here and can switch tabs, start purchases or open other screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using ClientInterfaces;
using dortelor.tech.ObjectPool;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Analytics = dalnevex.soccer.Analytics;

public class UIScreen_Store : UIScreen
{
    /// <summary>
    /// Model passed to Setup and cached by the screen. Its TabType is rewritten by SetActiveTab, so
    /// the cached copy always names the tab last shown, and ShowReward uses it again to rebuild the
    /// screen.
    /// </summary>
    public class SetupParams : IModel
    {
        public Scenes PreviousScene;
        public StoreIAPTabType TabType;
        public bool SendAdzoneEvent;

        /// <summary>
        /// Defaults open the card packs tab and send the adzone analytics event; callers change the
        /// fields after construction when they need another tab.
        /// </summary>
        public SetupParams(Scenes previousScene)
        {
            Id = "StoreSetupParams";
            PreviousScene = previousScene;
            TabType = StoreIAPTabType.CardPacks;
            SendAdzoneEvent = true;
        }

        public string Id { get; set; }
    }

    [Serializable]
    public class StoreTab
    {
        public StoreIAPTabType _tabType;
        public GameObject _scroller;
        public GameObject _scrollerGroup;
        public GameObject _button;
        public GameObject _buttonToggleBG;
    }

    /// <summary>
    /// Prefix for tab analytics; the tab enum name is appended, so the energy tab sends
    /// "ui.screen.store.Energy".
    /// </summary>
    private const string ANALTYICS_EVENT_UI_STORE = "ui.screen.store.";
    /// <summary>
    /// Count of packs passed to TestStoreContents when the screen runs standalone.
    /// </summary>
    public int numTestDebugPacks = 2;
    [SerializeField] private GameObject IAPPremiumCurrencyPrefab;
    [SerializeField] private GameObject IAPSecondaryCurrencyPrefab;
    [SerializeField] private GameObject CardPackPrefab;
    [SerializeField] private GameObject RewardedVideoPrefab;
    [SerializeField] private GameObject OfferWallPrefab;
    [SerializeField] private GameObject EnergyExtensionPurchaseBonusPrefab;
    [SerializeField] private GameObject EnergyPurchasePrefab;
    [SerializeField] private GameObject GameEnergy;
    [SerializeField] private GameObject EventEnergy;
    [SerializeField] private GameObject GameEnergyVideo;
    [SerializeField] private GameObject EventEnergyVideo;
    [SerializeField] private GameObject GameEnergyBigBundle;
    [SerializeField] private GameObject EventEnergyBigBundle;

    [SerializeField] private Scroller StoreOfferScroller;

    [SerializeField] private StoreOfferViewModel StoreOfferPrefab;
    [SerializeField] private StoreOfferCombinedView StoreOffersCombinedPrefab;

    [SerializeField] private GameObject scrollBar;
    private IStoreContents storeContents;
    [SerializeField] private Transform SingleCardParent;

    [SerializeField] private List<StoreTab> _storeTabs;
    private List<GameObject> _StoreOfferViewModels;
    /// <summary>
    /// Starts at Specials so that a first Setup asking for any other tab counts as a change in
    /// SetActiveTab and refreshes buttons and scrollers.
    /// </summary>
    private StoreIAPTabType _activeTab = StoreIAPTabType.Specials;
    private List<IAPUIItem> _premiumCurrencyItems;
    private List<IAPUIItem> _standardCurrencyItems;
    private List<IAPUIItem> _cardPackItems;
    private List<IAPUIItem> _energyItems;
    private Scenes _previousScene = Scenes.None;
    /// <summary>
    /// Bonus read from the store contents by UpdateEnergyExtenstionPurchaseBonus and read back when
    /// each currency row is decorated.
    /// </summary>
    private SportsData.PurchaseBonus _activePurchaseBonus;
    /// <summary>
    /// Card pack tab contents from the last SpawnCardPackItems run; holds pooled offer views,
    /// pooled combined views and plain instantiated card packs, each released in its own way on the
    /// next rebuild.
    /// </summary>
    private List<GameObject> packs = new List<GameObject>();
    private List<EventManager.EventListenerHandle> _eventlisteners;
    /// <summary>
    /// Set by TutorialPurchasePack and consumed once by ShowReward to choose the post-tutorial
    /// screen instead of returning to the store.
    /// </summary>
    private bool isTutorialPack = false;

    protected override void Awake()
    {
        // Pools are created before base.Awake so any setup done there can already spawn offer
        // views. Single offers are pre-filled with 7 instances; combined views start empty and
        // grow on demand in _SpawnStoreOfferViewModel.
        this.CreatePool(StoreOfferPrefab, 7, StoreOfferViewModel.sOnOfferCreate, StoreOfferViewModel.sOnOfferSpawn,
            StoreOfferViewModel.sOnOfferRecycle);
        this.CreatePool(StoreOffersCombinedPrefab, 0, StoreOfferCombinedView.sOnOfferCreate,
            StoreOfferCombinedView.sOnOfferSpawn, StoreOfferCombinedView.sOnOfferRecycle);

        base.Awake();
    }

    private void CreatePool<T>(T prefab, int size, ObjectPool.PrefabOnCreateFn prefabOnCreate,
        ObjectPool.PrefabOnSpawnFn prefabOnSpawn, ObjectPool.PrefabOnRecycleFn prefabOnRecycle)
        where T : Component
    {
        // Pooled instances spawn active, and the view classes' static callbacks run on create,
        // spawn and recycle.
        ObjectPool.CreatePool(prefab,
            new ObjectPool.LifetimeRules
            {
                requestedPoolSize = size, spawnAsActive = true, prefabOnCreate = prefabOnCreate,
                prefabOnSpawn = prefabOnSpawn, prefabOnRecycle = prefabOnRecycle
            }
        );
    }

    void Start()
    {
        // Listeners are registered on Start and removed in OnDestroy.
        _eventlisteners = new List<EventManager.EventListenerHandle>();
        RegisterEventListeners();

        // Normal contents are created first; the standalone branch replaces them with test
        // contents and then runs the screen's own lifecycle in order (first-time init, Setup,
        // transition in), since no screen manager drives it in that mode.
        storeContents = new StoreContents();
        if (standAlone)
        {
            storeContents = new TestStoreContents(numTestDebugPacks);
            OnFirstTimeInitialize();
            Setup(new SetupParams(Scenes.Store));
            OnPreTransitionIn();
        }
    }

    private void OnDestroy()
    {
        UnregisterEventListeners();
    }

    private void RegisterEventListeners()
    {
        // Only the deep link listener is kept as a handle; the tutorial and reboot listeners are
        // removed by name in UnregisterEventListeners.
        _eventlisteners.Add(
            EventManager.AddListener<SwrveDeeplinkEvent>(OnHandleSwrveDeepLink));
        EventManager.AddListener<TutorialCompleteEvent>(OnTutorialComplete);
        EventManager.AddListener<RebootEvent>(OnRebootEvent);
    }

    /// <summary>
    /// On reboot both offer pools are destroyed so that pooled views are not carried across the
    /// restart; each prefab is checked for null before its pool is destroyed.
    /// </summary>
    private void OnRebootEvent(RebootEvent e, object target)
    {
        //Fix for IGC-4007 - To clear pools on reboot.
        if (StoreOffersCombinedPrefab != null)
        {
            ObjectPool.DestroyPool(StoreOffersCombinedPrefab);
        }

        if (StoreOfferPrefab != null)
        {
            ObjectPool.DestroyPool(StoreOfferPrefab);
        }
    }

    /// <summary>
    /// Removes handle-based listeners first, then the two registered by delegate, and clears the
    /// handle list so a second call does nothing extra.
    /// </summary>
    private void UnregisterEventListeners()
    {
        foreach (var item in _eventlisteners)
        {
            item.Remove();
        }

        EventManager.RemoveListener<RebootEvent>(OnRebootEvent);
        EventManager.RemoveListener<TutorialCompleteEvent>(OnTutorialComplete);
        _eventlisteners.Clear();
    }

    /// <summary>
    /// Builds the persistent currency and energy rows once. The energy bonus decoration must run
    /// after both currency spawns, because it walks the lists they fill.
    /// </summary>
    public override void OnFirstTimeInitialize()
    {
        base.OnFirstTimeInitialize();
        SpawnPremiumCurrencyItems();
        SpawnSecondaryCurrencyItems();
        SpawnEnergyItems();
        UpdateEnergyExtenstionPurchaseBonus();
    }

    /// <summary>
    /// Appends the active tab to the base key, giving "&lt;base key&gt;_CardPacks" on the card
    /// packs tab, so the infographic differs per tab; it asserts that a cached SetupParams exists.
    /// </summary>
    public override string GetScreenInfographicKey()
    {
        SetupParams model = GetCachedModel<SetupParams>();
        Debug.Assert(model != null, "NULL Store Model!");
        string infokey = base.GetScreenInfographicKey() + "_" + model.TabType.ToString();
        return infokey;
    }

    /// <summary>
    /// Stores where the store was opened from, for BackButtonSelected, and switches to the
    /// requested tab.
    /// </summary>
    protected override void OnSetup(IModel model, bool cachedModel)
    {
        var setupParams = (SetupParams)model;
        _previousScene = setupParams.PreviousScene;
        SetActiveTab(setupParams.TabType, setupParams.SendAdzoneEvent);
    }

    protected override void OnPreTransitionIn()
    {
        // The top menu overlay may not exist, so it is checked before syncing its currency
        // display.
        var topMenu = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();
        if (topMenu != null)
        {
            topMenu.SyncCurrencyDisplay();
        }

        // Applies the active tab directly without animation: highlight, visibility and raycast
        // blocking all follow _activeTab, so hidden scrollers cannot take touches.
        foreach (StoreTab tab in _storeTabs)
        {
            tab._buttonToggleBG.SetActive(tab._tabType == _activeTab);
            tab._scroller.SetActive(tab._tabType == _activeTab);
            tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = tab._tabType == _activeTab;
        }

        Analytics.SendEventWithDefaults(ANALTYICS_EVENT_UI_STORE + _activeTab.ToString());
        base.OnPreTransitionIn();
        // Special offers are skipped during the tutorial flow; card packs are always rebuilt, and
        // SpawnCardPackItems limits itself to the tutorial pack in that flow.
        if (!TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
        {
            StartCoroutine(SpawnSpecialOffers());
        }
        StartCoroutine(SpawnCardPackItems());
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        // Stops spawn and tab animation coroutines so they cannot touch views after the screen has
        // left.
        StopAllCoroutines();

        foreach (StoreTab tab in _storeTabs)
        {
            tab._scroller.SetActive(false);
            tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        // Returns special-offer views to their pools. Each entry holds either a single offer view
        // or a combined view, so the single view component is checked first and the combined one
        // is used otherwise.
        if (_StoreOfferViewModels != null)
        {
            foreach (var item in _StoreOfferViewModels)
            {
                StoreOfferViewModel offerViewModel = item.GetComponent<StoreOfferViewModel>();
                if (offerViewModel != null)
                {
                    offerViewModel.Recycle();
                }
                else
                {
                    item.GetComponent<StoreOfferCombinedView>().Recycle();
                }
            }

            _StoreOfferViewModels.Clear();
        }
    }

    /// <summary>
    /// Does the full switch only when the tab changes: rewrites the cached model's TabType, asks
    /// for the infographic to refresh, updates button highlights and raycasts, then swaps scrollers
    /// in SwapTabAnim. The tab analytics event is sent on every call, and the adzone event only
    /// when asked. Requires a cached SetupParams.
    /// </summary>
    public void SetActiveTab(StoreIAPTabType tabType, bool sendAdzoneEvent = true)
    {
        if (_activeTab != tabType)
        {
            _activeTab = tabType;

            GetCachedModel<SetupParams>().TabType = tabType;
            EventManager.Raise(new RefreshScreenInfographicEvent());
            foreach (StoreTab tab in _storeTabs)
            {
                tab._buttonToggleBG.SetActive(tab._tabType == _activeTab);
                tab._scroller.GetComponent<CanvasGroup>().blocksRaycasts = tab._tabType == _activeTab;
            }

            StartCoroutine(SwapTabAnim());
        }

        Analytics.SendEventWithDefaults(ANALTYICS_EVENT_UI_STORE + _activeTab.ToString());
        if (sendAdzoneEvent)
        {
            Analytics.SendEventWithDefaults($"client.adzone.store.{_activeTab.ToString()}");
        }
    }

    /// <summary>
    /// Integer overload that casts to the enum and always sends the adzone event.
    /// </summary>
    public void SetActiveTab(int tab)
    {
        SetActiveTab((StoreIAPTabType)tab);
    }

    private IEnumerator SwapTabAnim()
    {
        // Skips the out and in animations when one is already playing or the store is not the
        // current screen; the scroller swap still happens in that case, only without animation.
        bool isAnimPlaying = _animationComp.isPlaying || ScreenManager.Instance.CurrentScreen != Scenes.Store;

        if (!isAnimPlaying)
        {
            _animationComp.Play("UI_Store_SwapTab_Out");

            // Waits until the out animation ends so the scrollers are swapped while the content is
            // hidden.
            while (_animationComp.isPlaying)
            {
                yield return null;
            }
        }

        foreach (StoreTab i in _storeTabs)
        {
            i._scroller.SetActive(i._tabType == _activeTab);
        }

        if (!isAnimPlaying)
        {
            _animationComp.Play("UI_Store_SwapTab_In");

            while (_animationComp.isPlaying)
            {
                yield return null;
            }
        }
    }

    private void OnTutorialComplete(TutorialCompleteEvent e, object target)
    {
    }

    /// <summary>
    /// Parses a deep link of the form "action|argument|...": each token is trimmed and lowercased,
    /// except tournament ids, offer keys and reward types, which keep their case. For example
    /// "Store | Bucks" becomes "store" then "bucks" and opens the secondary currency tab.
    /// </summary>
    private void OnHandleSwrveDeepLink(SwrveDeeplinkEvent evt, object target)
    {
        //[Store Swrvetalk can be to cards/gold/bucks ex:store|cards]

        const char ACTION_DELIMITER = '|';
        string eventString = evt.EventString;
        // Split always returns at least one element, so an empty string reaches the switch as an
        // empty token and ends in the default case.
        string[] sSplitString = eventString.Split(ACTION_DELIMITER);
        int splitIndex = 0;

        string token = String.Empty;
        if (splitIndex < sSplitString.Length)
        {
            token = sSplitString[splitIndex++].Trim().ToLower(); //set lower case to avoid case issue.
            switch (token)
            {
                case "store":
                    // Falls back to the premium currency tab when the second token is missing or
                    // unknown; for example "store" alone logs an error and opens that tab.
                    StoreIAPTabType newTabType = StoreIAPTabType.PremiumCurrency;
                    if (splitIndex < sSplitString.Length)
                    {
                        token = sSplitString[splitIndex++].Trim().ToLower(); //set lower case to avoid case issue.
                        switch (token)
                        {
                            case "cards":
                                newTabType = StoreIAPTabType.CardPacks;
                                break;
                            case "gold":
                                newTabType = StoreIAPTabType.PremiumCurrency;
                                break;
                            case "bucks":
                                newTabType = StoreIAPTabType.SecondaryCurrency;
                                break;
                            default:
                                Debug.LogError("Invalid SwrveTalk 'store' Action specified. Defaulting to 'gold'");
                                break;
                        }
                    }
                    else
                    {
                        Debug.LogError("Invalid SwrveTalk 'store' Action specified. No Action specified.");
                    }

                    // If the store is not showing, the screen manager navigates to it with the
                    // tab; otherwise the tab is switched in place.
                    if (ScreenManager.Instance.CurrentScreen != Scenes.Store)
                    {
                        ScreenManager.Instance.GoToStore(newTabType);
                    }
                    else
                    {
                        SetActiveTab(newTabType);
                    }
                    break;

                case "purchase":

                    if (splitIndex < sSplitString.Length)
                    {
                        token = sSplitString[splitIndex++].Trim().ToLower(); //set lower case to avoid case issue.
                        switch (token)
                        {
                            case "iap":
                                // The iap case builds the full product id by adding a fixed prefix
                                // to the third token, then registers purchase listeners with the
                                // normal success handler before starting the transaction.
                                var id = "com.mirorex.google.bbfootball." + sSplitString[splitIndex];
                                var item = Unibiller.GetPurchasableItemByLocalId(id);
                                if (item != null)
                                {
                                    RegisterPurchaseListeners();
                                    PurchaseManager.Instance.StartTransaction(item);
                                }
                                else
                                {
                                    Debug.LogError("Unable to find purchaseable item for itemID: " + id);
                                }

                                break;
                            case "cardpack":
                                break;
                            default:
                                Debug.LogError("Trying to specify a purchase with unsupported purchase type: " + token);
                                break;
                        }
                    }

                    break;
                case "tournaments":
                    if (splitIndex < sSplitString.Length)
                    {
                        string desiredTournamentId = sSplitString[splitIndex++].Trim();
                        TournamentManager tm = TournamentManager.Instance();
                        // SetSelectedTournament returns whether the id matched. On a miss, the
                        // assert message lists every known id with a trailing comma, or "None"
                        // when the list is empty.
                        bool tournamentExists = tm.SetSelectedTournament(desiredTournamentId, true);
                        if (tournamentExists)
                        {
                            TournamentUtil.SelectTournament(tm, tm.SelectedTournament);
                        }
                        else
                        {
                            string possibleIds = String.Empty;
                            foreach (ITournament tournament in tm.Tournaments)
                            {
                                possibleIds += tournament.Id + ", ";
                            }
                            if (possibleIds.Length < 1)
                            {
                                possibleIds = "None";
                            }
                            Debug.Assert(false, string.Format("Cannot go to tournament '{0}'!  Possible IDs are: '{1}'", desiredTournamentId, possibleIds));
                        }
                    }
                    else
                    {
                        // Try to go to the tournament mode screen (player may have multiple tournaments)
                        bool tournamentMapHandled = TournamentUtil.TryGoToTournamentModeScreen(PreviousScreenBehaviour.Add);

                        Debug.Assert(tournamentMapHandled, "No tournaments exist!");
                    }
                    break;
                case "request_notification_permission":
                    Analytics.RequestPushPermissions();
                    break;
                case "activate_store_offer":
                    if (splitIndex < sSplitString.Length)
                    {
                        var offerKey = sSplitString[splitIndex++].Trim();
                        GameStateManager gsm = Manager<GameStateManager>.Instance;
                        GameStateProxy gsp = gsm.GetGameStateProxy(TeamType.User);
                        StoreOfferState store = gsp.GetDocument<StoreOfferState>();
                        // The offer is activated only when the claim check against server time and
                        // the store offer tuning returns Success; any other result is ignored
                        // without logging.
                        StoreOfferClaimResult canClaimOffer = store.CanClaimOffer(offerKey, ServerTime.UtcNowTicks,
                            gsp.tuning.storeoffers, gsp);
                        if (canClaimOffer == StoreOfferClaimResult.Success)
                        {
                            var activateStoreOfferParams =
                                new TransformApi.ActivateStoreOfferParams
                                {
                                    offerKey = offerKey,
                                    billingPlatform = Unibiller.BillingPlatform.ToString()
                                };
                            gsm.DoTransform<TransformApi.ActivateStoreOfferParams>(TransformApi.ActivateStoreOffer,
                                activateStoreOfferParams);
                        }
                    }
                    break;
                case "rewarded_video":
                    if (splitIndex < sSplitString.Length)
                    {
                        string rewardType = sSplitString[splitIndex++].Trim();
                        RewardedVideoManager.Instance.ShowVideo(rewardType, null);
                    }
                    break;
                case "tapjoy_offerwall":
                    if (splitIndex < sSplitString.Length)
                    {
                        var rewardType = sSplitString[splitIndex++].Trim();
                        OfferWallManager.Instance.ShowOfferWall();
                    }
                    break;
                default:
                    Debug.LogError("Invalid SwrveTalk Action specified. Defaulting to OpenURL");
                    // Unknown actions treat the whole event string as a URL and open it.
                    Application.OpenURL(evt.EventString);
                    break;
            }
        }
        else
        {
            Debug.LogError("Invalid SwrveTalk Action specified. Defaulting to OpenURL");
            Application.OpenURL(evt.EventString);
        }
    }

    public override void BackButtonSelected()
    {
        Analytics.SendEventWithDefaults("ui.screen.store.BackButton");

		// When the store was opened from the upgrade screen, that entry is popped if it is still
		// the manager's previous scene, and the target becomes whatever the manager now records as
		// previous.
		if (_previousScene == Scenes.Upgrade)
        {
            if (_previousScene == ScreenManager.Instance.PreviousScene)
            {
                ScreenManager.Instance.PopPreviousScene();
            }

            _previousScene = ScreenManager.Instance.PreviousScene;
        }

		// Goes back to the remembered scene unless it is None, listed in SceneTracker.DoNoTrack,
		// or KnockOut; those cases fall back to the base behaviour.
		if (_previousScene != Scenes.None && !SceneTracker.DoNoTrack.Contains(_previousScene) &&
			_previousScene != Scenes.KnockOut)
		{
            ScreenManager.Instance.GoBackToScreen(_previousScene);
		}
		else
        {
            base.BackButtonSelected();
        }

        // Clears the remembered scene so a later back press without a new Setup does not reuse it.
        _previousScene = Scenes.None;
    }

    /// <summary>
    /// With no back target defined, the store returns to the play mode screen.
    /// </summary>
    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    //ENERGY EXTENSION CODE BLOCK BEGIN
    private void UpdateEnergyExtenstionPurchaseBonus()
    {
        // Reads the current bonus again; only a bonus of type "EnergyExtension" turns on the
        // energy decoration for both currency lists.
        _activePurchaseBonus = storeContents.GetPurchaseBonus();
        bool energyBonusActive = _activePurchaseBonus != null && _activePurchaseBonus.Type == "EnergyExtension";

        UpdateEnergyExtenstionPurchaseBonusCurrencyItems(energyBonusActive, _premiumCurrencyItems,
            IAPStoreItemType.premiumCurrency);
        UpdateEnergyExtenstionPurchaseBonusCurrencyItems(energyBonusActive, _standardCurrencyItems,
            IAPStoreItemType.secondaryCurrency);
    }

    private void UpdateEnergyExtenstionPurchaseBonusCurrencyItems(bool energyBonusActive, List<IAPUIItem> items,
        IAPStoreItemType currencyItemType)
    {
        // For each currency row, the energy tab is hidden first and shown again only when the
        // row's item maps to a bonus reward of type Energy, so rows lose stale badges when the
        // bonus ends.
        foreach (IAPUIItem item in items)
        {
            IAPUICurrencyItem currency = item as IAPUICurrencyItem;
            if (currency != null)
            {
                Transform energyTab = FindChildTransform(currency.transform, "BG_EnergyTab");
                energyTab.gameObject.SetActive(false);

                if (energyBonusActive)
                {
                    string billingPlatformString = Unibiller.BillingPlatform.ToString();
                    IAPStoreDataDict allDefaultEnergyPromos = storeContents.GetEnergyBonus();

                    string itemId = currency.item.LocalId;

                    // The row's product id is mapped to a reward name key through the energy bonus
                    // data for this currency type; that key is then looked up in the active bonus
                    // rewards.
                    string energyItemNameKey =
                        allDefaultEnergyPromos[currencyItemType].IdToItemNameMap[itemId];
                    Debug.Assert(energyItemNameKey != null);
                    if (_activePurchaseBonus.BonusRewards.ContainsKey(energyItemNameKey))
                    {
                        BonusReward rewardDef = _activePurchaseBonus.BonusRewards[energyItemNameKey];

                        if (rewardDef.BonusRewardType == BonusRewardType.Energy)
                        {
                            energyTab.gameObject.SetActive(true);
                            // The first TextMeshPro text under the tab, inactive ones included,
                            // shows the amount with a plus sign, so an amount of 5 reads "+5".
                            TextMeshProUGUI energyValueText =
                                energyTab.GetComponentsInChildren<TextMeshProUGUI>(true)[0];
                            energyValueText.text = "+" + rewardDef.Amount;
                        }
                    }
                }
            }

            //Set active or deactive the UIEnergyPurchaseBonusInfo display
            IAPUIEnergyPurchaseBonusInfoItem energyBonusItem = item as IAPUIEnergyPurchaseBonusInfoItem;
            // Info rows are shown only while the bonus is active and are configured with the
            // current bonus each time.
            if (energyBonusItem != null)
            {
                energyBonusItem.gameObject.SetActive(energyBonusActive);
                if (energyBonusActive)
                {
                    energyBonusItem.Configure(_activePurchaseBonus);
                }
            }
        }
    }
    //ENERGY EXTENSION CODE BLOCK END

    public void PlayIAPItemClickedAudio(StoreIAPTabType packType)
    {
        // Tabs without a case here, such as Energy, play no sound.
        switch (packType)
        {
            case StoreIAPTabType.PremiumCurrency:
                AudioController.Play("StoreSelectPremium");
                break;
            case StoreIAPTabType.SecondaryCurrency:
                AudioController.Play("StoreSelectSecondary");
                break;
            case StoreIAPTabType.CardPacks:
                AudioController.Play("StoreSelectCards");
                break;
            case StoreIAPTabType.Specials:
                AudioController.Play("StoreSelectSpecials");
                break;
        }
    }

    /// <summary>
    /// Searches breadth-first under the given transform and returns null when it is missing or the
    /// name is not found, logging an error with the parent as context in the second case. Callers
    /// use the result directly.
    /// </summary>
    private static Transform FindChildTransform(Transform cardTransform, string name)
    {
        Debug.Assert(!string.IsNullOrEmpty(name),
            "Invalid name provided to UIScreen_Store::GetChildTransform()");
        Debug.Assert(cardTransform != null,
            "Invalid card transform provided to UIScreen_Store::GetChildTransform()");
        Transform child = null;
        if (cardTransform != null)
        {
            child = cardTransform.FindChildBreathFirstSearch(name);
        }

        if (child == null && cardTransform != null)
        {
            Debug.LogError(
                "Cannot find child transform named '" + name + "' under GameObject " + cardTransform.name,
                cardTransform.gameObject);
        }

        return child;
    }

    /// <summary>
    /// Builds the premium tab rows in the order of the store ids. The keys "RewardedVideo",
    /// "OfferWall" and "EnergyExtensionPurchaseBonusInfo" spawn special rows; every other key is
    /// treated as an IAP id and gets a purchase row.
    /// </summary>
    private void SpawnPremiumCurrencyItems()
    {
        var storeItems = storeContents.GetPremiumStoreIds();
        int storeItemCount = storeItems.Length;
        _premiumCurrencyItems = new List<IAPUIItem>();

        var prefab = _storeTabs.Find(x => x._tabType == StoreIAPTabType.PremiumCurrency);
        GameObject premiumCurrencyItemsHolder = prefab._scrollerGroup;

        for (int i = 0; i < storeItemCount; i++)
        {
            var key = storeItems[i];
            GameObject go;

            if (key == "RewardedVideo")
            {
                IAPUIRewardedVideoItem rewardedVideoItem =
                    InstantiateItemToScrollView<IAPUIRewardedVideoItem>(RewardedVideoPrefab,
                        StoreIAPTabType.PremiumCurrency,
                        premiumCurrencyItemsHolder);
                _premiumCurrencyItems.Add(rewardedVideoItem);
                rewardedVideoItem.RewardType = "Premium";
            }
            else if (key == "OfferWall")
            {
                IAPUIOfferWallItem offerWallItem =
                    InstantiateItemToScrollView<IAPUIOfferWallItem>(OfferWallPrefab, StoreIAPTabType.PremiumCurrency,
                        premiumCurrencyItemsHolder);
                _premiumCurrencyItems.Add(offerWallItem);
                offerWallItem.RewardType = "Premium";
            }
            else if (key == "EnergyExtensionPurchaseBonusInfo")
            {
                IAPUIEnergyPurchaseBonusInfoItem energyInfoItem =
                    InstantiateItemToScrollView<IAPUIEnergyPurchaseBonusInfoItem>(EnergyExtensionPurchaseBonusPrefab,
                        StoreIAPTabType.SecondaryCurrency,
                        premiumCurrencyItemsHolder);
                _premiumCurrencyItems.Add(energyInfoItem);
            }
            else
            {
                go = CreatePrefab(IAPPremiumCurrencyPrefab, premiumCurrencyItemsHolder.transform);
                IAPStoreItem itemTuning = storeContents.GetPremiumIAP(key);
                PurchasableItem purchaseableItem = storeContents.GetPurchasableItem(key);

                Sprite s = SpriteAtlasResolver.GetSprite(itemTuning.Atlas, itemTuning.Image);
                // An empty localized price, for example before the billing backend has returned
                // prices, is shown as "???".
                string priceString = string.IsNullOrEmpty(purchaseableItem.localizedPriceString)
                    ? "???"
                    : purchaseableItem.localizedPriceString;

                // The currency row returned by PurchaseStoreItem.Setup is kept in the list so the
                // energy bonus pass can decorate it later.
                IAPUICurrencyItem item = go.GetComponent<PurchaseStoreItem>().Setup(this, CurrencyType.Premium,
                    purchaseableItem, priceString, itemTuning, s, itemTuning.Notice);
                _premiumCurrencyItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Same layout rules as the premium tab, with "Standard" as the reward type for video and offer
    /// wall rows and the secondary currency tuning for purchase rows.
    /// </summary>
    private void SpawnSecondaryCurrencyItems()
    {
        var storeItems = storeContents.GetSecondaryStoreIds();
        int storeItemCount = storeItems.Length;
        _standardCurrencyItems = new List<IAPUIItem>();

        var prefab = _storeTabs.Find(x => x._tabType == StoreIAPTabType.SecondaryCurrency);
        GameObject secondaryCurrencyItemsHolder = prefab._scrollerGroup;

        for (int i = 0; i < storeItemCount; i++)
        {
            var key = storeItems[i];
            GameObject go;

            if (key == "RewardedVideo")
            {
                IAPUIRewardedVideoItem rewardedVideoItem =
                    InstantiateItemToScrollView<IAPUIRewardedVideoItem>(RewardedVideoPrefab,
                        StoreIAPTabType.SecondaryCurrency,
                        secondaryCurrencyItemsHolder);
                _standardCurrencyItems.Add(rewardedVideoItem);
                rewardedVideoItem.RewardType = "Standard";
            }
            else if (key == "OfferWall")
            {
                IAPUIOfferWallItem offerWallItem =
                    InstantiateItemToScrollView<IAPUIOfferWallItem>(OfferWallPrefab,
                        StoreIAPTabType.SecondaryCurrency,
                        secondaryCurrencyItemsHolder);
                _standardCurrencyItems.Add(offerWallItem);
                offerWallItem.RewardType = "Standard";
            }
            else if (key == "EnergyExtensionPurchaseBonusInfo")
            {
                IAPUIEnergyPurchaseBonusInfoItem energyInfoItem =
                    InstantiateItemToScrollView<IAPUIEnergyPurchaseBonusInfoItem>(EnergyExtensionPurchaseBonusPrefab,
                        StoreIAPTabType.SecondaryCurrency,
                        secondaryCurrencyItemsHolder);
                _standardCurrencyItems.Add(energyInfoItem);
            }
            else
            {
                go = CreatePrefab(IAPSecondaryCurrencyPrefab, secondaryCurrencyItemsHolder.transform);

                PurchasableItem purchaseableItem = storeContents.GetPurchasableItem(key);
                IAPStoreItem itemTuning = storeContents.GetSecondaryIAP(key);

                Sprite s = SpriteAtlasResolver.GetSprite(itemTuning.Atlas, itemTuning.Image);
                string priceString = string.IsNullOrEmpty(purchaseableItem.localizedPriceString)
                    ? "???"
                    : purchaseableItem.localizedPriceString;

                IAPUICurrencyItem item = go.GetComponent<PurchaseStoreItem>().Setup(this, CurrencyType.Secondary,
                    purchaseableItem, priceString, itemTuning, s, itemTuning.Notice);
                _standardCurrencyItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Picks one row class per energy item: video items first, then jackpot bundles, then plain
    /// purchases, so an item flagged for both video and jackpot becomes a video row.
    /// </summary>
    private void SpawnEnergyItems()
    {
        var storeItems = storeContents.GetEnergyStoreIds();
        int storeItemCount = storeItems.Length;
        _energyItems = new List<IAPUIItem>();

        var prefab = _storeTabs.Find(x => x._tabType == StoreIAPTabType.Energy);
        GameObject _energyScrollerHolder = prefab._scrollerGroup;

        for (int i = 0; i < storeItemCount; i++)
        {
            EnergyStoreItem itemTuning = storeContents.GetEnergyStoreItem(storeItems[i]);

            if (itemTuning.UseVideo)
            {
                CreateEnergyItem<IAPUIEnergyVideoItem>(itemTuning, storeItems[i], _energyScrollerHolder, GameEnergyVideo, EventEnergyVideo);
                continue;
            }
            if (itemTuning.JackpotItem)
            {
                CreateEnergyItem<IAPUIEnergyBundlePurchase>(itemTuning, storeItems[i], _energyScrollerHolder, GameEnergyBigBundle, EventEnergyBigBundle);
                continue;
            }

            CreateEnergyItem<IAPUIEnergyPurchase>(itemTuning, storeItems[i], _energyScrollerHolder, GameEnergy, EventEnergy);
        }
    }

    /// <summary>
    /// Chooses the game or event variant prefab from the reward's energy type. Any other type
    /// asserts and returns before anything is spawned, so no row is added for it.
    /// </summary>
    private void CreateEnergyItem<T>(EnergyStoreItem itemTuning, string itemId, GameObject _energyScrollerHolder, GameObject gameEnergy, GameObject eventEnergy) where T : IAPUIItem, IAPUIEnergyItem
    {
        GameObject prefab = null;
        switch (itemTuning.EnergyReward.GetEnergyRewardType())
        {
            case EnergyType.Event:
                prefab = eventEnergy;
                break;

            case EnergyType.Game:
                prefab = gameEnergy;
                break;

            default:
                Debug.Assert(false, "Invalid Energy type " + itemTuning.EnergyReward.GetEnergyRewardType());
                return;
        }

        T iapItem = InstantiateItemToScrollView<T>(prefab, StoreIAPTabType.Energy, _energyScrollerHolder);
        iapItem.storeItem = itemTuning;
        iapItem.GetComponent<EnergyStoreItemView>().Initialize(itemTuning );
        
        _energyItems.Add(iapItem);
    }

    /// <summary>
    /// Rebuilds the card packs tab. Existing entries are released in reverse order: pooled single
    /// and combined views are recycled and plain card pack instances are destroyed.
    /// </summary>
    private IEnumerator SpawnCardPackItems()
    {
        bool isTutorialFlow = TutorialManagerBehaviour.IsTutorialSequenceFlowActive();

        for (int i = packs.Count - 1; i >= 0; i--)
        {
            StoreOfferViewModel offerViewModel = packs[i].GetComponent<StoreOfferViewModel>();
            if (offerViewModel != null)
            {
                offerViewModel.Recycle();
            }
            else if (packs[i].GetComponent<StoreOfferCombinedView>() != null)
            {
                packs[i].GetComponent<StoreOfferCombinedView>().Recycle();
            }
            else
            {
                Object.Destroy(packs[i]);
            }
        }

        packs.Clear();

        //Need this yield to skip a frame for the Pooled objects to be cleared on Recycle.
        yield return new WaitForEndOfFrame();

        var storeItems = storeContents.GetNewCardPackStoreItems();
        int storeItemsCount = storeItems.Count;

        var prefab = _storeTabs.Find(x => x._tabType == StoreIAPTabType.CardPacks);
        GameObject _cardsScrollerGroup = prefab._scrollerGroup;
        _cardPackItems = new List<IAPUIItem>();

        var storeOffers = new List<IStoreOffer>();

        if (!isTutorialFlow)
        {
            // Non-special active offers are sorted by descending priority, and only those whose
            // view data names the CardPacks tab are placed here, ahead of the regular card packs.
            var cards = InterfaceInjector.GetInterface<IStoreOfferModel>().GetActiveOffers(false);
            cards = cards.OrderByDescending(x => x.GetViewData().Priority).ToList();

            var joinedStoreOffers = new List<IStoreOffer>();
            for (int i = 0; i < cards.Count; i++)
            {
                if (!string.IsNullOrEmpty(cards[i].GetViewData().StoreTab) && cards[i].GetViewData().StoreTab == StoreIAPTabType.CardPacks.ToString())
                {
                    //CHECK FOR JOINED CARD
                    if (cards[i].GetViewData().JoinedPack)
                    {
                        joinedStoreOffers.Add(cards[i]);
                        if (joinedStoreOffers.Count >= 2)
                        {
                            storeOffers.Add(cards[i]);
                            var joinedStoreOffer = SpawnCombinedViewModel(joinedStoreOffers, _cardsScrollerGroup.transform);
                            packs.Add(joinedStoreOffer.gameObject);
                            joinedStoreOffers.Clear();
                        }
                    }
                    else
                    {
                        storeOffers.Add(cards[i]);
                        var singleStoreOffer = SpawnSingleViewModel(cards[i], _cardsScrollerGroup.transform);
                        packs.Add(((Component)singleStoreOffer).gameObject);
                    }
                }
            }
        }

        var cardPackItems = storeContents.GetCardPackStoreIds();
        // During the tutorial only the first card pack id is used.
        int numCardPacks = (isTutorialFlow) ? 1 : cardPackItems.Count; //if tutorial show the tutorial pack, if not not show other card packs

        for (int i = 0; i < numCardPacks; i++)
        {
            // With more than one entry on the tab, the pack goes into the scroller group; a lone
            // pack goes under SingleCardParent. For example, a tutorial with 1 pack and 0 offers
            // gives 1, so the single parent is used.
            GameObject go = CreatePrefab(CardPackPrefab, numCardPacks + storeOffers.Count > 1 ? _cardsScrollerGroup.transform : SingleCardParent);
            go.GetComponent<JoinedCardPack>().InitializeData(cardPackItems[i], storeItems, this, storeContents);
            packs.Add(go);
        }

        // The scrollbar is hidden when there is exactly one entry in total; it is not turned back
        // on here.
        if (cardPackItems.Count + storeOffers.Count == 1)
        {
            scrollBar.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the specials tab from offers fetched with true, sorted by descending priority, pairing
    /// joined offers the same way as SpawnCardPackItems. The Specials tab button is made
    /// interactive only when at least one offer exists. The coroutine finishes in one frame.
    /// </summary>
    private IEnumerator SpawnSpecialOffers()
    {
        var storeOffers = InterfaceInjector.GetInterface<IStoreOfferModel>().GetActiveOffers(true);
        storeOffers = storeOffers.OrderByDescending(x => x.GetViewData().Priority).ToList();

        GameObject scrollerGroup = _storeTabs.Find(x => x._tabType == StoreIAPTabType.Specials)._scrollerGroup;

        _StoreOfferViewModels = new List<GameObject>();

        var joinedStoreOffers = new List<IStoreOffer>();
        for (int i = 0; i < storeOffers.Count; i++)
        {
            if (storeOffers[i].GetViewData().JoinedPack)
            {
                joinedStoreOffers.Add(storeOffers[i]);

                if (joinedStoreOffers.Count >= 2)
                {
                    StoreOfferCombinedView storeOfferView =
                        SpawnCombinedViewModel(joinedStoreOffers, scrollerGroup.transform);
                    _StoreOfferViewModels.Add(storeOfferView.gameObject);
                    joinedStoreOffers.Clear();
                }
            }
            else
            {
                StoreOfferViewModel storeOfferView = SpawnSingleViewModel(storeOffers[i], scrollerGroup.transform);
                _StoreOfferViewModels.Add(storeOfferView.gameObject);
            }
        }

        EnableTabButton(StoreIAPTabType.Specials, storeOffers.Count > 0);

        yield break;
    }

    /// <summary>
    /// Grows the pool by one instance when none of its objects is inactive, so Spawn always has one
    /// free. It resets scale and position before reparenting without keeping world position.
    /// </summary>
    private T _SpawnStoreOfferViewModel<T>(T prefab, Transform parent)
        where T : UI_Custom_Modal_Dialog
    {
        if (ObjectPoolExtensions.GetAllOfType(prefab).Any(x => x.gameObject.activeSelf == false) == false)
        {
            Debug.LogWarning(string.Format("Expanding pool '{0}'", prefab.gameObject.name));
            ObjectPool.SpawnForPool(prefab, null, null);
        }
        
        T viewModel = prefab.Spawn();
        viewModel.RectTransform().localScale = Vector3.one;
        viewModel.RectTransform().localPosition = Vector3.zero;
        viewModel.RectTransform().SetParent(parent, false);

        return viewModel;
    }

    /// <summary>
    /// Uses only the first two offers in the list; callers pass exactly a completed pair.
    /// </summary>
    private StoreOfferCombinedView SpawnCombinedViewModel(List<IStoreOffer> offers, Transform parent)
    {
        StoreOfferCombinedView joinedPack = _SpawnStoreOfferViewModel(StoreOffersCombinedPrefab, parent);
        joinedPack.Setup(offers[0], offers[1], false);

        return joinedPack;
    }

    private StoreOfferViewModel SpawnSingleViewModel(IStoreOffer offer, Transform parent)
    {
        StoreOfferViewModel storeViewModel = _SpawnStoreOfferViewModel(StoreOfferPrefab, parent);
        storeViewModel.Setup(offer, false);


        return storeViewModel;
    }

    /// <summary>
    /// Parents without keeping world position so the instance takes the layout of its new parent.
    /// </summary>
    private GameObject CreatePrefab(GameObject prefab, Transform parent)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        go.RectTransform().SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Adds the item behaviour T to the new instance at runtime, initializes it with this screen
    /// and tab, and wires the instance's Button to IAPItemClicked. The prefab must carry a Button
    /// component.
    /// </summary>
    private T InstantiateItemToScrollView<T>(GameObject cardPrefab, StoreIAPTabType cardType, GameObject scrollerHolder)
        where T : IAPUIItem
    {
        GameObject prefabInstance = (GameObject)Instantiate(cardPrefab);
        prefabInstance.transform.SetParent(scrollerHolder.transform);
        prefabInstance.transform.localScale = Vector3.one;
        prefabInstance.transform.localPosition = Vector3.zero;

        T iapItem = prefabInstance.AddComponent<T>();
        iapItem.Initialize(this, cardType);

        Button button = prefabInstance.GetComponent<Button>();
        button.onClick.AddListener(() => { IAPItemClicked(iapItem); });
        return iapItem;
    }

    /// <summary>
    /// Assumes packs[0] is the tutorial card pack, which holds while SpawnCardPackItems runs in
    /// tutorial flow with no offers. The flag makes ShowReward move on to the main screen
    /// afterwards.
    /// </summary>
    public void TutorialPurchasePack()
    {
        isTutorialPack = true;
        packs[0].GetComponent<JoinedCardPack>().TutorialPurchase("Tutorial_SilverDefender");
    }

    /// <summary>
    /// Looks up the tab by type and toggles its button's interactable state.
    /// </summary>
    private void EnableTabButton(StoreIAPTabType tabType, bool enable)
    {
        var button = _storeTabs.Find(x => x._tabType == tabType)._button.GetComponent<Button>();
        button.interactable = enable;
    }

    public void ShowReward(GeneralReward reward)
    {
        // Sync on pause stays disabled until a reward flow callback raises the enable event again.
        EventManager.Raise(new DisableSyncOnPauseEvent {Reason = "IAPRewardFlow"});
        GeneralRewardManager.Instance.Add(reward);

        if (reward.PlayerCards != null)
        {
            // One card sends the single-card adzone event; more than one sends the card pack event
            // with the card count attached.
            if (reward.PlayerCards.Count == 1)
            {
                string name = "client.adzone.PremiumCardPurchased";
                Analytics.SendEventWithDefaults(name);
            }
            else if (reward.PlayerCards.Count > 1)
            {
                string name = "client.adzone.PremiumCardpackPurchased";
                Analytics.AddEventDataInt("NumCards", reward.PlayerCards.Count);
                Analytics.SendEventWithDefaults(name);
            }
        }

        if (isTutorialPack)
        {
            isTutorialPack = false;
            // After the tutorial purchase, closing the rewards shows the main screen in cup match
            // state instead of returning to the store.
            ScreenManager.Instance.PresentGeneralRewards(null, true, (screen) =>
            {
                EventManager.Raise(new EnableSyncOnPauseEvent {Reason = "IAPRewardFlow"});
                ScreenManager.Instance.ShowScreen<UIScreen_Main>(
                    DEFAULT_TRANSITION_IN,
                    DEFAULT_TRANSITION_OUT,
                    (mainScreen) => mainScreen.Setup(
                        new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.CupMatch)),
                    true, false, PreviousScreenBehaviour.Add);
            }, true);
        }
        else
        {
            // The cached params are captured before presenting rewards so the store can be set up
            // again on the same tab when the rewards close.
            SetupParams setupParams = GetCachedModel<SetupParams>();
            ScreenManager.Instance.PresentGeneralRewards(null, true, (storeScreen) =>
            {
                ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(true);
                storeScreen.Setup(setupParams);
                EventManager.Raise(new EnableSyncOnPauseEvent {Reason = "IAPRewardFlow"});
            }, false);
        }
    }

    public void IAPItemClicked(IAPUIItem item)
    {
        // Top menu buttons are locked before the pending check and unlocked again by whichever
        // purchase outcome handler runs.
        ScreenManager.Instance.SetTopMenuButtonsState(
            UIOverlay_TopMenu.GetAllButtons(),
            UIOverlay_TopMenu.ButtonState.NonInteractive);

        Debug.Log("Selected : " + item.gameObject, item.gameObject, "IAPItem");
        if (!PurchaseManager.Instance.TranscationPending)
        {
            // Slot machine reward items send a successful purchase to OnPurchaseSuccessSpecial;
            // all other items use OnPurchaseSuccess.
            RegisterPurchaseListeners(!(item is IAPUISlotMachineRewards));
            item.PerformTransaction();

            PlayIAPItemClickedAudio(item.TabType);
        }
        else
        {
            Debug.Log("Ignored click, transaction pending", "IAPItem");
        }
    }

    /// <summary>
    /// Listeners are removed first so this transaction's callbacks stop, then the reward is shown,
    /// the top menu unlocked and the energy bonus badges refreshed, since a purchase can change the
    /// active bonus.
    /// </summary>
    private void OnPurchaseSuccess(GeneralReward reward)
    {
        UnRegisterPurchaseListeners();

        ShowReward(reward);

        ScreenManager.Instance.SetTopMenuButtonsState(
            UIOverlay_TopMenu.GetAllButtons(),
            UIOverlay_TopMenu.ButtonState.Interactive);

        UpdateEnergyExtenstionPurchaseBonus();
    }

    /// <summary>
    /// Opens the slot machine screen with the reward and the current tab instead of the general
    /// reward flow, keeping sync on pause off until that screen is set up.
    /// </summary>
    private void OnPurchaseSuccessSpecial(GeneralReward reward)
    {
        EventManager.Raise(new DisableSyncOnPauseEvent {Reason = "IAPRewardFlow"});
        UnRegisterPurchaseListeners();

        ScreenManager.Instance.ShowScreen<UIScreen_SlotMachine>(
            DEFAULT_TRANSITION_IN,
            DEFAULT_TRANSITION_OUT,
            (slotMachineScreen) =>
            {
                ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(true);
                slotMachineScreen.Setup(new UIScreen_SlotMachine.SetupParams(reward, _activeTab));
                EventManager.Raise(new EnableSyncOnPauseEvent {Reason = "IAPRewardFlow"});
            },
            true, false, PreviousScreenBehaviour.Add);

        ScreenManager.Instance.SetTopMenuButtonsState(
            UIOverlay_TopMenu.GetAllButtons(),
            UIOverlay_TopMenu.ButtonState.Interactive);

        UpdateEnergyExtenstionPurchaseBonus();
    }

    private void OnPurchaseCancelled()
    {
        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(true);
        UnRegisterPurchaseListeners();
        ScreenManager.Instance.SetTopMenuButtonsState(
            UIOverlay_TopMenu.GetAllButtons(),
            UIOverlay_TopMenu.ButtonState.Interactive);
    }

    private void OnPurchaseFailed()
    {
        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(true);
        UnRegisterPurchaseListeners();
        ScreenManager.Instance.SetTopMenuButtonsState(
            UIOverlay_TopMenu.GetAllButtons(),
            UIOverlay_TopMenu.ButtonState.Interactive);
    }

    /// <summary>
    /// The finished event also runs the cancel handler, which removes the listeners and unlocks the
    /// top menu. Every register here is undone by UnRegisterPurchaseListeners in each outcome
    /// handler.
    /// </summary>
    private void RegisterPurchaseListeners(bool playNormalSuccess = true)
    {
        PurchaseManager.Instance.onCancelled += OnPurchaseCancelled;
        PurchaseManager.Instance.onFinished += OnPurchaseCancelled;
        PurchaseManager.Instance.onFailed += OnPurchaseFailed;

        if (playNormalSuccess)
        {
            PurchaseManager.Instance.onPurchased += OnPurchaseSuccess;
        }
        else
        {
            PurchaseManager.Instance.onPurchased += OnPurchaseSuccessSpecial;
        }
    }

    /// <summary>
    /// Removes both success handlers because either one may have been attached; removing a delegate
    /// that was never added has no effect.
    /// </summary>
    private void UnRegisterPurchaseListeners()
    {
        PurchaseManager.Instance.onCancelled -= OnPurchaseCancelled;
        PurchaseManager.Instance.onFinished -= OnPurchaseCancelled;
        PurchaseManager.Instance.onFailed -= OnPurchaseFailed;
        PurchaseManager.Instance.onPurchased -= OnPurchaseSuccess;
        PurchaseManager.Instance.onPurchased -= OnPurchaseSuccessSpecial;
    }
}
