namespace SportsData
{
	/// <summary>
	/// Whether a tournament limits the number of games.
	/// </summary>
	public enum TournamentFormatType
	{
		Unlimited,
		Limited,
	}
}
