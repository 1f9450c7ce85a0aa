/*
 * Shows two store offers side by side in one pooled dialog. Setup stores both models but takes all
 * shared view data from the first one: title, description, background, seal, width, reward pool,
 * sparkle and rays. Each purchase button is filled from its own model. Pool callbacks show or hide
 * the object together with every child Animation, and recycling calls Clear so the reward pool can
 * be set up again on the next Setup. Update redraws the first model's expiry countdown each frame.
 * Both purchase handlers share one in-flight flag and turn global input off until the funds check
 * fails or the purchase callback runs.
 */
using ClientInterfaces;
using SportsData;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;

public class StoreOfferCombinedView : UI_Custom_Modal_Dialog 
{
	/// <summary>
	/// Localization category passed to every Localize call in this view.
	/// </summary>
	const string LOC_CATEGORY = "Special Offers";

    #region Serialized Fields
    /// <summary>
    /// Widgets for one purchase button; UpdatePurchaseButtons turns on at most one of CashObject
    /// and GoldObject as the currency icon beside Price.
    /// </summary>
    [Serializable]
    public class OffersButton
    { 
        public Button PurchaseButton;
        public GameObject CashObject;
        public GameObject GoldObject;
        public TextMeshProUGUI Price;
        public TextMeshProUGUI ButtonText;
    } 
    [SerializeField]
    private OffersButton Offer1;
    [SerializeField]
    private OffersButton Offer2;
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Desc;
	#endregion

	#region Expiration Time
	[SerializeField]
	private GameObject ExpirationTimeLabel;
	[SerializeField]
	private TextMeshProUGUI ExiprationTime;
	#endregion

	#region Reward Spots
	[SerializeField]
	private PoolDisplayWidget poolWidget;
	#endregion

	#region Close Button
	[SerializeField]
	private Button CloseButton;
    #endregion

    #region Sale Seal
    [SerializeField]
    private GameObject SaleSeal;
    [SerializeField]
    private TextMeshProUGUI SaleSealText;
    #endregion

    #region Dynamic Backgound
    [SerializeField]
    private Image DynamicBackground;
    [SerializeField]
    private Material[] BackgroundMaterials;
    #endregion

    #region Extras
    [SerializeField]
    private GameObject SparkleFX;
    [SerializeField]
    private GameObject Rays;
    #endregion

    #region Data Source
    /// <summary>
    /// _Model1 drives all shared view data and the expiry timer; _Model2 only fills the second
    /// button and adds its claim state to the check in Update.
    /// </summary>
    private IStoreOffer _Model1;
    private IStoreOffer _Model2;
	/// <summary>
	/// Cached from _Model1 in Setup and read by every Update* helper, so it must be set before any
	/// of them runs.
	/// </summary>
	private OfferViewInstance _OfferView;
	#endregion

	#region Purchasing
	/// <summary>
	/// Blocks a second purchase while one is in flight; cleared on insufficient funds, on a failed
	/// purchase and on success.
	/// </summary>
	private bool _isPurchasing = false;
    #endregion

    /// <summary>
    /// Setup displays rewards only when the object is active, so this covers a view set up while
    /// hidden; it calls DisplayItems directly without touching _IsRewardsSetup.
    /// </summary>
    void OnEnable()
    {
        if (_Model1 != null)
        {
            var rewardPoolId = _Model1.GetRewardPool ();
            if (!string.IsNullOrEmpty (rewardPoolId))
            {
                poolWidget.DisplayItems (rewardPoolId, _OfferView.PoolAnimation, _OfferView.TounamentId);
            }
        }
    }

    /// <summary>
    /// DEFAULT_WIDTH applies when the offer Width is zero or negative; title and description are
    /// narrowed to BADGE_TEXT_WIDTH while the sale seal shows, DEFAULT_TEXT_WIDTH otherwise.
    /// </summary>
    private const float DEFAULT_WIDTH = 640;
    private const float BADGE_TEXT_WIDTH = 450;
    private const float DEFAULT_TEXT_WIDTH = 600;

