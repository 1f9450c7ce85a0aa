using System;
using System.Collections.Generic;
using SportsData;

namespace ClientInterfaces
{
	/// <summary>
	/// One store offer as the store screens show and sell it.
	/// </summary>
	public interface IStoreOffer
	{
		string GetOfferKey();
		OfferViewInstance GetViewData();
		/// <summary>
		/// Key of the reward whose items the offer's pool display shows.
		/// </summary>
		string GetRewardPool();
		/// <summary>
		/// Price texts by currency; USD for an offer sold through the app store.
		/// </summary>
		Dictionary<CurrencyType, string> GetItemCost();
		/// <summary>
		/// Ticks between claims of a repeating offer.
		/// </summary>
		long GetFrequency();
		StoreOfferClaimResult CanClaimOffer();
		/// <summary>
		/// When the offer ends; DateTime.MinValue for an offer without an end.
		/// </summary>
		DateTime GetOfferExpireTime();
		bool IsOfferRepeating();
		/// <summary>
		/// The reward claimed for in-game currency; empty for an offer sold through the app store.
		/// </summary>
		string GetOfferCardPack();
		/// <summary>
		/// The app store item that sells the offer; empty for an offer claimed for in-game currency.
		/// </summary>
		string GetIAPStoreItem();
		/// <summary>
		/// Claims the offer; callBack gets whether it worked and the reward.
		/// </summary>
		void ClaimOffer(bool fromStore, Action<bool, GeneralReward> callBack);
	}
}
