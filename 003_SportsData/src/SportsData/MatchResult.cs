namespace SportsData
{
	/// <summary>
	/// Result of a match from the user's side. Win, Draw and Loss must be 0, 1 and 2: records and
	/// point sums loop over 0..2 and cast back, and Count marks "no result yet".
	/// WinRegulation is the result reported to analytics for a win.
	/// </summary>
	public enum MatchResult
	{
		Win = 0,
		Draw = 1,
		Loss = 2,
		Count = 3,

		WinRegulation,
	}
}