    /// <summary>
    /// Pool return callback: hides the object, stops its animations and calls Clear so the next
    /// Setup may display rewards again.
    /// </summary>
    public static void sOnOfferRecycle(Component component)
    {
        component.gameObject.SetActive(false);
        
        StoreOfferCombinedView comp = component as StoreOfferCombinedView;
		ChangeAnimationsState (component, false);
		comp.Clear ();
    }

    /// <summary>
    /// Freshly created pooled instances start hidden with animations stopped until spawned.
    /// </summary>
    public static void sOnOfferCreate(Component component)
    {
        component.gameObject.SetActive(false);
		ChangeAnimationsState (component, false);
    }

    public static void sOnOfferSpawn(Component component)
    {
        component.gameObject.SetActive(true);
		ChangeAnimationsState (component, true);
    }

    public static void ChangeAnimationsState(Component component, bool state)
    {
		// Passing true includes inactive children, so animations under hidden objects are switched
		// too.
		foreach (var anim in component.gameObject.GetComponentsInChildren<Animation> (true))
		{
			anim.enabled = state;
		}
    }

    /// <summary>
    /// model1 must be non-null because GetViewData is called on it at once; showCloseButton only
    /// toggles the optional close button.
    /// </summary>
    public void Setup(IStoreOffer model1, IStoreOffer model2, bool showCloseButton = false)
    {
        _Model1 = model1;
        _Model2 = model2;
		_OfferView = _Model1.GetViewData();

		UpdateToggles(showCloseButton);

		UpdatePurchaseButtons (_Model1, Offer1);
		UpdatePurchaseButtons (_Model2, Offer2);

		UpdateTitleDescription ();
		UpdateBackground ();
		UpdateSizes ();

		UpdateSeal();
		var rewardPoolId = _Model1.GetRewardPool ();
		if (isActiveAndEnabled) {
			// If Setup is called twice without Clear in between, SetupRewards finds
			// _IsRewardsSetup already true and skips the second display.
			poolWidget.ResetAnimation ();
			SetupRewards (rewardPoolId, _OfferView.PoolAnimation);
		}
    }

	void UpdateToggles(bool showCloseButton)
	{
		if (CloseButton != null)
			CloseButton.gameObject.SetActive (showCloseButton);
		
		// SparkleFX and Rays are used without null checks, unlike CloseButton.
		SparkleFX.SetActive (_OfferView.ShowSparkle);
		Rays.SetActive (_OfferView.ShowRays);
	}

	/// <summary>
	/// Resets only reward display state and sparkle; both models and the in-flight flag are left as
	/// they are.
	/// </summary>
	public void Clear()
	{
		_IsRewardsSetup = false;
		SparkleFX.gameObject.SetActive (false);
		poolWidget.ResetAnimation ();
	}

	/// <summary>
	/// Set by SetupRewards and cleared only by Clear.
	/// </summary>
	bool _IsRewardsSetup = false;
	void SetupRewards(string poolId, StoreOfferTuningData.PoolDisplayOptions animation)
	{
		Debug.Assert (!string.IsNullOrEmpty (poolId));
		Debug.Assert (poolWidget != null);
		Debug.Assert (!_IsRewardsSetup, "Rewards are already setup!1!");
		if (_IsRewardsSetup) {
			return;
		}
		_IsRewardsSetup = true;
		poolWidget.DisplayItems (poolId, animation, _OfferView.TounamentId);
	}

    void UpdatePurchaseButtons (IStoreOffer model, OffersButton button)
    {
        // Price priority is USD, then Gold, then Cash; for example {Gold:"50", Cash:"200"} shows
        // "50" with only the gold icon, and USD shows its price with no icon. A null cost leaves
        // the price text untouched.
        Dictionary<CurrencyType, string> currencyCost = model.GetItemCost();

        button.GoldObject.SetActive(false);
        button.CashObject.SetActive(false);
		// Button text comes from this model's own view data, not from _OfferView.
		button.ButtonText.text = model.GetViewData ().BuyButtonText.Localize(LOC_CATEGORY);

        if (currencyCost != null)
        {
			if (currencyCost.ContainsKey (CurrencyType.USD))
			{
				button.Price.text = currencyCost [CurrencyType.USD];
			}
			else if (currencyCost.ContainsKey(CurrencyType.Gold))
            {
                button.Price.text = currencyCost[CurrencyType.Gold];
                button.GoldObject.SetActive(true);
            } 
            else if(currencyCost.ContainsKey(CurrencyType.Cash))
            {
                button.Price.text = currencyCost[CurrencyType.Cash];
                button.CashObject.SetActive(true);
            }
            else
            {
                button.Price.gameObject.SetActive(false);
            }
        }
    }

