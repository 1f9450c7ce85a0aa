namespace SportsData
{
	/// <summary>
	/// Statistic the client may change through IncrementClientAchievementStat. Sum and Total are
	/// names callers use for the completion counter.
	/// </summary>
	public enum ClientAchievementStat
	{
		ClientFail,
		ClientSuccess,
		ClientComplete,

		Sum = ClientComplete,
		Total = ClientComplete,
	}
}
