/// <summary>
/// Store tabs: two currencies, card packs, specials and energy.
/// </summary>
public enum StoreIAPTabType
{
	PremiumCurrency = 0,
	SecondaryCurrency = 1,
	CardPacks = 2,
	Specials = 3,
	Energy = 4,
}
