namespace SportsData
{
	/// <summary>
	/// Kind of reward data. The names are the RewardType strings RewardConverter reads back.
	/// </summary>
	public enum RewardType
	{
		Currency,
		Cards,
		CardPack,
		Energy,
		Player,
		NoReward,
	}
}
