namespace SportsData
{
	/// <summary>
	/// The platforms the game ships on; asset bundle lists are kept per platform. Every platform
	/// other than Android and iOS counts as pc.
	/// </summary>
	public enum Platform
	{
		pc,
		android,
		ios,
	}
}
