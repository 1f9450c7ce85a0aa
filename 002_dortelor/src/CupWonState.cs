/// <summary>
/// Win status of a cup; Count equals the three real states before it.
/// </summary>
public enum CupWonState
{
	None = 0,
	Won = 1,
	NewlyWon = 2,
	Count = 3,
}
