namespace SportsData
{
	/// <summary>
	/// Shot angle a tutorial may lock in; Invalid means no override.
	/// </summary>
	public enum ShotAngles
	{
		Invalid,
	}
}
