namespace SportsData
{
	/// <summary>
	/// Special ability of a player; None and Unknown are not valid abilities.
	/// </summary>
	public enum SpecialAbilityTypes
	{
		None = 0,
		Unknown,
	}
}
