namespace SportsData
{
	/// <summary>
	/// Passing compatibility of a player. No caller names a member.
	/// </summary>
	public enum PassingCompatibilityTypes
	{
	}
}
