namespace SportsData
{
	/// <summary>
	/// Moment an interactive moment definition belongs to. No caller names a member.
	/// </summary>
	public enum SoccerStates
	{
	}
}
