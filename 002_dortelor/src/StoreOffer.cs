/*
 * Wraps one store offer by its key and looks up both its tuning entry and the player's
 * StoreOfferState again on every call, so it always reflects the current game state. Cost, reward
 * pool, expiry and claimability are derived from these two. ClaimOffer runs the claim transform
 * and always answers through the callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ClientInterfaces;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// A store offer of the tuning (StoreOfferTuningData.OffersList) read against the player's
/// StoreOfferState; claiming runs the ClaimStoreOffer transform.
/// </summary>
public class StoreOffer : IStoreOffer
{
	private readonly string _offerKey;

	public StoreOffer(string offerKey)
	{
		_offerKey = offerKey;
	}

	private static GameStateManager Game
	{
		get { return Manager<GameStateManager>.Instance; }
	}

	private StoreOfferTuningData Tuning
	{
		get { return Game.tuning.storeoffers; }
	}

	private StoreOfferTuningData.OfferData Data
	{
		// Every member that reads Data needs the key to be present in OffersList, because the
		// indexer is used here without a check.
		get { return Tuning.OffersList[_offerKey]; }
	}

	public string GetOfferKey()
	{
		return _offerKey;
	}

	public OfferViewInstance GetViewData()
	{
		StoreOfferTuningData.OfferView view = null;
		// The view stays null when PackView is empty or not listed, and OfferViewInstance then
		// receives null.
		if (!string.IsNullOrEmpty(Data.PackView) && Tuning.OfferViewsList != null)
		{
			Tuning.OfferViewsList.TryGetValue(Data.PackView, out view);
		}
		return new OfferViewInstance(Data, view);
	}

	public string GetRewardPool()
	{
		// An offer with no Reward uses its IAP item key as the reward pool.
		return !string.IsNullOrEmpty(Data.Reward) ? Data.Reward : Data.IAPStoreItem;
	}

	public Dictionary<CurrencyType, string> GetItemCost()
	{
		Dictionary<CurrencyType, string> cost = new Dictionary<CurrencyType, string>();
		IAPStoreItem iapItem;
		// An IAP price takes precedence over Data.Price, e.g. an item priced 4.99 gives {USD:
		// "$4.99"}. The invariant culture keeps the decimal point regardless of the device locale.
		// The dictionary stays empty when neither price exists.
		if (!string.IsNullOrEmpty(Data.IAPStoreItem) && Game.tuning.prices.IAPStoreItems.TryGetValue(Data.IAPStoreItem, out iapItem))
		{
			cost[CurrencyType.USD] = iapItem.KochavaPrice.ToString("$0.00", CultureInfo.InvariantCulture);
		}
		else if (Data.Price != null)
		{
			foreach (KeyValuePair<CurrencyType, int> price in Data.Price)
			{
				cost[price.Key] = price.Value.ToString();
			}
		}
		return cost;
	}

	public long GetFrequency()
	{
		return Data.Frequency.Ticks;
	}

	public StoreOfferClaimResult CanClaimOffer()
	{
		GameStateProxy user = Game.GetGameStateProxy(TeamType.User);
		// Claimability is judged against server time, not the device clock.
		return user.GetDocument<StoreOfferState>().CanClaimOffer(_offerKey, ServerTime.UtcNowTicks, Tuning, user);
	}

	/// <summary>
	/// A one-time offer ends its OfferLimit after it started; a repeating one at the tuned end
	/// time.
	/// </summary>
	public DateTime GetOfferExpireTime()
	{
		StoreOfferState state = Game.GetGameStateProxy(TeamType.User).GetDocument<StoreOfferState>();
		// Repeating offers, offers that have not started, and offers without a limit use EndTime.
		// For example, an offer started at 10:00 with an OfferLimit of 6h expires at 16:00.
		if (!Data.Repeat && state.HasOfferData(_offerKey) && Data.OfferLimit > TimeSpan.Zero)
		{
			return state.GetOfferData(_offerKey).timeOfferStarted.DateTime + Data.OfferLimit;
		}
		return Data.EndTime;
	}

	public bool IsOfferRepeating()
	{
		return Data.Repeat;
	}

	public string GetOfferCardPack()
	{
		return string.IsNullOrEmpty(Data.IAPStoreItem) ? Data.Reward : string.Empty;
	}

	public string GetIAPStoreItem()
	{
		return Data.IAPStoreItem;
	}

	public void ClaimOffer(bool fromStore, Action<bool, GeneralReward> callBack)
	{
		TransformApi.ClaimStoreOfferParams p = new TransformApi.ClaimStoreOfferParams();
		p.offerKey = _offerKey;
		p.billingPlatform = Unibiller.BillingPlatform.ToString();
		p.fromStore = fromStore;

		TransformApi.ClaimStoreOfferResult result;
		// Only InvalidTransformationException is turned into a failed claim; any other exception
		// propagates to the caller.
		try
		{
			result = Game.DoTransformWithResult<TransformApi.ClaimStoreOfferResult, TransformApi.ClaimStoreOfferParams>(TransformApi.ClaimStoreOffer, p);
		}
		catch (InvalidTransformationException e)
		{
			Debug.LogWarning("Store offer " + _offerKey + " not claimed: " + e.Message, "StoreOffer");
			callBack(false, new GeneralReward());
			return;
		}

		// A null rewarded becomes an empty GeneralReward, so the callback is never given a null
		// reward.
		callBack(result.success, result.rewarded ?? new GeneralReward());
	}
}
