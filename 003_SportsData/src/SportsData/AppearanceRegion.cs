namespace SportsData
{
	/// <summary>
	/// Region that picks skin, hair and eye colours. No caller names a member.
	/// </summary>
	public enum AppearanceRegion
	{
	}
}
