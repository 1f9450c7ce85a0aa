namespace SportsData
{
	/// <summary>
	/// Rank of a card, ascending from Bronze (0) to Legend (7): callers compare ranks (>= Gold, the
	/// highest rank of a pack) and group the integer values 0..7 for sounds. None (-1) is "no rank",
	/// the same value callers cast from -1 for unknown items.
	/// The other names are ones callers use for these ranks (F, Rank0_x: the lowest rank; E: the
	/// next; Rank2_0: rank 2).
	/// </summary>
	public enum ItemRank
	{
		None = -1,
		Bronze = 0,
		Silver = 1,
		Gold = 2,
		Platinum = 3,
		AllStar = 4,
		Superstar = 5,
		Champion = 6,
		Legend = 7,

		Basic = Bronze,
		Common = Bronze,
		F = Bronze,
		Rank0_1 = Bronze,
		Rank0_2 = Bronze,
		E = Silver,
		Rank2_0 = Gold,
		RANK_GOLD = Gold,
		Legendary = Legend,
	}
}
