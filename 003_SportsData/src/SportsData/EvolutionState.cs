namespace SportsData
{
	/// <summary>
	/// Evolution stage of a player, in ascending order: callers compare with >= Evolved, >= Ace
	/// and >= HyperEvolution. An evolved player reports HyperEvolution and callers test it with
	/// == Ace, so the two are one value.
	/// </summary>
	public enum EvolutionState
	{
		Normal = 0,
		Evolved = 1,
		Ace = 2,
		HyperEvolution = Ace,
	}
}
