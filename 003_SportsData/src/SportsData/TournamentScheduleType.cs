namespace SportsData
{
	/// <summary>
	/// How a tournament is scheduled.
	/// </summary>
	public enum TournamentScheduleType
	{
		Recurring,
	}
}
