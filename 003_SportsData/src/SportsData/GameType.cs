namespace SportsData
{
	/// <summary>
	/// Kind of match being played.
	/// </summary>
	public enum GameType
	{
		INITIAL_TUTORIAL_GAME,
		QUICK_MATCH,
		DAILY_TROPHY,
		TOURNAMENT,
		CUP_MODE,
		Solo2v2,
	}
}
