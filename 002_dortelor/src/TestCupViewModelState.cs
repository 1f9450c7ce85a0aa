/// <summary>
/// Three phases of a test cup view model: start, continue and end.
/// </summary>
public enum TestCupViewModelState
{
	Start = 0,
	Continue = 1,
	End = 2,
}
