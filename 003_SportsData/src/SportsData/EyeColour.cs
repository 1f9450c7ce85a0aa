namespace SportsData
{
	/// <summary>
	/// Eye colour of a player model. No caller names a member.
	/// </summary>
	public enum EyeColour
	{
	}
}
