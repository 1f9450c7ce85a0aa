/// <summary>
/// Trophy color slot, primary or secondary; Count equals the two slots.
/// </summary>
public enum TournamentTrophyColorType
{
	Primary = 0,
	Secondary = 1,
	Count = 2,
}
