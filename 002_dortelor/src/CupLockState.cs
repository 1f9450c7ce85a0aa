/// <summary>
/// Lock status of a cup; None is zero, so an unset field reads as None.
/// </summary>
public enum CupLockState
{
	None = 0,
	Locked = 1,
	Unlocked = 2,
	NewlyUnlocked = 3,
}
