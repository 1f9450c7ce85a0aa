using System.Collections.Generic;
using ClientInterfaces;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// The player's active store offers: the offer tree is brought up to date first (the
/// UpdateStoreTree transform), then every started offer that is still running is listed.
/// </summary>
public class StoreOfferModel : IStoreOfferModel
{
	public List<IStoreOffer> GetActiveOffers(bool specialsTab)
	{
		GameStateManager game = Manager<GameStateManager>.Instance;
		game.DoTransform(TransformApi.UpdateStoreTree);

		StoreOfferTuningData tuning = game.tuning.storeoffers;
		StoreOfferState state = game.GetGameStateProxy(TeamType.User).GetDocument<StoreOfferState>();

		List<IStoreOffer> offers = new List<IStoreOffer>();
		foreach (string offerKey in state.activeOffers.Keys)
		{
			StoreOfferTuningData.OfferData data;
			if (!tuning.OffersList.TryGetValue(offerKey, out data) || data.IsHidden)
			{
				continue;
			}
			if (specialsTab && !string.IsNullOrEmpty(data.StoreTab) && data.StoreTab != StoreIAPTabType.Specials.ToString())
			{
				continue;
			}

			StoreOffer offer = new StoreOffer(offerKey);
			StoreOfferClaimResult claim = offer.CanClaimOffer();
			if (claim == StoreOfferClaimResult.OK || claim == StoreOfferClaimResult.InsufficientFunds || claim == StoreOfferClaimResult.OfferOnCoolDown)
			{
				offers.Add(offer);
			}
		}
		return offers;
	}
}
