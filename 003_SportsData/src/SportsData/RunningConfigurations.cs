namespace SportsData
{
	/// <summary>
	/// Configuration of the running game. No caller names a member.
	/// </summary>
	public enum RunningConfigurations
	{
	}
}
