namespace SportsData
{
	/// <summary>
	/// Lineup slot of a player. QB..DB are 0..6 because team creation casts the lineup index 0..6
	/// to the slot; None marks a player outside the lineup.
	/// The other names are ones callers use for the same slots, paired by index.
	/// </summary>
	public enum TeamSlotType
	{
		QB = 0,
		RB = 1,
		WR = 2,
		KCK = 3,
		LB1 = 4,
		LB2 = 5,
		DB = 6,
		None = 7,

		Substitute = QB,
		LeftFront = RB,
		RightFront = WR,
		Goal = KCK,
		Left = LB1,
		Right = LB2,
		Center = DB,
	}
}
