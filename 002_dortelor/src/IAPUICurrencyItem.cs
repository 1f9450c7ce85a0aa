/*
 * Store entries that each turn a purchase request into one concrete action through
 * PerformTransaction. Initialize must run first to supply the owning store screen and tab type,
 * and OnClick hands the item back to that store through IAPItemClicked. The subclasses differ in
 * what they trigger: a PurchaseManager transaction for currency, a card pack bought through
 * game-state transforms, a rewarded video, the offer wall, or an energy purchase. Several paths
 * close the open PurchaseManager transaction themselves, with FinishTransaction or
 * CancelTransaction.
 */
using System;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#region IAPUIItem

public abstract class IAPUIItem : MonoBehaviour
{	
	protected UIScreen_Store _store;
	
	protected TextMeshProUGUI _nameLabel;
	protected Image _backingSprite;
	public StoreIAPTabType TabType { get; private set; }

	public abstract void PerformTransaction();

	/// <summary>
	/// Must run before any click, because OnClick dereferences _store without a null check.
	/// </summary>
	public void Initialize(UIScreen_Store store, StoreIAPTabType tabType)
	{
		_store = store;

		TabType = tabType;
	}

	private void OnClick()
	{
		_store.IAPItemClicked(this);
	}
}
#endregion

public class IAPUICurrencyItem : IAPUIItem
{
	public PurchasableItem item { get; set; }
		
    /// <summary>
    /// Only starts a transaction for the bound item, and nothing in this method finishes it.
    /// </summary>
    public override void PerformTransaction()
    {
        PurchaseManager.Instance.StartTransaction(item);
    }
}

#region Store UI Card Pack Amounts

public class IAPUICardPackItem : IAPUIItem
{
	public PurchasableItem item { get; set; }
	public string cardPackType { get; set; }
	public RewardBundleTypes rewardBundleType { get; set; }

	public System.Action CardPackPurchased;

    public override void PerformTransaction()
    {
        var gsm = dalnevex.soccer.GameStateManager.Instance;
        // If the player is over the card limit, the purchase is refused and the transaction is
        // cancelled. The FinishTransaction call at the end of the method still runs on this path.
        if (gsm.GetMyTeamData().IsPlayerOverCardLimit(gsm.tuning))
        {
	        ModalDialogManager.Instance.ShowCardLimitExceededDialog();
            PurchaseManager.Instance.CancelTransaction();
        }
        else
        {
	        var userData = dalnevex.soccer.GameStateManager.Instance.GetGameStateProxy(TeamType.Human).user;
	        var tuning = dalnevex.soccer.GameStateManager.Instance.tuning;

	        CurrencyDict cost;
	        // CanPurchase also fills cost; without enough funds the dialog for the currency short is shown.
	        if (CardPackStoreItem.CanPurchase(userData, tuning, cardPackType, out cost))
	        {
		        TransformApi.PurchaseCardPackParams param = new TransformApi.PurchaseCardPackParams();
		        param.cardPackType = cardPackType;
		        // The transform returns the drawn cards. When it returns null, nothing is sent,
		        // counted or shown, but the method still reaches FinishTransaction.
		        var cards = dalnevex.soccer.GameStateManager.Instance.DoTransformWithResult(TransformApi.PurchaseCardPack, param);

		        if (cards != null)
		        {
			        dalnevex.soccer.GameStateManager.Instance.SendCurrentTransactionToServer("IAPUICardPackItem");

			        GeneralReward reward = new GeneralReward();
			        reward.BundleType = rewardBundleType;
			        reward.PlayerCards = cards.GetAll<PlayerData>();

			        // The title key is built from the highest card rank, compared by enum order
			        // starting at Basic. A pack holding only Basic cards yields the key
			        // "Rewards/REWARD_BASIC".
			        string rewardTitle = "Rewards/REWARD_";
			        var bestRank = ItemRank.Basic;
			        foreach (var card in reward.PlayerCards)
			        {
				        if (card.rank > bestRank)
					        bestRank = card.rank;
			        }
			        rewardTitle += bestRank.ToString().ToUpper();
			        reward.Title = I2.Loc.LocalizationManager.GetTermTranslation(rewardTitle);

			        // Adds the number of cards drawn to the Purchase/Cards total, so a five-card
			        // pack adds 5.
			        TransformApi.UpdateClientAchievementStateInput param2;
			        param2.amount = reward.PlayerCards.Count;
			        param2.path = new string[] { "Purchase", "Cards" };
			        param2.stat = ClientAchievementStat.Total;
			        dalnevex.soccer.GameStateManager.Instance.DoTransform(TransformApi.IncrementClientAchievementStat, param2);

			        _store.ShowReward(reward);
		        }
	        }
	        else
	        {
		        ModalDialogManager.Instance.ShowInsufficientFundsDialog(cost);
	        }
        }

        // Runs after every branch above, including the cancel and the insufficient-funds dialog.
        PurchaseManager.Instance.FinishTransaction();
    }
}
#endregion

