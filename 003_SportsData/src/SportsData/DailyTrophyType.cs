namespace SportsData
{
	/// <summary>
	/// Kind of daily trophy; all-time records are kept for each type below Count.
	/// </summary>
	public enum DailyTrophyType
	{
		Count,
	}
}
