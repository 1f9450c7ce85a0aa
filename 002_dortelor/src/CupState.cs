/// <summary>
/// Cup availability status; None is zero, so default-initialised values read as None.
/// </summary>
public enum CupState
{
	None = 0,
	Active = 1,
	Available = 2,
	Unavailable = 3,
}
