namespace SportsData
{
	/// <summary>
	/// Evolution item named by a reward; Count means none.
	/// </summary>
	public enum EvoItemName
	{
		Count,
	}
}
