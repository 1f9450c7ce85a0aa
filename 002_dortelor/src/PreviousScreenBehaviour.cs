/// <summary>
/// How showing a screen treats history; Count equals the three real options before it.
/// </summary>
public enum PreviousScreenBehaviour
{
	Add = 0,
	NoAdd = 1,
	Reset = 2,
	Count = 3,
}
