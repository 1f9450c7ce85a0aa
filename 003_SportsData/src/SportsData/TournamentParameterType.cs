namespace SportsData
{
	/// <summary>
	/// Parameter of a match that earns tournament points.
	/// </summary>
	public enum TournamentParameterType
	{
		MatchResult,
		MomentResult,
		Goal,
		Shutout,
		WinStreak,
	}
}
