namespace SportsData
{
	/// <summary>
	/// Kind of inventory item. Player..Unknown are the inventory lists a team keeps, created by
	/// a loop from 0 to Count; Currency and Energy items are never listed, so they lie after Count.
	/// PlayerCards and Card are names callers use for player cards.
	/// </summary>
	public enum InventoryItemType
	{
		Player = 0,
		Boost = 1,
		Evolution = 2,
		Ability = 3,
		Unknown = 4,
		Count = 5,
		Currency = 6,
		Energy = 7,

		PlayerCards = Player,
		Card = Player,
	}
}
