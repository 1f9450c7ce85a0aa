namespace SportsData
{
	/// <summary>
	/// Evolution stage of a player, in ascending order: callers compare with >= Evolved, >= Ace
	/// and >= HyperEvolution.
	/// </summary>
	public enum EvolutionState
	{
		Normal = 0,
		Evolved = 1,
		Ace = 2,
		HyperEvolution = 3,
	}
}
