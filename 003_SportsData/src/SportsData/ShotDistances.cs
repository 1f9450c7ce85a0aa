namespace SportsData
{
	/// <summary>
	/// Shot distance a tutorial may lock in; Invalid means no override.
	/// </summary>
	public enum ShotDistances
	{
		Invalid,
	}
}
