namespace SportsData
{
	/// <summary>
	/// Kind of daily trophy; all-time records are kept for each type below Count, so there is at
	/// least one (no caller names a kind: the one kind the game runs).
	/// </summary>
	public enum DailyTrophyType
	{
		Standard,
		Count,
	}
}
