namespace SportsData
{
	/// <summary>
	/// Comparison applied when checking a client version. No caller names a member.
	/// </summary>
	public enum ComparisonTypes
	{
	}
}
