namespace SportsData
{
	/// <summary>
	/// Order in which player lists are sorted.
	/// </summary>
	public enum PlayerSortOrder
	{
		ASCENDING,
	}
}
