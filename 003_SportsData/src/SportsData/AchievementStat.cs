namespace SportsData
{
	/// <summary>
	/// Statistic kept by the achievement tracker: wins, losses, draws, goals for and against,
	/// games played, win streak and completions, then the stats reported by the client. W is 1, not
	/// the zero value the state writer leaves out, so an achievement keeps its required Stat.
	/// </summary>
	public enum AchievementStat
	{
		W = 1,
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
