namespace SportsData
{
	/// <summary>
	/// Region that picks player names. No caller names a member.
	/// </summary>
	public enum NameRegion
	{
	}
}
