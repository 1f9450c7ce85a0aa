namespace SportsData
{
	/// <summary>
	/// Kind of in-app store. The other names are ones callers use for the premium and standard
	/// currency stores.
	/// </summary>
	public enum IAPStoreItemType
	{
		IAP_PREMIUM_STORE_ITEM = 0,
		IAP_STANDARD_STORE_ITEM = 1,
		IAP_CARDPACK_STORE_ITEM = 2,

		Premium = IAP_PREMIUM_STORE_ITEM,
		premiumCurrency = IAP_PREMIUM_STORE_ITEM,
		Cash = IAP_STANDARD_STORE_ITEM,
		secondaryCurrency = IAP_STANDARD_STORE_ITEM,
	}
}
