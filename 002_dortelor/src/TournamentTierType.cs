/// <summary>
/// Tier shape: a single value, a range with min and max, or min only.
/// </summary>
public enum TournamentTierType
{
	Single = 0,
	Range_MinMax = 1,
	Range_Min = 2,
	Count = 3,
}
