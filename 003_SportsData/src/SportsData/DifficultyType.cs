namespace SportsData
{
	/// <summary>
	/// Difficulty key of an interactive moment definition. No caller names a member.
	/// </summary>
	public enum DifficultyType
	{
	}
}
