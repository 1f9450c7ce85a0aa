namespace SportsData
{
	/// <summary>
	/// Bonus applied when fusing cards.
	/// </summary>
	public enum FusionBonusTypes
	{
		EvoMultiplier,
	}
}
