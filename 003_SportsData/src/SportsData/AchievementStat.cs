namespace SportsData
{
	/// <summary>
	/// Statistic kept by the achievement tracker: wins, losses, draws, goals for and against,
	/// games played, win streak and completions, then the stats reported by the client.
	/// </summary>
	public enum AchievementStat
	{
		W,
		L,
		D,
		GF,
		GA,
		GP,
		WS,
		Complete,
		ClientFail,
		ClientSuccess,
		ClientComplete,
	}
}
