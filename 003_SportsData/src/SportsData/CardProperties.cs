namespace SportsData
{
	/// <summary>
	/// Property of a player card that can raise its target bonus probability.
	/// </summary>
	public enum CardProperties
	{
		Elite,
		MaxLevel,
	}
}
