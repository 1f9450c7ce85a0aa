namespace SportsData
{
	/// <summary>
	/// Kind of card a card pack can hold.
	/// </summary>
	public enum CardTypes
	{
		Player,
		Boost,
		Currency,
		Energy,
	}
}
