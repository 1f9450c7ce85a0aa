namespace SportsData
{
	/// <summary>
	/// Kind of target in the interactive moments. The three real types are 0..2 (the moment spawns
	/// one target for each of 0, 1 and 2); Nil means no target type.
	/// </summary>
	public enum TargetTypes
	{
		SUCCESS = 0,
		NEUTRAL = 1,
		FAILURE = 2,
		Nil = 3,
	}
}
