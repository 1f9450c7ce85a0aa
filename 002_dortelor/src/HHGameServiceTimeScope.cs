/// <summary>
/// Time windows a game-service query can cover: today, a week, or all time.
/// </summary>
public enum HHGameServiceTimeScope
{
	Today = 0,
	Week = 1,
	AllTime = 2,
}
