namespace SportsData
{
	/// <summary>
	/// Offense or defense. OFF and DEF are 0 and 1 because random team creation casts 0 and 1 to
	/// PlayerType.
	/// </summary>
	public enum PlayerType
	{
		OFF = 0,
		DEF = 1,
	}
}