#region Store UI Rewarded Video Amounts

public class IAPUIRewardedVideoItem : IAPUIItem
{
    public string RewardType;

    public override void PerformTransaction()
    {
        ShowVideo(RewardType);
    }

    /// <summary>
    /// Static so other items can reuse it. It finishes the transaction right after requesting the
    /// video, which is passed no completion callback.
    /// </summary>
    public static void ShowVideo(string rewardType)
    {
        RewardedVideoManager.Instance.ShowVideo(rewardType, null);
        PurchaseManager.Instance.FinishTransaction();
    }
}
#endregion

#region Store UI Offer Wall Amounts

public class IAPUIOfferWallItem : IAPUIItem
{
	public string RewardType;
	
	public override void PerformTransaction()
	{
		ShowOfferWall();
	}

	public static void ShowOfferWall()
	{
		OfferWallManager.Instance.ShowOfferWall();
		PurchaseManager.Instance.FinishTransaction();
	}
}
#endregion

#region Store UI Energy Amounts
public class IAPUIEnergyPurchase : IAPUIItem,IAPUIEnergyItem
{ 
    public EnergyStoreItem storeItem { get; set; }
    public override void PerformTransaction()
    {
        var userData = dalnevex.soccer.GameStateManager.Instance.GetGameStateProxy(TeamType.Human).user;

        // Funds are checked locally before handing off. On success, the top menu's energy
        // animations are turned off and PurchaseManager completes the purchase.
        if (userData.currency.balance.SufficientFunds(storeItem.Price))
        {
            ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(false);
            PurchaseManager.Instance.PurchaseEnergyStoreItem(storeItem);
        }
        else
        {
            ModalDialogManager.Instance.ShowInsufficientFundsDialog(storeItem.Price);
            PurchaseManager.Instance.FinishTransaction();
        }
    }
}

public class IAPUIEnergyBundlePurchase : IAPUIItem, IAPUIEnergyItem, IAPUISlotMachineRewards
{
    public EnergyStoreItem storeItem { get; set; }
    public override void PerformTransaction()
    {
        var userData = dalnevex.soccer.GameStateManager.Instance.GetGameStateProxy(TeamType.Human).user;

        // Same flow as IAPUIEnergyPurchase: a local funds check, then either a PurchaseManager
        // handoff or the insufficient-funds dialog followed by FinishTransaction.
        if (userData.currency.balance.SufficientFunds(storeItem.Price)) 
        {
            ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().ToggleEnergyAnimations(false);
            PurchaseManager.Instance.PurchaseEnergyStoreItem(storeItem);
        }
        else
        {
            ModalDialogManager.Instance.ShowInsufficientFundsDialog(storeItem.Price);
            PurchaseManager.Instance.FinishTransaction();
        }
    }
}

public class IAPUIEnergyVideoItem : IAPUIRewardedVideoItem, IAPUIEnergyItem
{
    public EnergyStoreItem storeItem { get; set; }
    public override void PerformTransaction()
    {
        // Maps the energy reward type to a video reward key. Any other type only triggers the
        // assert, and FinishTransaction below still runs for it.
        switch(storeItem.EnergyReward.GetEnergyRewardType())
        {
            case EnergyType.Standard: ShowVideo("Energy"); break;
            case EnergyType.Event: ShowVideo("EventEnergy"); break;
            default:
                Debug.Assert(false, "Invalid input Energy: "+ storeItem.EnergyReward.GetEnergyRewardType());
                break;
        }

        PurchaseManager.Instance.FinishTransaction();
    }
}

#endregion
