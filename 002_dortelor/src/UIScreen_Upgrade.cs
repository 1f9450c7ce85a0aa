/*
 * Drives an upgrade screen for one player card in one of three modes: Train fuses selected players
 * and boosts into it, Combine evolves it with one other player, and Swap exchanges it with another
 * team player. OnSetup or OnTransitionInComplete docks the card in CardProxyComp.
 * OnPreviousScreenTransitionedOut fills the scroller with mode-filtered items and restores any
 * earlier selection. Selection callbacks keep the cost label, counter panel and confirm button in
 * step. The confirm button then runs a game-state transform and opens a results or main screen.
 * Nearly every method reads the cached SetupParams model, and the two _last fields carry a Train
 * selection across a failed attempt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;
using SportsData;
using TMPro;
using dalnevex.soccer;
using dortelor.tech;


/// <summary>
/// Holds no upgrade state of its own beyond the two _last fields. The mode, the card and its player
/// id live in the cached SetupParams, so methods that call GetCachedModel assume Setup has run.
/// </summary>
public class UIScreen_Upgrade : UIScreen
{
    /// <summary>
    /// Model given to Setup and read back through GetCachedModel. ScreenType picks the mode that
    /// every switch below branches on.
    /// </summary>
    public class SetupParams : IModel
    {

        /// <summary>
        /// Leaves Card and PlayerId null and ScreenType None. OnSetup passes Card and PlayerId
        /// straight to TryCreateCard, so the caller fills them in before Setup.
        /// </summary>
        public SetupParams() 
        { 
            Id = "UpgradeSetupParams";
            ScreenType = UpgradeScreenType.None;
            Card = null;
            SkipCardIntro = false;
        }

        /// <summary>
        /// Takes PlayerId from the card view, so the id and the card start out describing the same
        /// player.
        /// </summary>
        public SetupParams(PlayerCardView cardView) 
        { 
            Id = "UpgradeSetupParams";
            ScreenType = UpgradeScreenType.None;
            Card = cardView;
            PlayerId = cardView.GetId();
            SkipCardIntro = false;
        }

        public string Id { get; set; }
        public UpgradeScreenType ScreenType; 
        public PlayerCardView Card;
        public string PlayerId;
        public bool SkipCardIntro;
    }

    /// <summary>
    /// None is bit 1 rather than zero. A result such as None|MaxCards (value 3) still carries the
    /// None bit, so callers test for success with equality to None and test single errors with
    /// &amp; masks.
    /// </summary>
    [Flags]
    private enum CardSelectErrorType
    {
        None = 1 << 0,
        MaxCards = 1 << 1,
        MaxLevel = 1 << 2

    }
    /// <summary>
    /// Dock for the card being upgraded. Train, Combine and Swap all read the base player id from
    /// the card docked here.
    /// </summary>
    [SerializeField]
    private CardProxy CardProxyComp;
    /// <summary>
    /// Second dock, used only in Swap to animate the highlighted scroller card out. SetDefaults and
    /// OnTransitionOutComplete hide it again.
    /// </summary>
    [SerializeField]
    private CardProxy proxyCardOut;
    [SerializeField]
    private CardScroller cardScroller;
    [SerializeField]
    private UnityEngine.UI.Button confirmButton;
    [SerializeField]
    private TextMeshProUGUI buttonLabel;
    
    /// <summary>
    /// Shows how many cards are selected; only Train turns it on.
    /// </summary>
    [SerializeField]
    private GameObject cardsSelectedPanel;
    [SerializeField]
    private TextMeshProUGUI cardsSelectedLabel;

    /// <summary>
    /// Shows the GreenBucks cost from UpdateFuseCost or UpdateEvolveCost, and is reset to 0 by
    /// SetDefaults.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI costLabel;
    [SerializeField]
    private GameObject costParent;
    /// <summary>
    /// Player id saved when Train fails. OnPreviousScreenTransitionedOut restores the selection
    /// only if the model's PlayerId still equals it, then resets it to empty.
    /// </summary>
    private string _lastActivePlayer;
    /// <summary>
    /// Ids of the Train selection at the time of failure. They are matched against the rebuilt item
    /// list and cleared after one restore attempt.
    /// </summary>
    private List<string> _lastSelectedCards = new List<string>();


    protected override void Awake()
    {
        base.Awake();

        // Registered once in Awake, so OnCardHighlighted fires on every highlight for the life of
        // the object, not per setup.
        cardScroller.OnHighlightItem.AddListener(OnCardHighlighted);
    }

    public override void BackButtonSelected()
    {

        AudioController.Play( "GenCardToMG");
        base.BackButtonSelected();
        // Slides the docked card out after the base back handling has started the screen change.
        CardProxyComp.animation.Play("UI_Upgrade_ProxyCardOut");
    }

    private UpgradeScreenType GetScreenType()
    {
        // Falls back to None when no model is cached, so GetDisplayName and GetSceneId work before
        // Setup.
        var model = GetCachedModel<SetupParams>();
        if (model != null)
            return model.ScreenType;
        return UpgradeScreenType.None;
    }

    public override string GetScreenInfographicKey()
    {
        var model = GetCachedModel<SetupParams>();
        Debug.Assert(model != null, "NULL Upgrade Model!");
        // Appends the mode to the base key; a base key K on a Train screen gives "K_Train".
        var key = base.GetScreenInfographicKey() + "_" + model.ScreenType.ToString();
        return key;
    }

    /// <summary>
    /// Swap and Combine raise their exit events marked as viewed. Train and None raise nothing.
    /// </summary>
    private void ProcessExitEvent()
    {
        var model = GetCachedModel<SetupParams>();
        switch (model.ScreenType)
        {
            case UpgradeScreenType.Swap:
                EventManager.Raise(new ExitSwapScreenEvent() { PlayerId = model.PlayerId, Viewed = true });
                break;
            case UpgradeScreenType.Combine:
                EventManager.Raise(new ExitCombineScreenEvent() { PlayerId = model.PlayerId, Viewed = true });
                break;
            default:
                break;
        }
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        var setupParams = (SetupParams)model;
        // Replaces the model's card with the result of TryCreateCard, so later code that reads
        // model.Card uses that view.
        setupParams.Card = (PlayerCardView)TryCreateCard(setupParams.Card, setupParams.PlayerId);

        // With SkipCardIntro the card is docked right away here. Otherwise OnTransitionInComplete
        // docks it once the transition has played.
        if (setupParams != null && setupParams.SkipCardIntro)
        {
            // unlock previous card
            CardProxy prevCardProxy = setupParams.Card.GetComponentInParent<CardProxy>();
            if (prevCardProxy != null)
            {
                prevCardProxy.ReleaseDockedCard();
            }

            // lock transferred card
            CardProxyComp.DockCard(setupParams.Card, CardTypes.CardSize.Medium);
            // Zeroing the anchored position centers the card in its new dock.
            setupParams.Card.RectTransform().anchoredPosition3D = Vector3.zero;
        }

        SetDefaults();
    }

    private void SetDefaults()
    {
        // Confirm stays off until a selection callback or a restore in
        // OnPreviousScreenTransitionedOut turns it on.
        confirmButton.interactable = false;
        buttonLabel.text = GetButtonLabelText();

        proxyCardOut.gameObject.SetActive(false);
        cardsSelectedPanel.SetActive(false);
        var screenParams = GetCachedModel<SetupParams>();
        costLabel.text = "0";
        // Only Train and Combine cost currency, so the cost group is hidden for Swap and None.
        costParent.SetActive(screenParams.ScreenType == UpgradeScreenType.Train || screenParams.ScreenType == UpgradeScreenType.Combine);
        // Swap centers the label. Every other type shifts it 63 units left, beside where the cost
        // group can appear.
        buttonLabel.transform.localPosition = screenParams.ScreenType == UpgradeScreenType.Swap ? new Vector3(0f, 0f, 0f) : new Vector3(-63f, 0f, 0f);
    }

    public override void OnSceneBecameInvisible()
    {
        // Resets the controls each time the scene is hidden, so a later visit starts with confirm
        // disabled and no cost shown.
        SetDefaults();
    }

    public override string GetDisplayName()
    {
        return GetScreenType().ToString();
    }

    public override string GetSceneId()
    {
        return GetScreenType().ToString();
    }

    public void BTN_PerformAction_OnClick()
    {
        var model = GetCachedModel<SetupParams>();
        // Dispatches the confirm press by mode. Swap first scrolls to the chosen card; Combine and
        // Train run their transforms at once.
        switch (model.ScreenType)
        {
            case UpgradeScreenType.Swap:
                SetupCardTransition();
                break;
            case UpgradeScreenType.Combine:
                PlayerCardView targetCard;
                PlayerData targetBasePlayer;
                PlayerData combinedPlayer;
                PlayerData fodderPlayer;
                // The four out values are captured by the callback below, so they must hold the
                // pre- and post-evolve data before the results screen is built.
                if (Combine(out targetCard, out targetBasePlayer, out combinedPlayer, out fodderPlayer))
                {
                    // Currency changed on the server side of the transform, so a sync is raised
                    // before the results screen opens.
                    EventManager.Raise(new SyncCurrencyEvent());

                    // NoAdd keeps this screen off the back stack for the results screen.
                    ScreenManager.Instance.ShowScreen<UIScreen_PlayerResults>(
                        "UI_PlayerCombine_Presentation",
                        DEFAULT_TRANSITION_OUT,
                        (UIScreen_PlayerResults screenPlayerResults) => {

                            var screenSetupParams = new UIScreen_PlayerResults.SetupParams(targetCard);
                            screenSetupParams.Type = UIScreen_PlayerResults.UpgradeType.Combine;
                            screenSetupParams.SelectedBasePlayer = targetBasePlayer;
                            screenSetupParams.SelectedFinalPlayer = combinedPlayer;
                            screenSetupParams.CombinedPlayer = fodderPlayer;

                            screenPlayerResults.Setup(screenSetupParams);
                        },
                        true,
                        false,
                        PreviousScreenBehaviour.NoAdd
                        );
                }
                else
                {
                    // Every false from Combine lands here, including the early returns for no
                    // selection and for both players in the lineup.
                    ModalDialogManager.Instance.ShowBucksDialog();
                }
                break;
            case UpgradeScreenType.Train:

                PlayerData targetBasePlayer1;
                hhDictionary<string, int> itemXP;
                if (Train(out targetBasePlayer1, out itemXP))
                {
                    EventManager.Raise(new SyncCurrencyEvent());

                    ScreenManager.Instance.ShowScreen<UIScreen_PlayerResults>(
                        DEFAULT_TRANSITION_IN,
                        DEFAULT_TRANSITION_OUT,
                        (UIScreen_PlayerResults screenPlayerResults) => {

                            // After a successful Train, model.Card's player data is the fused
                            // result. The base clone below was taken before the transform.
                            var screenSetupParams = new UIScreen_PlayerResults.SetupParams(model.Card);
                            screenSetupParams.Type = UIScreen_PlayerResults.UpgradeType.Train;

                            screenSetupParams.SelectedBasePlayer = targetBasePlayer1;
                            screenSetupParams.SelectedFinalPlayer = model.Card.GetPlayerData();

                            // Passes the scroller's current selection list as the fodder items
                            // shown on the results screen.
                            screenSetupParams.FodderItems = cardScroller.SelectedItems;
                            screenSetupParams.ItemXP = itemXP;

                            screenPlayerResults.Setup(screenSetupParams);
                        },
                        true,
                        false,
                        PreviousScreenBehaviour.NoAdd
                        );
                }
                else
                {
                    // Saves the docked player and the selected ids so
                    // OnPreviousScreenTransitionedOut can reselect the same cards when this screen
                    // is shown again for the same player.
                    _lastActivePlayer = CardProxyComp.GetDockedPlayerCardView().GetPlayerData()._id;
                    _lastSelectedCards = cardScroller.SelectedItems.Select(x => x._id).ToList();

                    // params2 is the cached model itself, so SkipCardIntro is set on the model:
                    // the card is then docked in OnSetup and skipped in OnTransitionInComplete.
                    var params2 = model;
                    params2.SkipCardIntro = true;

                    ModalDialogManager.Instance.ShowBucksDialog();
                }
                break;
            default:
                Debug.LogError("unhandled case!");
                break;
        }
    }

    protected void EnableInput(bool val)
    {
        // Toggles the scroller, the confirm button and every top menu button together; false shows
        // the buttons as Disabled instead of Visible.
        cardScroller.Interactable = val;
        confirmButton.interactable = val;
        ScreenManager.Instance.SetTopMenuButtonsState(UIOverlay_TopMenu.GetAllButtons(), val ? UIOverlay_TopMenu.ButtonState.Visible : UIOverlay_TopMenu.ButtonState.Disabled);
    }

    protected void SetupCardTransition()
    {
        // Global input is turned off before the swap starts; the shown paths that follow do not
        // turn it back on.
        ScreenManager.Instance.ToggleGlobalInput(false);
        // Swap allows one selection, so the first selected item is the incoming card.
        var card = cardScroller.SelectedItems.FirstOrDefault();
        var targetIndex = cardScroller.GetCardIndex(card);
        // Scrolls only when the selected card is not already highlighted. Otherwise the swap goes
        // ahead at once.
        if (cardScroller.HighlightedIndex != targetIndex)
        {
            EnableInput(false);
            StartCoroutine(WaitForScroll(targetIndex));
        } else
        {
            OnScrollComplete();
        }
    }

    protected IEnumerator WaitForScroll(int targetIndex)
    {
        cardScroller.ScrollToIndex(targetIndex, false);

        // Polls each frame until the scroller reports a highlighted item, then waits a further
        // half second before finishing the swap.
        while (cardScroller.HighlightedItem == null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        OnScrollComplete();
    }

    protected void OnScrollComplete()
    {
        var model = GetCachedModel<SetupParams>();
        // Undoes the EnableInput(false) from SetupCardTransition; on the direct path it only
        // re-enables.
        EnableInput(true);
        switch (model.ScreenType)
        {
            case UpgradeScreenType.Swap:
                var gameState = GameStateManager.Instance;
                var team = gameState.GetGameStateProxy().userTeam;

                PlayerCardView swapCardView = null;
                string currentPlayerId = model.PlayerId;                
                // If the docked player is in the lineup, the incoming scroller card animates out
                // through proxyCardOut and becomes the swap card, and the docked card goes back to
                // the manager. Otherwise the docked card itself animates out and is released.
                if (team.IsPlayerInLineup(currentPlayerId))
                {
                    PlayHighlightedCardOutAnimation();
                    swapCardView = proxyCardOut.GetDockedPlayerCardView();
                    ReturnCardProxyCompDockedCard();
                }
                else
                {
                    swapCardView = CardProxyComp.GetDockedPlayerCardView();
                    CardProxyComp.animation.Play("UI_Upgrade_ProxyCardOut");

                    CardProxyComp.ReleaseDockedCard();
                }

                // Read after the animation code has moved cards between proxies, but SelectedItems
                // still names the chosen incoming player.
                string newPlayerId = cardScroller.SelectedItems.FirstOrDefault()._id;
                // The swap transform runs before the main screen opens, so that screen is set up
                // with the new team state.
                SwapPlayers(currentPlayerId, newPlayerId);

                ScreenManager.Instance.ShowScreen<UIScreen_Main>(
                    DEFAULT_TRANSITION_IN,
                    DEFAULT_TRANSITION_OUT,
                    (UIScreen_Main screenMain) => {
                        UIScreen_Main.SetupParams setupParams = new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Count);
                        setupParams.SwapCardView = swapCardView;
                        // proxyCardOut holds the swap card until the main screen finishes setup,
                        // then releases it from this callback.
                        setupParams.OnSetupCB = () => proxyCardOut.ReleaseDockedCard();

                        screenMain.Setup(setupParams);
                    }, 
                    true, 
                    false, 
                    PreviousScreenBehaviour.Add
                    );
                break;

            default:
                Debug.LogError(string.Format("Unsupported Screen Type: '{0}'!", model.ScreenType.ToString()));
                break;
        }
    }

    private void PlayHighlightedCardOutAnimation()
    {
        // The highlighted card moves from its scroller proxy into proxyCardOut. The scroller proxy
        // releases it only after the new dock has it and the out animation has started.
        BaseCardViewProxy card = cardScroller.HighlightedCard;
        CardProxy prevCardView = card.GetComponentInParent<CardProxy>();

        // lock transferred card
        cardScroller.HighlightedCard.BlockEvents(false);
        proxyCardOut.gameObject.SetActive(true);
        proxyCardOut.DockCard(cardScroller.HighlightedCard);
        proxyCardOut.animation.Play("UI_Upgrade_ProxyCardOut");

        // unlock previous card
        prevCardView.ReleaseDockedCard();
    }

    private void ReturnCardProxyCompDockedCard()
    {
        if (CardProxyComp != null)
        {
            // The card goes back to the manager first. model.Card is then re-read from the dock,
            // so the model follows whatever the proxy reports afterwards.
            CardProxyComp.ReturnDockedCardToManager();
            var model = GetCachedModel<SetupParams>();
            model.Card = CardProxyComp.GetDockedPlayerCardView();
        }
    }

    public override void OnTransitionInComplete()
    {
        // Syncs currency on each arrival, including returns from other screens.
        EventManager.Raise(new SyncCurrencyEvent());

        var model = GetCachedModel<SetupParams>();
        // Docks the card here only when OnSetup did not already dock it under SkipCardIntro.
        if (!model.SkipCardIntro)
        {
            // unlock previous card
            CardProxy prevCardProxy = model.Card.GetComponentInParent<CardProxy>();
            if (prevCardProxy != null)
            {
                prevCardProxy.ReleaseDockedCard();
            }

            // lock transferred card
            CardProxyComp.DockCard(model.Card, CardTypes.CardSize.Medium);
            model.Card.RectTransform().anchoredPosition3D = Vector3.zero;
        }
        base.OnTransitionInComplete();
    }

    public override void OnTransitionOutComplete()
    {
        var model = GetCachedModel<SetupParams>();

        // The exit event is raised before the docked card is returned and the scroller is torn
        // down.
        ProcessExitEvent();

        if (CardProxyComp != null)
        {
            ReturnCardProxyCompDockedCard();
        }

        cardScroller.Terminate();

        // Leaving for the Store sets SkipCardIntro, so on return the card is docked at setup
        // without replaying the intro.
        if (ScreenManager.Instance.NextScene == Scenes.Store)
        {
            model.SkipCardIntro = true;
        }

        proxyCardOut.gameObject.SetActive(false);
    }

    public override IEnumerator Initialize()
    {
        // The callbacks are assigned before base initialization, so they are in place before any
        // later cardScroller.Initialize call.
        cardScroller.OnSelectedCallback = OnCardSelected;
        cardScroller.OnLongPressCallback = OnCardLongPress;

        yield return base.Initialize();
    }

    // We need to configure before transitioning back in
    public override void OnPreviousScreenTransitionedOut()
    {
        var model = GetCachedModel<SetupParams>();

        // Reactivates the card if an earlier screen left it inactive.
        if (!model.Card.gameObject.activeSelf)
        {
            model.Card.gameObject.SetActive(true);
        }

        // Combine and Swap list the strongest stats first; Train lists the weakest first. None
        // keeps the current sort.
        switch (model.ScreenType)
        {
            case UpgradeScreenType.Combine:
            case UpgradeScreenType.Swap:
                cardScroller.SetSortType(CardScroller.SortType.Stats, CardScroller.SortOrder.Decending);
                break;
            case UpgradeScreenType.Train:
                cardScroller.SetSortType(CardScroller.SortType.Stats, CardScroller.SortOrder.Ascending);
                break;
        }

        cardScroller.Initialize(GetFilteredItems());
        // Restores the Train selection only after a SkipCardIntro return for the same player with
        // saved ids. Items are matched by id against the rebuilt list, so ids no longer listed are
        // dropped.
        if (model != null && model.SkipCardIntro && Equals(model.PlayerId, _lastActivePlayer)
            && _lastSelectedCards != null && _lastSelectedCards.Count > 0)
        {
            cardScroller.SetSelectedItems(
                cardScroller.GetItemList().Where(x => _lastSelectedCards.Contains(x._id)).ToList());
            if(cardScroller.SelectedItems != null && cardScroller.SelectedItems.Count > 0)
            {
                confirmButton.interactable = true;
                UpdateFuseCost(cardScroller.SelectedItems);
            } 
        }
        // Saved state is cleared whether or not a restore happened, so it is used at most once.
        _lastSelectedCards.Clear();
        _lastActivePlayer = string.Empty;
        // Combine auto-selects the first displayed card and prices it. First() throws
        // InvalidOperationException if the filtered list is empty.
        if (model.ScreenType == UpgradeScreenType.Combine)
        {
            var currPlayer = cardScroller.DisplayedItems.First().GetComponent<CardProxy>();
            var cardData = currPlayer.GetDockedCard().GetItemData();
            List<InventoryItemData> selectedPlayers = new List<InventoryItemData>() { cardData };
            cardScroller.SetSelectedItems(selectedPlayers);
            currPlayer.GetDockedCard().SetSelected(true);
            confirmButton.interactable = true;
            UpdateEvolveCost((PlayerData)cardData);
        }
    }

    /// <summary>
    /// Builds every boost followed by every team player except the docked one, then narrows the
    /// list by mode. A None mode gets the unfiltered list.
    /// </summary>
    private IEnumerable<InventoryItemData> GetFilteredItems()
    {
        var gameState = GameStateManager.Instance;

        var team = gameState.GetGameStateProxy().userTeam;
        var screenParams = GetCachedModel<SetupParams>();
        var selectedPlayerData = screenParams.Card.GetPlayerData();

        var gameProxy = GameStateManager.Instance.GetGameStateProxy();

        // Excludes the docked player by comparing with != against the docked card's data object,
        // not by id.
        var players = gameProxy.players.All.Select(x => x).Where(x => x != selectedPlayerData && team.IsPlayerOnTeam(x._id)).Cast<InventoryItemData>();
        var boosts = gameProxy.boosts.All.Select(x => x).Cast<InventoryItemData>();
        var items = new List<InventoryItemData>();
        items.AddRange(boosts);
        items.AddRange(players);

        switch (screenParams.ScreenType)
        {
            case UpgradeScreenType.Combine:
                // Boosts become null through the as cast, so Combine and Swap pass null to their
                // rule checks for boost items.
                return items.Where(x => Evolution.CanEvolvePlayer(selectedPlayerData, x as PlayerData, team.lineup.players));
            case UpgradeScreenType.Swap:
                return items.Where(x => TeamInfo.CanSwapPlayers(team, x as PlayerData, selectedPlayerData));
            case UpgradeScreenType.Train:
                // Train drops any item whose id is in the lineup, so lineup players cannot be
                // fodder.
                return items.Where(x => !team.IsPlayerInLineup(x._id));
        }
        return items;
    }

    /// <summary>
    /// Returns false with both outs null when nothing is selected. Otherwise the result is the
    /// transform's success flag and its per-item XP.
    /// </summary>
    public Boolean Train(out PlayerData targetBasePlayer, out hhDictionary<string, int> itemXP)
    {
        targetBasePlayer = null;
        itemXP = null;
        var scroll = cardScroller.SelectedItems;
        if (scroll.Count > 0)
        {
            // Splits the selection by runtime type; [P1, B1, P2] gives player ids [P1, P2] and
            // boost ids [B1].
            var players = scroll.Where(x => x is PlayerData).Select(x => x._id).ToList();
            var boosts = scroll.Where(x => x is BoostData).Select(x => x._id).ToList();

            var gameState = GameStateManager.Instance;
            // Cloned before the fuse, so the results screen can show the player as it was before
            // training.
            targetBasePlayer = CardProxyComp.GetDockedPlayerCardView().GetPlayerData().Clone();

            TransformApi.FuseParams fuseParams = new TransformApi.FuseParams()
            {
                basePlayerID = CardProxyComp.GetDockedPlayerCardView().GetId(),
                fodderPlayerIDs = players,
                fodderBoostIDs = boosts
            };

            var result = gameState.DoTransformWithResult(TransformApi.Fuse, fuseParams);


            itemXP = result.itemXP;

            return result.success;
        }
        else
        {
            return false;

        }
    }

    public Boolean Combine(out PlayerCardView targetCard, out PlayerData targetBasePlayer, out PlayerData combinedPlayer, out PlayerData fodderPlayer)
    {
        // Sets every out value before any return, so callers get the docked card and data even on
        // failure.
        var model = GetCachedModel<SetupParams>();
        var basePlayer = model.Card.GetPlayerData();
        targetBasePlayer = basePlayer.Clone();
        combinedPlayer = basePlayer;
        fodderPlayer = (PlayerData)cardScroller.SelectedItems[0];
        targetCard = model.Card;

        var gameState = GameStateManager.Instance;
        var evoParams = new TransformApi.EvoParams();
        var selectedFinal = cardScroller.SelectedItems.FirstOrDefault();
        if (selectedFinal == null)
        {
            return false;
        }
        evoParams.basePlayerID = CardProxyComp.GetDockedPlayerCardView().GetId();
        evoParams.fodderPlayerID = selectedFinal._id;


        TeamData team = gameState.GetGameStateProxy().userTeam;
        // Returns false when both players are in the lineup, before any transform runs.
        if(team.IsPlayerInLineup(evoParams.basePlayerID) && team.IsPlayerInLineup(evoParams.fodderPlayerID))
        {
            return false;
        }

        // Flip in the case that the FODDER is in the lineup.
        // We need base to be the lineup card even still
        if (team.IsPlayerInLineup(evoParams.fodderPlayerID))
        {
            var temp = evoParams.fodderPlayerID;
            evoParams.fodderPlayerID = evoParams.basePlayerID;
            evoParams.basePlayerID = temp;

            fodderPlayer = basePlayer;
            combinedPlayer = (PlayerData)selectedFinal;

            // Final card must be in the DOCK to do the evolve results and updating the view.
            targetBasePlayer = ((PlayerData)selectedFinal).Clone();
            targetCard = CardProxyComp.GetDockedPlayerCardView();

            CardProxyComp.GetDockedPlayerCardView().UpdateView(selectedFinal);
        }

        bool success = gameState.DoTransformWithResult(TransformApi.Evolve, evoParams);
        // combinedPlayer differs from basePlayer only after the flip. A failed evolve then redraws
        // the docked view with the original player's data.
        if (!success && combinedPlayer != basePlayer)
        {
            targetCard.UpdateView(basePlayer);
        }
        return success;
    }

    public void SwapPlayers(string playerOutID, string playerInID)
    {

        // Does nothing when the incoming id is null or empty; the outgoing id is not checked.
        if (!string.IsNullOrEmpty(playerInID))
        {
            var swapParams = new TransformApi.SwapRequest();
            swapParams.playerA_Id = playerOutID;
            swapParams.playerB_Id = playerInID;
            GameStateManager.Instance.DoTransform(TransformApi.SwapPlayers, swapParams);
        }
    }

    public void TutorialCardSelect()
    {
        // Appends to the scroller's own selection list object, then hands it back with
        // SetSelectedItems.
        var newList = cardScroller.SelectedItems;

        // The loop breaks after the first displayed card, so at most one card is added. With no
        // displayed cards, nothing is added but confirm is still enabled.
        foreach (ScrollItemBehavior behavior in cardScroller.DisplayedItems)
        {
            CardProxy proxy = behavior.GetComponent<CardProxy>();
            newList.Add( proxy.GetDockedPlayerCardView().GetPlayerData() );
            cardScroller.SetSelectedItems(newList);
            break;
        }

        confirmButton.interactable = true;
    }

    protected void OnCardLongPress(BaseCardViewProxy cardView)
    {
        var model = GetCachedModel<SetupParams>();
        // Long press has an effect only in Train.
        if (model.ScreenType == UpgradeScreenType.Train)
        {
            // Long-pressing a card already selected clears the whole selection, not just that
            // card.
            if (cardScroller.SelectedItems.Contains( cardView.GetItemData() ) )
            {
                cardScroller.ClearSelected();
                UpdateFuseCost(cardScroller.SelectedItems);
                confirmButton.interactable = false;
                cardsSelectedPanel.SetActive(false);
            }
            else
            {
                // Selects the pressed card plus every listed item of the same kind and equal rank,
                // until CanSelectMoreCards reports any error. With a limit of 3 and four matching
                // cards, it adds two: the count check fails once the list holds 3.
                cardScroller.ClearSelected();
                var card1 = cardView.GetItemData();
                var cards = cardScroller.GetItemList();
                var newSelected = new List<InventoryItemData>();
                newSelected.Add(card1);
                foreach (var card2 in cards)
                {
                    string errMessage;

                    // Checked before each add, so the limit check sees the list as it stands, and
                    // a MaxLevel preview can stop the grouping early.
                    if (CanSelectMoreCards(newSelected, out errMessage) != CardSelectErrorType.None)
                    {
                        break;
                    }

                    if (card2 != card1)
                    {
                        bool matched = false;
                        // A player never matches a boost; only same-type items compare rank.
                        if (card2 is PlayerData && card1 is PlayerData)
                        {
                            var card2P = (PlayerData)card2;
                            var card1P = (PlayerData)card1;
                            matched = card2P.rank == card1P.rank;
                        }
                        else if (card2 is BoostData && card1 is BoostData)
                        {
                            var card2P = (BoostData)card2;
                            var card1P = (BoostData)card1;
                            matched = card2P.ItemRank == card1P.ItemRank;
                        }

                        if (matched)
                        {
                            newSelected.Add(card2);
                        }
                    }
                }

                cardScroller.SetSelectedItems(newSelected);
                UpdateFuseCost(newSelected);
                confirmButton.interactable = true;
                cardsSelectedPanel.SetActive(true);
                UpdateCardsSelectedLabel(newSelected.Count);
            }
        }
    }

    /// <summary>
    /// Runs before the scroller applies the change, so SelectedItems does not yet include or
    /// exclude cardView.
    /// </summary>
    protected bool OnCardSelected(BaseCardViewProxy cardView, bool selected)
    {
        int numSelectedCards = cardScroller.SelectedItems.Count;

        var model = GetCachedModel<SetupParams>();
        if (selected)
        {
            string dialogBody;
            // Checks the current selection, which does not yet include the new card. With a limit
            // of 5 and 5 selected, the sixth is refused.
            var errorType = CanSelectMoreCards(cardScroller.SelectedItems, out dialogBody);
            if (errorType == CardSelectErrorType.None)
            {
                confirmButton.interactable = true;
                numSelectedCards++;
            }
            else
            {
                // In a one-slot mode with one card already chosen, the old pick is cleared so the
                // new card replaces it. numSelectedCards stays 1, keeping confirm enabled below.
                if (numSelectedCards == 1 && numSelectedCards == GetMaxAllowedNumberOfSelectedCards())
                {
                    cardScroller.ClearSelected();
                    // Don't show dialog, we just swapped the card out
                }
                else
                {
                    ModalDialogManager.Instance.QueueDialog((messageOverlay) =>
                    {
                        // MaxCards wins the title when both bits are set. dialogBody then holds
                        // the MaxCards text too, since CanSelectMoreCards writes it last.
                        bool showMaxCards = (errorType & CardSelectErrorType.MaxCards) != 0;
                        bool showMaxLevel = (errorType & CardSelectErrorType.MaxLevel) != 0;
                        if (showMaxCards)
                        {
                            var title = I2.Loc.LocalizationManager.GetTermTranslation("Message Boxes/Boost_CardLimitReached_Title");
                            messageOverlay.Setup(title, dialogBody);
                        }
                        else if (showMaxLevel)
                        {
                            var title = I2.Loc.LocalizationManager.GetTermTranslation("Message Boxes/Boost_CardReachedMax_Title");
                            messageOverlay.Setup(title, dialogBody);
                        }
                        else
                        {
                            Debug.LogError(string.Format("Unsupported Failure Case {0}!", errorType.ToString()));
                        }

                        messageOverlay.RegisterButton("Ok");
                    }, "DialogCardLimitReached");

                    // Returning false here refuses the selection after the dialog is queued.
                    return false;
                }

            }
        }
        else if (model.ScreenType != UpgradeScreenType.Combine)
        {
            numSelectedCards--;
        }

        var cardData = cardView.GetItemData();
        switch (model.ScreenType)
        {
            case UpgradeScreenType.Combine:
                // Combine prices the tapped card on both select and deselect.
                UpdateEvolveCost((PlayerData)cardData);
                break;
            case UpgradeScreenType.Train:
                // Applies the pending change to a copy of the selection, since the scroller's list
                // does not yet reflect it.
                var selectedCards = new List<InventoryItemData>(cardScroller.SelectedItems);
                if (selected)
                {
                    selectedCards.Add(cardData);
                }
                else
                {
                    selectedCards.Remove(cardData);
                }
                UpdateFuseCost(selectedCards);
                break;
        }

        if (numSelectedCards > 0)
        {
            confirmButton.interactable = true;
            if (model.ScreenType == UpgradeScreenType.Train)
            {
                cardsSelectedPanel.SetActive(true);
                UpdateCardsSelectedLabel(numSelectedCards);
            }
        } else
        {
            confirmButton.interactable = false;

            cardsSelectedPanel.SetActive(false);
        }

        // Returns false only for a Combine deselect; every other path that reaches here returns
        // true.
        return model.ScreenType != UpgradeScreenType.Combine || selected;
    }

    private void UpdateCardsSelectedLabel(int selectedCount)
    {
        // Asserts a positive count. One uses the singular term; more uses the multiple term, with
        // [cardcount] replaced, so 3 gives the multiple text with "3".
        Debug.Assert(selectedCount > 0);
        var label = string.Empty;
        if (selectedCount > 1)
        {
            label = I2.Loc.LocalizationManager.GetTermTranslation("Menus/FE_UPGRADE_Card_Select_Counter_Multiple");
        }
        else
        {
            label = I2.Loc.LocalizationManager.GetTermTranslation("Menus/FE_UPGRADE_Card_Select_Counter_Singular");
        }
        Debug.Assert(!string.IsNullOrEmpty(label));

        label = label.Replace("[cardcount]", selectedCount.ToString());
        cardsSelectedLabel.text = label;
    }

    /// <summary>
    /// Shows the GreenBucks part of the evolve price for playerData, or 0 when it is null or has an
    /// empty id.
    /// </summary>
    protected void UpdateEvolveCost(PlayerData playerData)
    {
        var model = GetCachedModel<SetupParams>();
        var evoParams = new TransformApi.EvoParams();
        evoParams.basePlayerID = model.PlayerId;
        evoParams.fodderPlayerID = playerData != null ? playerData._id : string.Empty;

        int evolveCostValue = 0;
        if (!string.IsNullOrEmpty(evoParams.fodderPlayerID))
        {
            var cost = Evolution.GetCostOfEvolution(GameStateManager.Instance.tuning.prices, playerData);
            evolveCostValue = cost[CurrencyType.GreenBucks];
        }

        costLabel.text = evolveCostValue.ToString();
    }

    /// <summary>
    /// Resolves each selected id back to the live game-state player or boost, dropping ids not
    /// found there, and prices that list in GreenBucks. An empty list shows 0.
    /// </summary>
    protected void UpdateFuseCost(List<InventoryItemData> fuseItems)
    {
        int fuseCost = 0;
        if (fuseItems.Count() > 0)
        {
            var fuseParams = new TransformApi.FuseParams();
            var model = GetCachedModel<SetupParams>();
            fuseParams.basePlayerID = model.PlayerId;
            fuseParams.fodderPlayerIDs = fuseItems.Where(x => x is PlayerData).Select(x => x._id).ToList();
            fuseParams.fodderBoostIDs = fuseItems.Where(x => x is BoostData).Select(x => x._id).ToList();

            var selectedList = new List<InventoryItemData>();
            GameStateProxy.PlayerDataDictProxy players = GameStateManager.Instance.GetGameStateProxy().players;
            for (int i = 0; i < fuseParams.fodderPlayerIDs.Count; ++i)
            {
                var player = players[fuseParams.fodderPlayerIDs[i]];
                if (player != null)
                {
                    selectedList.Add(player);
                }
            }

            GameStateProxy.BoostDataDictProxy boosts = GameStateManager.Instance.GetGameStateProxy().boosts;
            for (int i = 0; i < fuseParams.fodderBoostIDs.Count; ++i)
            {
                var boost = boosts[fuseParams.fodderBoostIDs[i]];
                if (boost != null)
                {
                    selectedList.Add(boost);
                }
            }

            CurrencyDict fuseCostOut = Fusion.GetCostOfFusion(GameStateManager.Instance.tuning, selectedList);
            fuseCost = fuseCostOut[CurrencyType.GreenBucks];
        }

        costLabel.text = fuseCost.ToString();
    }

    /// <summary>
    /// In Swap, each displayed card shows its skill difference from the docked card.
    /// </summary>
    public void OnCardHighlighted()
    {
        var model = GetCachedModel<SetupParams>();

        if (model.ScreenType == UpgradeScreenType.Swap)
        {
            foreach (ScrollItemBehavior scrollItem in cardScroller.DisplayedItems)
            {
                CardProxy proxyView = scrollItem.GetComponent<CardProxy>();
                PlayerCardView cardView = proxyView.GetDockedPlayerCardView();
                cardView.ShowStatComparison(true);
                cardView.SetStatComparisonValue(GetStatDelta(cardView));
            }
        }
    }

    /// <summary>
    /// Returns None, or None plus MaxLevel and/or MaxCards bits, with dialogBody set to the text
    /// for the last error found.
    /// </summary>
    private CardSelectErrorType CanSelectMoreCards(List<InventoryItemData> selectedItems, out string dialogBody)
    {
        Debug.Assert(GameStateManager.Initialized);
        var gameState = GameStateManager.Instance;

        CardSelectErrorType errorType = CardSelectErrorType.None;

        var screenModel = GetCachedModel<SetupParams>();
        dialogBody = string.Empty;

        // Only Train previews XP. If adding the selected items would max the card, MaxLevel is set
        // and the body filled with the previewed player's name, max level and rank.
        if (screenModel.ScreenType == UpgradeScreenType.Train)
        {
            PlayerData baseCard = screenModel.Card.GetPlayerData();
            Debug.Assert(baseCard != null);

            var cardIdsToTrain = selectedItems.Where(x => x is PlayerData).Select(x => x._id).ToList();
            var boostIdsToTrain = selectedItems.Where(x => x is BoostData).Select(x => x._id).ToList();
            PlayerData out_basePlayer;
            var isCardMaxed = Fusion.PreviewXPAddition(gameState.tuning.playerlevels,
                                                        gameState.tuning.cardpacks.Cards.Player[baseCard.rank],
                                                        gameState.GetGameStateProxy(), baseCard,
                                                        cardIdsToTrain, boostIdsToTrain, out out_basePlayer);
            if (isCardMaxed)
            {
                var playerLevelsData = gameState.tuning.playerlevels;
                var maxLevel = out_basePlayer.GetLevel(playerLevelsData);

                errorType |= CardSelectErrorType.MaxLevel;

                dialogBody = I2.Loc.LocalizationManager.GetTermTranslation("Message Boxes/Boost_CardReachedMax_Description");
                dialogBody = dialogBody.Replace("[first]", out_basePlayer.firstName);
                dialogBody = dialogBody.Replace("[last]", out_basePlayer.lastName);
                dialogBody = dialogBody.Replace("[maxlevel]", maxLevel.ToString());
                dialogBody = dialogBody.Replace("[rank]", out_basePlayer.rank.ToLocString());
            }
        }

        // Applies in every mode. With a limit of 1, any existing selection triggers MaxCards.
        if (selectedItems.Count >= GetMaxAllowedNumberOfSelectedCards())
        {
            errorType |= CardSelectErrorType.MaxCards;
            dialogBody = I2.Loc.LocalizationManager.GetTermTranslation("Message Boxes/Boost_CardLimitReached_Description");
            dialogBody = dialogBody.Replace("[x]", GetMaxAllowedNumberOfSelectedCards().ToString());
        }

        return errorType;
    }

    /// <summary>
    /// Train reads its limit from tuning, and Combine and Swap allow 1. Any other mode logs an
    /// error and returns 0, so every count meets the limit.
    /// </summary>
    private int GetMaxAllowedNumberOfSelectedCards()
    {
        var screenModel = GetCachedModel<SetupParams>();

        int retVal = 0;
        switch (screenModel.ScreenType)
        {
            case UpgradeScreenType.Train:
                Debug.Assert(GameStateManager.Initialized);
                retVal = GameStateManager.Instance.tuning.clientdisplay.MaxSelectedCards;
                break;
            case UpgradeScreenType.Combine:
            case UpgradeScreenType.Swap:
                retVal = 1;
                break;
            default:
                Debug.LogError(string.Format("Unhandled case {0} in GetMaxAllowedNumberOfSelectedCards()", screenModel.ScreenType));
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Returns the compared card's skill minus the docked card's, rounded. The sign flips when the
    /// docked player is not in the lineup: skills 70 and 75 give +5 if the docked player is in the
    /// lineup, else -5.
    /// </summary>
    private int GetStatDelta(PlayerCardView compareCard)
    {
        var screenModel = GetCachedModel<SetupParams>();
        Debug.Assert(screenModel.ScreenType == UpgradeScreenType.Swap);

        PlayerData playerDataA = screenModel.Card.GetPlayerData();
        PlayerData playerDataB = compareCard.GetPlayerData();
        var gameState = GameStateManager.Instance;
        TeamData team = gameState.GetGameStateProxy().userTeam;

        float sign = team.IsPlayerInLineup(playerDataA._id) ? 1 : -1;
        return Mathf.RoundToInt((playerDataB.GetSkillValue() - playerDataA.GetSkillValue()) * sign);
    }

    private string GetButtonLabelText()
    {
        var screenModel = GetCachedModel<SetupParams>();

        // Builds a localization key such as "Buttons/Upgrade_Train". None leaves the bare
        // "Buttons/Upgrade_" key.
        string text = "Buttons/Upgrade_";
        switch (screenModel.ScreenType)
        {
            case UpgradeScreenType.Train:
                text += "Train";
                break;
            case UpgradeScreenType.Combine:
                text += "Evolve";
                break;
            case UpgradeScreenType.Swap:
                text += "Swap";
                break;
        }

        return I2.Loc.LocalizationManager.GetTermTranslation(text);
    }
}
