namespace SportsData
{
	/// <summary>
	/// Skin colour of a player model; All matches any colour.
	/// </summary>
	public enum SkinColour
	{
		All,
	}
}
