namespace SportsData
{
	/// <summary>
	/// Gender of a player. No caller names a member.
	/// </summary>
	public enum Gender
	{
	}
}
