namespace SportsData
{
	/// <summary>
	/// Experience curve a player levels along.
	/// </summary>
	public enum eGrowthCurveType
	{
		GrowthCurvePro,
	}
}
