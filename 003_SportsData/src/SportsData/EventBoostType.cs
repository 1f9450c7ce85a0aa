namespace SportsData
{
	/// <summary>
	/// Kind of event boost on a player. EventPoint and PlayerSkill are 0 and 1 because clearing
	/// the boosts removes types 0 and 1 by cast.
	/// </summary>
	public enum EventBoostType
	{
		EventPoint = 0,
		PlayerSkill = 1,
	}
}
