namespace SportsData
{
	/// <summary>
	/// Speed class of the ball in a card battle. Count means "none selected"; Invalid means no
	/// tutorial override.
	/// </summary>
	public enum BallSpeed
	{
		Blue,
		Yellow,
		Red,
		Count,
		Invalid,
	}
}
