namespace SportsData
{
	/// <summary>
	/// Hair colour of a player model. No caller names a member.
	/// </summary>
	public enum HairColour
	{
	}
}
