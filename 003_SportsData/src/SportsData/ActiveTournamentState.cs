namespace SportsData
{
	/// <summary>
	/// Phase of a tournament at a given time.
	/// </summary>
	public enum ActiveTournamentState
	{
		None,
		NotStarted,
		Started,
		Waiting,
		Finalizing,
		Completed,
	}
}
