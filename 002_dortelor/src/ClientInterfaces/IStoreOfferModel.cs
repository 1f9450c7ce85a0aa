using System.Collections.Generic;

namespace ClientInterfaces
{
	/// <summary>
	/// The store offers the player can see now.
	/// </summary>
	public interface IStoreOfferModel
	{
		/// <summary>
		/// With specialsTab set, only the offers of the Specials tab (those not tagged for another
		/// tab); else every active offer.
		/// </summary>
		List<IStoreOffer> GetActiveOffers(bool specialsTab);
	}
}
