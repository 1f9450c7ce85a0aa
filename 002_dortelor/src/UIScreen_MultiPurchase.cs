/*
 * Runs the reveal that follows a bulk card purchase. It takes the pending rewards, waits for the
 * player to swipe the pack open, then deals the cards one by one onto a fixed pool of animated
 * card slots, keeping a per-rank tally panel that also offers selling. OnSetup copies the rewards
 * and resets the swipe flags, and OnTransitionInComplete starts PresentRewards, which builds the
 * card list and then runs CardPackPresentation followed by CardPileIn. Each card is appended to
 * _Cards only after its reveal, so review and sell actions work only on cards already shown.
 * Selling goes through SellCards, which sends the sell transform, animates credits, lowers the
 * tally and refreshes the review scroller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using dalnevex.soccer;
using SportsData;
using SportsData.Util;
using TMPro;
using UnityEngine.EventSystems;
using I2.Loc;

public class UIScreen_MultiPurchase : UIScreen
{
    [SerializeField]
    private int _RevealTopCards = 3; // Configurable var, this number of cards is always at the end of the order of cards, and will be sorted by rarity ascending.

    [SerializeField] private GameObject _SummaryPanel;
    [SerializeField] private GameObject _SummaryItem;
    [SerializeField] private GameObject _CardPile;

    /// <summary>
    /// Each proxy's parent is the animated slot: it carries the Animator and a child named
    /// "CardBack". Slots are reused in rotation, and CardPileIn treats a slot as free when it sits
    /// in "cardIn_Wait" with no transition running.
    /// </summary>
    [SerializeField] private CardProxy[] CardProxies;

    [SerializeField] private CardScroller _CardScroller; // Used when review is for n number of cards. Panel needs to be cleaned a bunch in transitions, because it stores it's elements with null parent.
    [SerializeField] private CardProxy _CardScrollerProxy;
    [SerializeField] private Button _ConfirmSellButtonPrefab;
    [SerializeField] private Button _ReviewButton;

    /// <summary>
    /// Settings used when a revealed card is docked onto a slot for the full-size presentation.
    /// </summary>
    private readonly CardTypes.CardInitParams _cardInitParams = new CardTypes.CardInitParams( CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false );
    readonly List<CardRankSummaryItem> _SummaryItems = new List<CardRankSummaryItem>(); // Stores the Summary NGUI objects when they are intantiated, for need-based cleaning.
    private List<GeneralReward> _Rewards;
    private List<InventoryItemData> _Cards;
    /// <summary>
    /// ConfirmSellDialog adds a rank here only when the user presses Confirm, so a cancelled dialog
    /// appears again on the next sale of that rank.
    /// </summary>
    private readonly List<ItemRank> _SellDialogShown = new List<ItemRank>(); // Tracks ranks that have shown sell confirmation dialog, to not show twice per screen instance.
    private Action _NextScreen;
    /// <summary>
    /// Set by the first qualifying right swipe in OnCardPackSwipe and cleared in OnSetup. Together
    /// with _PackOpenAnimFinished it gates CardPackPresentation.
    /// </summary>
    private bool _IsCardSwiped;

    [SerializeField]
    private GameObject packOpeningTutorial;

    [SerializeField]
    private GameObject packSwipeArea;

    [SerializeField]
    private CardPackRewardView CardPackView;

    /// <summary>
    /// Once set by an accepted swipe, OnCardPackSwipeEnd no longer fades the tutorial back in.
    /// StartBundleOutAnims clears it.
    /// </summary>
    private bool _SwipeHandled;

    /// <summary>
    /// Set by OnPackOpenedCompleted. CardPackPresentation waits until both this flag and
    /// _IsCardSwiped are true.
    /// </summary>
    private bool _PackOpenAnimFinished;
    /// <summary>
    /// Set by Button_Review. While true, SellCards also removes the sold cards from the review
    /// scroller.
    /// </summary>
    private bool _InReview;

    /// <summary>
    /// Model handed to Setup. OnSetup reads only NextScreen from it, because the rewards themselves
    /// come from GeneralRewardManager.
    /// </summary>
    public class SetupParams : IModel 
    {
        public SetupParams()
        {
            Id = "MultiPurchaseSetupParams";
            NextScreen = null;
        }

        public string Id { get; set; }

        public GeneralReward Reward;

        public Action NextScreen;
    }

    // --------------------

    void Start()
    {
        // Standalone mode builds a test reward of 40 Rank0_1 and 10 Rank2_0 placeholder players
        // and runs the sequence directly.
        if ( standAlone )
        {
            OnFirstTimeInitialize();

            GeneralReward reward = new GeneralReward();
            reward.PlayerCards = new List<PlayerData>();

            for ( int i = 0; i < 40; i ++ )
            {
                reward.PlayerCards.Add( new PlayerData( string.Empty, string.Empty, ItemRank.Rank0_1, 0, PlayerRole.dw_placeholder_sparetire ) );
            }

            for ( int i = 0; i < 10; i ++ )
            {
                PlayerData pd = new PlayerData( string.Empty, string.Empty, ItemRank.Rank2_0, 0, PlayerRole.dw_placeholder_sparetire ); 
                reward.PlayerCards.Add( pd );
            }

            Setup( new SetupParams() );
            // This has to follow Setup, because OnSetup replaces _Rewards with a fresh copy of the
            // manager's rewards; the test reward is appended after that copy.
            _Rewards.Add( reward );
            OnPreTransitionIn();
            StartCoroutine( PresentRewards() );
        }
    }

    /// <summary>
    /// Flattens the rewards into one ordered card list, then plays the pack opening and the
    /// card-by-card pile reveal in sequence.
    /// </summary>
    private IEnumerator PresentRewards()
    {
        List<InventoryItemData> cards = new List<InventoryItemData>();
        // Reset here and filled by CardPileIn as each card finishes its reveal.
        _Cards = new List<InventoryItemData>();
        List<PlayerData> playerCards;
        int playerCount;
        int boostCount;

        foreach ( GeneralReward rewards in _Rewards )
        {
            playerCards = new List<PlayerData>();

            if ( rewards.PlayerCards != null )
            {
                foreach ( PlayerData pCard in rewards.PlayerCards )
                {
                    if ( pCard != null )
                    {
                        playerCards.Add( pCard );
                    }
                }
            }
            
            // A reward with no non-null player cards is skipped only while the list is still
            // shorter than the number of children in _CardPile. Once the list reaches that count,
            // such a reward goes on to the overflow branch, where its boost cards are added.
            if ( playerCards.Count() == 0 && cards.Count < _CardPile.transform.childCount)
            {
                continue;
            }

            // Overflow branch, used when this reward's players would push the list past the pile's
            // child count. Example: with 6 children, an empty list and a reward of 10 players, 10
            // > 6, so playerCount = 4. OrderBy on a bool puts players without event boosts first,
            // then lowest raw skill, and four are taken. Up to 15 boosts follow, lowest ItemRank
            // first. If the list already holds 4 or more cards, playerCount is zero or negative
            // and Take yields no players.
            if ( cards.Count + playerCards.Count > _CardPile.transform.childCount )
            {
                playerCount = 4 - cards.Count;
                boostCount = 15;

                playerCards
                    .OrderBy( x => x.eventBoosts.Any() )
                    .ThenBy( x => x.GetRawSkillValue() )
                    .Take( playerCount )
                    .ToList()
                    .ForEach( card => cards.Add( card ) );

                rewards.BoostCards
                    .Where( pCard => pCard != null ) // Not sure why, but these lists sometimes have null elements in them
                    .OrderBy( x => x.ItemRank )
                    .Take( boostCount )
                    .ToList()
                    .ForEach( card => cards.Add( card ) );
            }
            else
            {
                // Otherwise all non-null players of this reward are appended in their given order;
                // this branch adds none of the reward's BoostCards.
                foreach ( PlayerData pCard in playerCards )
                {
                    InventoryItemData icard = ( InventoryItemData )pCard;

                    if ( icard != null )
                    {
                        cards.Add( ( InventoryItemData )pCard );
                    }
                    
                }
            }
        }

        // Both enumerators are created here but driven by hand one after the other, so CardPileIn
        // does not start until CardPackPresentation has finished. Yielding each Current hands
        // values such as WaitForSeconds to Unity's coroutine runner, so the waits are still
        // honoured.
        IEnumerator cardPackEnum = CardPackPresentation( cards );
        IEnumerator cardPileEnum = CardPileIn( cards );

        while ( cardPackEnum.MoveNext() )
        {
            yield return cardPackEnum.Current;
        }

        while ( cardPileEnum.MoveNext() )
        {
            yield return cardPileEnum.Current;
        }

        // _Cards is filled card by card as each card is revealed, so sell actions only see
        // revealed cards.
    }

    /// <summary>
    /// Waits until the pack has been swiped and its opening animation has finished, then plays the
    /// opening sound, gives every slot's card back a rank, sends the slots into their intro, and
    /// returns once all slots rest in "cardIn_Wait". cards.Last() requires at least one card.
    /// </summary>
    private IEnumerator CardPackPresentation( List<InventoryItemData> cards )
    {
        while ( !_IsCardSwiped || !_PackOpenAnimFinished )
        {
            yield return null;
        }

        // The sound tier comes from the last card in the list.
        PlayCardPackOpennedFX( GetInventoryItemRank( cards.Last() ) );

        List<ItemRank> availableRanks = new List<ItemRank>();
        for ( int i = 0; i < cards.Count; i++ )
        {
            availableRanks.Add( GetInventoryItemRank( cards[i] ) );
        }

        foreach ( var cardproxy in CardProxies )
        {
            yield return new WaitForSeconds( UnityEngine.Random.Range( 0f, 0.1f ) );

            CardBack Cardback = cardproxy.transform.parent.FindChild( "CardBack" ).GetComponent<CardBack>();

            ItemRank Rank = ItemRank.Rank0_2;

            if ( availableRanks.Any() )
            {
                // Ranks are drawn at random without replacement, and slots left over once the pool
                // runs out keep Rank0_2. Example: ranks [0, 0, 3] across five slots give three
                // slots those ranks in random order and two slots Rank0_2.
                Rank = availableRanks[UnityEngine.Random.Range( 0, availableRanks.Count )];
                availableRanks.Remove( Rank );
            }

            Cardback.setRank( Rank );


            Animator animator = cardproxy.transform.parent.GetComponent<Animator>();
            animator.enabled = true;

            animator.SetTrigger( "packOpened" );
            yield return null;
            animator.SetTrigger( "packOpened" );
        }

        // The loop keeps polling until every slot has left its transition and reached the waiting
        // state.
        while ( CardProxies.Any( x => x.transform.parent.GetComponent<Animator>().IsInTransition( 0 ) || !x.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ).IsName( "cardIn_Wait" ) ) )
        {
            yield return null;
        }
    }

    /// <summary>
    /// For each card, this waits for an idle slot, clears its triggers, brings it to the front and
    /// sets its back rank. It then plays either the full presentation or a short intro, updates the
    /// tally and _Cards, and fades older slots for reuse.
    /// </summary>
    private IEnumerator CardPileIn( List<InventoryItemData> cards )
    {
        // -1 means no rank has been seen yet; GetInventoryItemRank returns the same value for
        // unsupported item types.
        ItemRank lastRank = (ItemRank)(-1);

        for ( int i = 0; i < cards.Count; i ++ )
        {
            InventoryItemData card = cards[i];

            yield return new WaitForSeconds( UnityEngine.Random.Range( 0f, 0.1f ) );

            // Get card
            CardProxy cardproxy = null;
            // Polls every frame for an idle slot, and still yields one frame after finding one.
            while ( cardproxy == null )
            {
                foreach ( var cardproxyI in CardProxies )
                {
                    Animator animatorI = cardproxyI.transform.parent.GetComponent<Animator>();

                    if ( animatorI.GetCurrentAnimatorStateInfo( 0 ).IsName( "cardIn_Wait" ) && !animatorI.IsInTransition( 0 ) )
                    {
                        cardproxy = cardproxyI;
                        break;
                    }
                }

                yield return null;
            }


            Animator animator = cardproxy.transform.parent.GetComponent<Animator>();
            animator.ResetTrigger( "showPlayer" );
            animator.ResetTrigger( "reset" );
            animator.ResetTrigger( "fadeCard" );
            animator.ResetTrigger( "packOpened" );
            animator.enabled = true;

            // Under Unity UI, the last sibling draws on top, so the current card covers the older
            // slots.
            cardproxy.transform.parent.gameObject.transform.SetAsLastSibling();

            CardBack Cardback = cardproxy.transform.parent.FindChild( "CardBack" ).GetComponent<CardBack>();

            ItemRank Rank = GetInventoryItemRank( card );
            Cardback.setRank( Rank );

            // Event boost check. If not, group reveal last few.
            if ( ( card != null && card.inventoryItemType == InventoryItemType.PlayerCards && ( ( PlayerData )card ).eventBoosts.Any() ) || i >= ( cards.Count - _RevealTopCards ) )
            {
                // Reached for event-boosted player cards and for the last _RevealTopCards indices.
                // In standalone mode no card is docked and no fireworks play; only the slot
                // animation runs.
                if ( !standAlone )
                {
                    StadiumFireworksManager.Instance.PlayFireworks( StadiumFireworksManager.FireworksShow.GameWinFireworks );
                    cardproxy.DockCard( card, _cardInitParams );
                }

                while ( CardProxies.Any( x => x.transform.parent.GetComponent<Animator>().IsInTransition( 0 ) ) )
                {
                    yield return null;
                }

                // "showPlayer" is set again every frame until the Animator actually enters
                // card_PresentCard.
                while ( !animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "card_PresentCard" ) )
                {
                    animator.SetTrigger( "showPlayer" );
                    yield return null;
                }

                PlayCardRevealFX( Rank );

                // Waits until the present clip has played through once (normalizedTime of at least
                // 1) with no transition running.
                while ( !animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "card_PresentCard" ) || animator.IsInTransition( 0 ) || animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
                {
                    yield return null;
                }

                // Animator triggers stay set until consumed, so the leftover one is cleared before
                // this slot is reused.
                animator.ResetTrigger( "showPlayer" );
            }
            else
            {
                // The integer overload of Random.Range excludes the maximum, so the value is 0 to
                // 5 and picks one of the intro variants.
                int randomAnim = UnityEngine.Random.Range( 0, 6 );              
                animator.SetInteger( "randCardIntro", randomAnim );

                if ( !standAlone )
                {
                    // The first quick card only records its rank. A later quick card with a
                    // different rank plays tie fireworks and the reveal sound, then waits for the
                    // clip to finish. Example: ranks 0, 0, 1 trigger this on the third card only.
                    if ( lastRank == (ItemRank)(-1) )
                    {
                        lastRank = Rank;
                    }

                    if ( lastRank != Rank )
                    {
                        StadiumFireworksManager.Instance.PlayFireworks( StadiumFireworksManager.FireworksShow.GameTieFireworks );
                        PlayCardRevealFX( Rank );
                        yield return new WaitForSeconds( 0.5f );
                        lastRank = Rank;

                        while ( animator.IsInTransition( 0 ) || animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
                        {
                            yield return null;
                        }

                        StadiumFireworksManager.Instance.StopFireworks( StadiumFireworksManager.FireworksShow.GameTieFireworks );
                    }
                }
            }

            // The tally and _Cards are updated only after the card's animation phase, so sell
            // actions never reach an unrevealed card.
            IncrementSummary( card, 1 );
            _Cards.Add( card );

            yield return null;

            // After each card, any of the first three children of _CardPile that is not waiting
            // gets "fadeCard". Because the active slot was moved to last sibling, indices 0 to 2
            // are the oldest slots. This needs at least three children.
            int toFree = 3; // How many cards to free up

            // Free up cards, reset back for next run
            for ( int freecards = 0; freecards < toFree; freecards++ )
            {
                Animator childAnim = _CardPile.transform.GetChild( freecards ).GetComponent<Animator>();

                if ( !childAnim.GetCurrentAnimatorStateInfo( 0 ).IsName( "cardIn_Wait" ) )
                {
                    childAnim.SetInteger( "randCardIntro", 0 );
                    childAnim.SetTrigger( "fadeCard" );
                }
            }

            // When the current slot holds a docked card, every other proxy returns its docked
            // card, leaving only this slot with one.
            if ( cardproxy.GetDockedCard() != null )
            {
                foreach ( var cardproxyI in CardProxies )
                {
                    if ( cardproxyI.GetInstanceID() == cardproxy.GetInstanceID() )
                    {
                        continue;
                    }

                    cardproxyI.ReturnDockedCardToManager();
                }
            }
        }

        // Fireworks are stopped three seconds after the last card by a separate coroutine.
        StartCoroutine( StopFireworks() );
    }

    /// <summary>
    /// Maps the rank to an opening-sound tier: -1 to 2 low, 3 to 4 medium, 5 to 7 high. Any other
    /// value plays nothing.
    /// </summary>
    private void PlayCardPackOpennedFX( ItemRank rank )
    {
        switch ( ( int )rank )
        {
            case -1:
            case 0:
            case 1:
            case 2:
                {
                    PlayAudio( "CPOpenParticleLow" );
                    break;
                }
            case 3:
            case 4:
                {
                    PlayAudio( "CPOpenParticleMed" );
                    break;
                }
            case 5:
            case 6:
            case 7:
                {
                    PlayAudio( "CPOpenParticleHigh" );
                    break;
                }
        }
    }

    /// <summary>
    /// Maps the rank to reveal sounds: -1 silent, 0 to 2 low, 3 to 5 medium with a cheer, 6 to 7
    /// high with a cheer. Rank 5 is medium here but high in PlayCardPackOpennedFX.
    /// </summary>
    private void PlayCardRevealFX( ItemRank rank )
    {
        switch ( ( int )rank )
        {
            case -1:
                break;
            case 0:
                {
                    PlayAudio( "GetCardClassLow" );
                    break;
                }
            case 1:
                {
                    PlayAudio( "GetCardClassLow" );
                    break;
                }
            case 2:
                {
                    PlayAudio( "GetCardClassLow" );
                    break;
                }
            case 3:
                {
                    PlayAudio( "GetCardClassMed" );
                    PlayAudio( "GetCardClassMedCheer" );
                    break;
                }
            case 4:
                {
                    PlayAudio( "GetCardClassMed" );
                    PlayAudio( "GetCardClassMedCheer" );
                    break;
                }
            case 5:
                {
                    PlayAudio( "GetCardClassMed" );
                    PlayAudio( "GetCardClassMedCheer" );
                    break;
                }
            case 6:
                {
                    PlayAudio( "GetCardClassHigh" );
                    PlayAudio( "GetCardClassHighCheer" );
                    break;
                }
            case 7:
                {
                    PlayAudio( "GetCardClassHigh" );
                    PlayAudio( "GetCardClassHighCheer" );
                    break;
                }
        }
    }

    private IEnumerator StopFireworks()
    {
        yield return new WaitForSeconds( 3 );
        StadiumFireworksManager.Instance.StopAllFireworks();
    }

    /// <summary>
    /// Finds or creates the tally row for the card's rank and adds valueChange to it: +1 on reveal,
    /// -1 per card sold.
    /// </summary>
    void IncrementSummary( InventoryItemData card, int valueChange )
    {
        ItemRank rank = GetInventoryItemRank( card );
        CardRankSummaryItem rankItem;

        if ( !_SummaryItems.Any( x => x.GetRank() == rank ) )
        {
            GameObject summaryItem = Instantiate( _SummaryItem ) as GameObject;
            summaryItem.transform.SetParent( _SummaryPanel.transform, false );

            rankItem = summaryItem.GetComponent<CardRankSummaryItem>();
            CurrencyDict cost = GetCardsSellValue( new List<InventoryItemData>() { card } );
            // The row's price is the credit value of the single card that created it. Its sell
            // button goes to SellAllRank.
            rankItem.Setup( rank, cost[CurrencyType.Credits] );

            rankItem._OnSellClick = SellAllRank;
            _SummaryItems.Add( rankItem );

            summaryItem.animation.Play( "SummaryItem_In" );
        }
        else
        {
            rankItem = _SummaryItems.First( x => x.GetRank() == rank );
        }

        rankItem.IncrementValue( valueChange );

        // The increment animation is not restarted while it is still playing, so rapid reveals do
        // not cut it off.
        if ( !rankItem.animation.isPlaying )
        {
            rankItem.animation.Play( "SummaryItem_Increment" );
        }
    }

    public override void OnFirstTimeInitialize()
    {
        base.OnFirstTimeInitialize();
    }

    protected override void OnSetup( IModel model, bool cachedModel )
    {
        // Only bulk card rewards and empty rewards are removed from the manager. Every reward,
        // including any left in the manager, is still copied into _Rewards.
        SetupParams setupParams = ( SetupParams )model;
        _Rewards = new List<GeneralReward>( GeneralRewardManager.Instance.Rewards ); // Store a copy of these rewards in this screen, and remove those rewards from the GeneralRewardManager, so that if
                                                                                     // We purchase more cards, we dont show these from the store.
        GeneralRewardManager.Instance.RemoveAll( x => x.IsBulkCardReward() || (x.GetNumberOfRewards() == 0));

        _NextScreen = setupParams.NextScreen;

        // Both flags are reset so a reused screen instance waits for a new swipe and a new opening
        // animation.
        _IsCardSwiped = false;
        _PackOpenAnimFinished = false;

        _InReview = false;
    }

    /// <summary>
    /// Puts every slot back to its reset state, restarts the pack particles, clears the tally and
    /// shows the swipe tutorial at full opacity.
    /// </summary>
    protected override void OnPreTransitionIn()
    {
        UIOverlay_TopMenu uiTopMenu = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>();

        if ( uiTopMenu != null )
        {
            uiTopMenu.SyncCurrencyDisplay();
        }

        GetComponent<InvokeEvent>().enabled = true;

        foreach ( var cardProxy in CardProxies )
        {
            Animator animator = cardProxy.transform.parent.GetComponent<Animator>();
            animator.SetTrigger( "reset" );
            animator.ResetTrigger( "showPlayer" );
            animator.ResetTrigger( "fadeCard" );
            animator.ResetTrigger( "packOpened" );
        }

        ParticleSystem[] particleSystems = CardPackView.GetComponentsInChildren<ParticleSystem>( true );

        foreach ( var ps in particleSystems )
        {
            // Deactivating and then reactivating each particle object re-runs its enable step for
            // the new pack.
            ps.gameObject.SetActive( false );
            ps.gameObject.SetActive( true );
        }

        CleanupSummaryPanel();

        packOpeningTutorial.GetComponent<CanvasGroup>().alpha = 1.0f;

    }

    public override void OnPreTransitionOut()
    {
        ScreenManager.Instance.SetTopMenuButtonsState( UIOverlay_TopMenu.ButtonType.Back, UIOverlay_TopMenu.ButtonState.Interactive );

        base.OnPreTransitionOut();
    }

    public override void OnTransitionInComplete()
    {
        base.OnTransitionInComplete();

        // Presentation starts once the screen is fully in; it then idles inside
        // CardPackPresentation until the swipe.
        StartCoroutine( PresentRewards() );
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();

        // Returns docked cards and resets slots before the tally is destroyed and all coroutines,
        // including the delayed fireworks stop, are halted.
        CleanupCardPile();

        CleanupSummaryPanel();
        StopAllCoroutines();
        StadiumFireworksManager.Instance.StopAllFireworks();
    }

    public override void BackButtonSelected()
    {
    }

    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen( Scenes.Store );
    }

    void CleanupSummaryPanel()
    {
        foreach ( CardRankSummaryItem item in _SummaryItems )
        {
            Destroy( item.gameObject );
        }
        _SummaryItems.Clear();
    }

    /// <summary>
    /// Resets every slot's intro variant and state and returns its docked card. Used when opening
    /// review and on transition out.
    /// </summary>
    public void CleanupCardPile()
    {
        foreach ( var proxyI in CardProxies )
        {
            Animator animator = proxyI.transform.parent.GetComponent<Animator>();
            animator.SetInteger( "randCardIntro", 0 );
            animator.SetTrigger( "reset" );
            proxyI.ReturnDockedCardToManager();
        }
    }

    public void Button_Done()
    {
        StartCoroutine( GoToNextScreen() );
    }

    public void Button_BuyMore()
    {
    }

    /// <summary>
    /// Opens the scroller on every revealed card with the last one focused, wires selection and
    /// recycling callbacks, and clears the pile because the cards now appear in the scroller.
    /// </summary>
    public void Button_Review()
    {
        // _Cards holds only the cards revealed so far, and Last throws on an empty list.
        _CardScroller.Initialize( _Cards.Cast<InventoryItemData>(), _Cards.Last(), true );
        _CardScroller.OnSelectedCallback = OnCardSelected;
        _CardScroller.SetSelectionMode( CardScroller.SelectionMode.MultiSelect );
        _CardScroller.OnItemBecameActiveCallback = OnitemActive;
        _InReview = true;
        _ReviewButton.interactable = false;

        CleanupCardPile();
    }

    /// <summary>
    /// A recycled scroll item may still carry a sell button; it is found by the prefab's name,
    /// which OnCardSelected gives each instance.
    /// </summary>
    void OnitemActive( CardProxy proxyCard )
    {
        Transform buttonTransform = proxyCard.transform.FindChild( _ConfirmSellButtonPrefab.name );
        if ( buttonTransform != null )
        {
            GameObject button = buttonTransform.gameObject;
            if ( button != null )
            {
                Destroy( button );
            }
        }
    }

    /// <summary>
    /// Any selection change first removes every sell button. Selecting then adds one button for
    /// that card and makes it the only selected item, even in multi-select mode. Deselecting clears
    /// the selection. Always returns true.
    /// </summary>
    bool OnCardSelected( BaseCardViewProxy cardView, bool selected )
    {
        GameObject sellButton;
        // on any select, delete all sell buttons first
        foreach ( ScrollItemBehavior item in _CardScroller.DisplayedItems )
        {
            Transform buttonTransform = item.transform.FindChild( _ConfirmSellButtonPrefab.name );
            if ( buttonTransform != null )
            {
                sellButton = buttonTransform.gameObject;
                if ( sellButton != null )
                {
                    Destroy( sellButton );
                }
            }
        }

        // on select, add sell button
        if ( selected )
        {
            sellButton = Instantiate( _ConfirmSellButtonPrefab.gameObject ) as GameObject;
            // Instantiate appends "(Clone)" to the name, so the name is reset to let FindChild
            // locate the button later.
            sellButton.name = _ConfirmSellButtonPrefab.name;
            CurrencyDict sellValues = GetCardsSellValue( new List<InventoryItemData>() { cardView.GetItemData() } );
            TextMeshProUGUI sellValueText = sellButton.transform.FindChild( "TMPro_SellValue" ).GetComponent<TextMeshProUGUI>();
            sellValueText.text = sellValues[CurrencyType.Credits].ToString();
            sellButton.SetActive( true );
            // Parenting to the card view's parent places the button on the scroll item, which is
            // where the cleanup searches.
            sellButton.transform.SetParent( cardView.transform.parent, false );
            _CardScroller.SetSelectedItems( new List<InventoryItemData>() { cardView.GetItemData() } );
        }
        // on deselect, do nothing. Buttons already deleted
        else
        {
            _CardScroller.ClearSelected();
        }
        return true;
    }

    /// <summary>
    /// Waits one frame, runs the stored next-screen action or a default one that opens the store on
    /// the card packs tab, then terminates the scroller.
    /// </summary>
    IEnumerator GoToNextScreen()
    {
        yield return null;

        if ( _NextScreen == null )
        {
            // The default is stored in _NextScreen, so later calls reuse it.
            _NextScreen = () =>
            {
                IScreenManager screenManager = ScreenManager.Instance;

                Action<UIScreen_Store> setup = storeScreen =>
                {
                    UIScreen_Store.SetupParams setupParams = new UIScreen_Store.SetupParams( Scenes.PlayMode );
                    setupParams.TabType = StoreIAPTabType.CardPacks;
                    storeScreen.Setup( setupParams );
                };

                screenManager.ShowScreen( DEFAULT_TRANSITION_IN, DEFAULT_TRANSITION_OUT, setup );
            };
            _NextScreen();
        }
        else
        {
            _NextScreen();
        }

        _CardScroller.Terminate();
    }

    private IEnumerator StartBundleOutAnims()
    {
        // Disables the pack view, shows the tutorial and re-arms the tutorial fade for the next
        // swipe.
        CardPackView.Enabled = false;
        packOpeningTutorial.GetComponent<CanvasGroup>().alpha = 1.0f;
        _SwipeHandled = false;

        yield return null;
    }

    public void OnCardPackSwipeBegin()
    {
        // The tutorial fades out over 0.1 seconds as soon as a drag begins.
        CanvasGroup alpha = packOpeningTutorial.GetComponent<CanvasGroup>();
        alpha.TweenAlpha( this, 0.0f, 0.1f );
    }

    public void OnCardPackSwipeEnd()
    {
        // If the swipe was not accepted, the tutorial fades back in.
        if ( !_SwipeHandled )
        {
            CanvasGroup alpha = packOpeningTutorial.GetComponent<CanvasGroup>();
            alpha.TweenAlpha( this, 1.0f, 0.1f );
        }
    }

    public void OnCardPackSwipe( BaseEventData eventData )
    {
        // Only drags that start on packSwipeArea while the pack view is enabled count. The
        // threshold is 20% of the area's width in its local space. Example: with a width of 500, a
        // press at x = -80 and a release at x = 40 move 120, which passes the 100 threshold.
        // Leftward drags are negative and never pass.
        if ( CardPackView.Enabled )
        {
            PointerEventData pointerEventData = ( PointerEventData )eventData;
            if ( pointerEventData.pointerDrag == packSwipeArea )
            {
                float swipeThresholdX = pointerEventData.pointerDrag.GetComponent<RectTransform>().rect.width * 0.20f;

                RectTransform rectTransform = pointerEventData.pointerDrag.GetComponent<RectTransform>();

                Vector2 localPosPress;
                RectTransformUtility.ScreenPointToLocalPointInRectangle( rectTransform, pointerEventData.pressPosition, Camera.main, out localPosPress );

                Vector2 localPosRelease;
                RectTransformUtility.ScreenPointToLocalPointInRectangle( rectTransform, pointerEventData.position, Camera.main, out localPosRelease );

                float swipeDistanceX = localPosRelease.x - localPosPress.x;
                bool rightSwipe = swipeDistanceX > swipeThresholdX;

                // If cardPac Swipe was right, play PackOpen then start the whole sequence
                if ( rightSwipe && !_IsCardSwiped )
                {
                    // Only the first accepted swipe counts. _PackOpenAnimFinished must still be
                    // set separately by OnPackOpenedCompleted.
                    _IsCardSwiped = true;
                    PlayAnimation( "UI_PackOpening_openPack" );
                    _SwipeHandled = true;
                }
            }
        }
    }

    public void OnPackOpenedCompleted()
    {
        _PackOpenAnimFinished = true;
    }

    public void SellCards( List<InventoryItemData> cards )
    {
        /// Logic stuff
        TransformApi.SellCardParams param;
        param = new TransformApi.SellCardParams();
        param.cardsToSellDict = new SortedDictionary<string, InventoryItemType>();
        for ( int i = 0; i < cards.Count; i ++ )
        {
            // SortedDictionary.Add throws on a duplicate key, so each card passed in must have a
            // distinct _id.
            param.cardsToSellDict.Add(cards[i]._id, cards[i].inventoryItemType );
        }
        // The transform's result is not inspected here; the UI updates below run in any case.
        Manager<GameStateManager>.Instance.DoTransformWithResult<bool, TransformApi.SellCardParams>( TransformApi.SellCards, param );

        /// UI stuff
        CurrencyDict sellCurrency = GetCardsSellValue( cards );
        ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().AddCurrencyAnimation( CurrencyType.Credits, Vector3.zero, sellCurrency[CurrencyType.Credits], true );

        // The back button is hidden after any sale; OnPreTransitionOut makes it interactive again.
        ScreenManager.Instance.SetTopMenuButtonsState( UIOverlay_TopMenu.ButtonType.Back, UIOverlay_TopMenu.ButtonState.Hidden );

        for ( int i = 0; i < cards.Count; i ++ )
        {
            // Removing the card and decrementing the tally per card keeps each rank row in step
            // with _Cards.
            _Cards.Remove( cards[i] );
            IncrementSummary( cards[i], -1 );
        }

        if ( _InReview )
        {
            StartCoroutine( RemoveCardsFromScroller( cards ) );
        }

        if ( _Cards.Count == 0 )
        {
            // With no revealed cards left, review stays disabled.
            _ReviewButton.interactable = false;
        }

        _CardScroller.ForceUpdate();
    }

    IEnumerator RemoveCardsFromScroller( List<InventoryItemData> itemDatas )
    {
        // This runs after SellCards has already updated _Cards. If every card is gone, the
        // scroller is terminated and left empty.
        if ( itemDatas.Count == 1 ) // If single card, remove single card, otherwise reinit whole scroller
        {
            _CardScroller.RemoveCard( itemDatas[0] );
        }
        else
        {
            _CardScroller.Terminate();
            if ( _Cards.Count > 0 )
            {
                _CardScroller.Initialize( _Cards, _Cards.Last(), true );
            }
        }
        yield return null;
    }

    public void SellAllRank( ItemRank rank, Action CancelAction )
    {
        // Works only on revealed cards of this rank. The confirm lambda re-queries _Cards when it
        // runs, so cards revealed while the dialog is open are sold as well.
        CurrencyDict sellCurrency = GetCardsSellValue( _Cards.Where( x => GetInventoryItemRank( x ) == rank ).ToList() );
        ConfirmSellDialog( rank, _Cards.Where( x => ( GetInventoryItemRank( x ) == rank ) ).Count(), sellCurrency[CurrencyType.Credits],
            // The Sell function
            () =>
            {
                SellCards( _Cards.Where( x => GetInventoryItemRank( x ) == rank ).ToList() );
            },
            CancelAction );
    }

    public void SellSelectedCard()
    {
        // Uses the first selected item; OnCardSelected keeps at most one, and a selection must
        // exist.
        CurrencyDict sellCurrency = GetCardsSellValue( new List<InventoryItemData> { _CardScroller.SelectedItems[0] } );
        ConfirmSellDialog( GetInventoryItemRank( _CardScroller.SelectedItems[0] ), 1, sellCurrency[CurrencyType.Credits],
            // The Sell function
            () =>
            {
                SellCards( new List<InventoryItemData> { _CardScroller.SelectedItems[0] } );
                _CardScroller.ClearSelected();
            }
        );
    }

    public CurrencyDict GetCardsSellValue( List<InventoryItemData> cards )
    {
        // Sums each player card's GrindCardValue entry for its rank from the home team's tuning.
        // Other item types are logged and add nothing. Standalone mode returns a flat 10 credits
        // whatever the card count.
        CurrencyDict totalCredits = new CurrencyDict();

        if ( !standAlone )
        {
            // Get the prices book
            var pricesBook = Manager<GameStateManager>.Instance.GetGameStateProxy( TeamType.Home ).tuning.prices;

            // Parse them out into our local variables
            var GrindCardValue = pricesBook.GrindCardValue;

            for( int i = 0; i < cards.Count; i ++ )
            {
                InventoryItemData item = cards[i];
                if ( item.inventoryItemType == InventoryItemType.PlayerCards )
                {
                    var dict = GrindCardValue[item.inventoryItemType];
                    totalCredits.AddCurrency( dict[GetInventoryItemRank( item )] );
                }
                else
                {
                    Debug.Log( "unimplemented item type : " + item.inventoryItemType );
                }
            }
        }
        else
        {
            totalCredits[CurrencyType.Credits] = 10;
        }

        return totalCredits;
    }

    public void ConfirmSellDialog( ItemRank rank, int count, int value, Action confirmAction, Action cancelAction = null )
    {
        // On 'Bonus' cards, dont ask on sell
        if ( ( int )rank < 2 || _SellDialogShown.Contains( rank ) )
        {
            confirmAction();
            return;
        }

        ModalDialogManager.Instance.QueueDialog( messageOverlay =>
        {
            // The title and body switch between singular and plural terms, and the plural body
            // also receives the count as its third argument.
            string title = LocalizationManager.GetTermTranslation( count > 1 ? "Message Boxes/SELL_CARDS_TITLE" : "Message Boxes/SELL_PLAYER_TITLE", false );
            string body;
            if ( count > 1 )
            {
                body = string.Format( LocalizationManager.GetTermTranslation( "Message Boxes/SELL_CARDS_TEXT", false ), rank.ToLocString(), value.ToString(), count.ToString() );
            }
            else
            {
                body = string.Format( LocalizationManager.GetTermTranslation( "Message Boxes/SELL_PLAYER_TEXT", false ), rank.ToLocString(), value.ToString() );
            }

            messageOverlay.Setup( title, body, null );

            messageOverlay.RegisterButton(
                "Confirm",
                UI_Modal_Dialog.ButtonAlign.AlignVertical,
                () =>
                {
                    _SellDialogShown.Add( rank );
                    confirmAction();
                }
            );
            messageOverlay.RegisterButton(
                "Cancel",
                UI_Modal_Dialog.ButtonAlign.AlignVertical,
                () =>
                {
                    if ( cancelAction != null )
                    {
                        cancelAction();
                    }
                },
                null,
                0.1f,
                "Button_No",
                true );
        }
        , "DialogSellPlayers"
        , false );
    }

    /// <summary>
    /// Reads the rank from the player or boost data and returns -1 for any other item type.
    /// </summary>
    public ItemRank GetInventoryItemRank( InventoryItemData item )
    {
        if ( item.inventoryItemType == InventoryItemType.PlayerCards )
        {
            return ( ( PlayerData )item ).rank;
        }
        else if ( item.inventoryItemType == InventoryItemType.Boost )
        {
            return ( ( BoostData )item ).ItemRank;
        }
        else
        {
            Debug.Log( "unimplemented item type : " + item.inventoryItemType );
        }

        return (ItemRank)(-1);
    }

    // Animation FX
    public void Anim_ExplodeCard( CardProxy proxy )
    {
        // The explosive effect plays only when the proxy holds a docked player card view.
        if ( proxy != null && proxy.GetDockedPlayerCardView() != null )
        {
            proxy.GetDockedPlayerCardView().PlayExplosiveEffect();
        }
    }

    public void Anim_ShakeCamera()
    {
        // The call without the includeInactive flag finds only active UIShake components under
        // this screen.
        UIShake[] screenShakers = GetComponentsInChildren<UIShake>();

        foreach ( UIShake screenShake in screenShakers )
        {
            screenShake.Play();
        }
    }
}