    void UpdateTitleDescription()
    {
		if (Title != null) {
			Title.text = _OfferView.TitleLoc.Localize (LOC_CATEGORY);
		}
		if (Desc != null) {
			string temp = _OfferView.DescLoc.Localize (LOC_CATEGORY);

			// The long from GetFrequency is read as ticks; [x] becomes whole hours, so 1 day 6 h
			// 30 min gives "30" and the minutes are dropped.
			TimeSpan span = new TimeSpan(_Model1.GetFrequency());

			Desc.text = temp.Replace("[x]", (span.Days*24 + span.Hours).ToString());
		}
    }

    void UpdateSeal()
    {
        // Title and Desc are used here without the null checks that UpdateTitleDescription
        // applies.
        if (SaleSeal != null && _OfferView.ShowSeal)
        {
            SaleSeal.gameObject.SetActive(true);
			SaleSealText.text = _OfferView.SaleDesc.Localize(LOC_CATEGORY);
			Title.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, BADGE_TEXT_WIDTH);
			Desc.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, BADGE_TEXT_WIDTH);
		}
        else
        {
			Title.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, DEFAULT_TEXT_WIDTH);
			Desc.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, DEFAULT_TEXT_WIDTH);

			if (SaleSeal != null)
				SaleSeal.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs a LayoutElement on this object; min width, preferred width and rect width are set to
    /// one value so the parent layout and the rect agree.
    /// </summary>
    private void UpdateSizes()
    {
        var Width = _OfferView.Width;

        if (Width > 0)
        {
            GetComponent<LayoutElement>().minWidth = Width;
            GetComponent<LayoutElement>().preferredWidth = Width;
			this.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
        }
        else
        {
            GetComponent<LayoutElement> ().minWidth = DEFAULT_WIDTH;
            GetComponent<LayoutElement> ().preferredWidth = DEFAULT_WIDTH;
			this.RectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, DEFAULT_WIDTH);
        }
    }

    void UpdateBackground()
    {
        // With no atlas name, the material whose name equals ImageName is used; if none matches,
        // the current material stays. With no BackgroundImage at all, the first material is used.
        if (_OfferView.BackgroundImage != null)
        {
            if (String.IsNullOrEmpty(_OfferView.BackgroundImage.AtlasName) && DynamicBackground != null)
            {
                for(int i = 0; i< BackgroundMaterials.Length; i++)
                {
                    if (BackgroundMaterials[i].name == _OfferView.BackgroundImage.ImageName)
                    {
                        DynamicBackground.material = BackgroundMaterials[i];
                        break;
                    }
                }
            }
        }
        else if (DynamicBackground != null)
        {
            DynamicBackground.material = BackgroundMaterials[0];
        }

        // The frame tint goes on an Image on this same object, copying FrameColorData's R, G, B
        // and A into a Unity Color.
        var backgroundImage = gameObject.GetComponent<Image>();
        if (backgroundImage != null)
        {
            var color = _OfferView.FrameColorData;
            
            if (color != null)
            {
                backgroundImage.color = new Color((float)color.R, (float)color.G, (float)color.B, (float)color.A);
            }
        }
    }

	void Update()
	{
		// Countdown is skipped while there is no model or while either offer waits on expiration.
		if (_Model1 == null || _Model1.CanClaimOffer() == StoreOfferClaimResult.eWaitingOnExpiration || _Model2.CanClaimOffer() == StoreOfferClaimResult.eWaitingOnExpiration)
			return;

		DateTime expireTime = _Model1.GetOfferExpireTime();

		// DateTime.MinValue means the offer has no expiry, so the label is hidden.
		if (expireTime != DateTime.MinValue)
		{
			ExpirationTimeLabel.SetActive (true);
			ExiprationTime.text = TimeSpanFormatHelper.Format (expireTime - ServerTime.UtcNow);
		}
		else
		{
			ExpirationTimeLabel.SetActive (false);
		}
	}

    #region Buttons Listener
    /// <summary>
    /// Only resets reward state and plays a sound.
    /// </summary>
    public void OnClickClose()
    {
        Clear();
        AudioController.Play("Button_Close");
    }
    public void OnClickPurchase1()
    {
        if (_Model1 == null)
            return;

		if (_isPurchasing)
			return;

		// Input is turned off before OnPurchase so no other UI can act while the purchase is
		// pending.
		ScreenManager.Instance.ToggleGlobalInput (false);
		_isPurchasing = true;
		OnPurchase(_Model1);
	}

    public void OnClickPurchase2()
    {
        if (_Model2 == null)
            return;

		if (_isPurchasing)
			return;

		ScreenManager.Instance.ToggleGlobalInput (false);
		_isPurchasing = true;
		OnPurchase(_Model2);
	}

	/// <summary>
	/// Checks funds against offerData.Price, not the GetItemCost strings shown on the button, using
	/// the human team's currency balance.
	/// </summary>
	void OnPurchase(IStoreOffer offer)
	{
		AudioController.Play("Button_Claim");
        var offerData = offer.GetViewData();

        //check if they have sufficient funds before doing anything else
        var currencyCost = offerData.Price;
        var balance = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.Human).GetDocument<UserData>().currency.balance;
        if (currencyCost != null && !balance.SufficientFunds(currencyCost))
        {
            ModalDialogManager.Instance.ShowInsufficientFundsDialog(currencyCost);
			_isPurchasing = false;
			ScreenManager.Instance.ToggleGlobalInput (true);
            return;
        }

		PurchaseManager.Instance.PurchaseStoreOffer(offer, true, 
			(bool success, SportsData.GeneralReward rewards) =>
			{
				if (!success)
				{
					_isPurchasing = false;
					ScreenManager.Instance.ToggleGlobalInput (true);
					return;
				}

				// On success, the transaction is sent to the server under "ClaimStoreOffer" before
				// the rewards screen is requested.
				Manager<GameStateManager>.Instance.SendCurrentTransactionToServer ("ClaimStoreOffer",true);

				ScreenManager.Instance.ShowScreen<UIScreen_GeneralRewards>("Default_In", "Default_Out", 
					(Screen) =>
					{
						UIScreen_GeneralRewards.SetupParams param = new UIScreen_GeneralRewards.SetupParams();
						// The reward's title is overwritten with the offer's localized title
						// before the rewards screen shows it.
						rewards.Title = offerData.TitleLoc.Localize(LOC_CATEGORY);
						param.Rewards = new List<GeneralReward> { rewards };
						// After the rewards screen, currency is synced and the store reopens on
						// its Specials tab.
						param.NextScreen = () =>
						{
							EventManager.Raise(new SyncCurrencyEvent(), null);

							ScreenManager.Instance.ShowScreen<UIScreen_Store>("Default_In", "Default_Out", 
								(UIScreen_Store storeScreen) =>
								{
									UIScreen_Store.SetupParams StoreParameters = new UIScreen_Store.SetupParams(Scenes.PlayMode);
									StoreParameters.TabType = StoreIAPTabType.Specials;
									storeScreen.Setup(StoreParameters);
								}); 
						};
						Screen.Setup(param);
					});

				// With both models null, Update returns early and both purchase handlers ignore
				// clicks until Setup runs again.
				_Model1 = null;
				_Model2 = null;
				_isPurchasing = false;
				ScreenManager.Instance.ToggleGlobalInput (true);
			});
	}
    #endregion

    /// <summary>
    /// Resets reward state when the view is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Clear();
    }
}
