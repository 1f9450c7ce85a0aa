namespace SportsData
{
	/// <summary>
	/// Kind of trophy a reward grants. No caller names a member.
	/// </summary>
	public enum TrophyRewardType
	{
	}
}
