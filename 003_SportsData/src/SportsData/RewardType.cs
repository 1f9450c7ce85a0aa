namespace SportsData
{
	/// <summary>
	/// Kind of reward data. The names are the RewardType strings RewardConverter reads back.
	/// NoReward is the zero value: the writer leaves default values out, so a real reward keeps its type in the JSON.
	/// </summary>
	public enum RewardType
	{
		NoReward,
		Currency,
		Cards,
		CardPack,
		Energy,
		Player,
	}
}
