namespace SportsData
{
	/// <summary>
	/// Outcome of the weighted draw for a bonus card or bonus currency; any outcome other than
	/// REWARD_TRUE gives no bonus.
	/// </summary>
	public enum BonusCardRewardState
	{
		REWARD_TRUE,
	}
}
