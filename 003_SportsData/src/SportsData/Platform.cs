namespace SportsData
{
	/// <summary>
	/// Platform whose asset bundles are used; pc is the default.
	/// </summary>
	public enum Platform
	{
		pc = 0,
		android,
		ios,
	}
}
