namespace SportsData
{
	/// <summary>
	/// Kind of bonus a purchase bonus grants.
	/// </summary>
	public enum BonusRewardType
	{
		Energy,
		EnergyCap,
		EnergyExtension,
	}
}
