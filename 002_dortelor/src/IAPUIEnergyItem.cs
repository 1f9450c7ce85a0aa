/// <summary>
/// Gives an energy store UI element a store item it can read and replace.
/// </summary>
internal interface IAPUIEnergyItem
{
	SportsData.EnergyStoreItem storeItem { get; set; }
}
