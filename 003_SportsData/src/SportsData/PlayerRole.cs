namespace SportsData
{
	/// <summary>
	/// Position of a player card. The six roles are 0..5: debug player creation draws r.Next(6)
	/// and lineup filters test the bit 1 << role. None (no role) lies outside that range.
	/// dw_placeholder_sparetire is the role of placeholder cards. The other names are ones callers
	/// use for the same six roles, paired by index.
	/// </summary>
	public enum PlayerRole
	{
		QB = 0,
		RB = 1,
		WR = 2,
		KCK = 3,
		LB = 4,
		DB = 5,
		None = -1,
		dw_placeholder_sparetire = 6,

		Forward = QB,
		Winger = RB,
		Striker = WR,
		GoalKeeper = KCK,
		Defender = LB,
		Middle = DB,
	}
}
