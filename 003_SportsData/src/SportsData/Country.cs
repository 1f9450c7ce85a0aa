namespace SportsData
{
	/// <summary>
	/// Country of a player card; None means no country.
	/// </summary>
	public enum Country
	{
		None,
	}
}
