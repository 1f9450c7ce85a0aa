/*
 * League points awarded per match result: two for a win, one for a draw, none for a loss.
 */
using System.Collections.Generic;

namespace SportsData
{
	public static class SportDefs
	{
		public static Dictionary<MatchResult, int> PointMap = new Dictionary<MatchResult, int>
		{
			{MatchResult.Win, 2 },
			{MatchResult.Draw, 1 },
			{MatchResult.Loss, 0 },
		};
	}
}
