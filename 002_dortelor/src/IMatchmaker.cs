using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Finds the opponents of a match; the matches are read once IsComplete reports true.
/// </summary>
public interface IMatchmaker
{
	int GetNumOpponents();
	bool IsComplete();
	IList<SportsData.GameStateData> GetMatches();
	JObject GetMatchmakerData();
}
