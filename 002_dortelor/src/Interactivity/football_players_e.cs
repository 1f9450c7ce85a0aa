namespace Interactivity
{
	/// <summary>
	/// Football players of the interactive scene; each member name is the name of a child under
	/// "Players". No caller names a member.
	/// </summary>
	public enum football_players_e
	{
	}
}
