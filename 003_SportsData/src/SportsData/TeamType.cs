namespace SportsData
{
	/// <summary>
	/// Which side of a match a game state belongs to. User and Opponent are 0 and 1 because
	/// callers index per-team lists with them and cast 0 and 1 back to TeamType.
	/// The other names are ones callers use for the same two sides.
	/// </summary>
	public enum TeamType
	{
		User = 0,
		Opponent = 1,

		Primary = User,
		HomeTeam = User,
		UserTeam = User,
		Home = User,
		HOME = User,
		Human = User,
		Player = User,
		Me = User,

		AwayTeam = Opponent,
		AWAY = Opponent,
	}
}
