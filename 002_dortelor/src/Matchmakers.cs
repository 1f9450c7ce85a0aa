/*
 * Three IMatchmaker implementations that supply opponent game states. DummyMatchmaker reports a
 * fixed count and is complete at once, but its GetMatches throws. LocalMatchmaker resolves
 * opponents synchronously from difficulty names. ServerMatchmaker requests opponents in a
 * coroutine and becomes complete once the callback stores a result. Callers should poll IsComplete
 * before calling GetMatches or GetMatchmakerData on it, since both dereference that result.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class DummyMatchmaker : IMatchmaker
{
    private int count;

    public DummyMatchmaker(int count)
    {
        this.count = count;
    }

    public int GetNumOpponents()
    {
        return count;
    }

    public bool IsComplete()
    {
        return true;
    }

    public IList<SportsData.GameStateData> GetMatches()
    {
        throw new NotImplementedException();
    }

    public JObject GetMatchmakerData()
    {
        return null;
    }
}

public class LocalMatchmaker : IMatchmaker
{
    private IList<SportsData.GameStateData> opponents;

    public LocalMatchmaker(IList<string> difficulties)
    {
        opponents = dalnevex.soccer.MatchFlowBehaviour.FindOpponents(difficulties);
    }
    
    public LocalMatchmaker(string difficulty)
    {
        opponents = dalnevex.soccer.MatchFlowBehaviour.FindOpponents(difficulty);
    }

    public int GetNumOpponents()
    {
        return opponents.Count;
    }

    public bool IsComplete()
    {
        return true;
    }

    public IList<SportsData.GameStateData> GetMatches()
    {
        return opponents;
    }

    public JObject GetMatchmakerData()
    {
        return null;
    }
}

public class ServerMatchmaker : IMatchmaker
{
    public class Result
    {
        public JObject MatchmakerData;
        public IList<SportsData.GameStateData> Matches = new List<SportsData.GameStateData>();
    }

    private Result result;
    private int desiredNumOpponents;

    public static ServerMatchmaker Start(string teamid, int numOpponents, SportsData.GameType gameType, string extraMatchInfo)
    {
        var mm = new ServerMatchmaker();
        mm.desiredNumOpponents = numOpponents;
        // The callback stores the result and then, in the same callback, replaces an empty match
        // list with locally found opponents. A caller that sees IsComplete as true therefore gets
        // the filled list.
        dalnevex.soccer.CoroutineManager.StartCoroutine(SkyApiSports.FindOpponents(teamid, numOpponents, gameType, extraMatchInfo, (int error, ServerMatchmaker.Result result) =>
        {
            mm.result = result;

            if (result.Matches.Count == 0)
            {
                // Builds one "Random" difficulty per requested opponent, so numOpponents 3 gives
                // three entries.
                var difficulties = new List<string>(mm.desiredNumOpponents);
                for (var i = 0; i < mm.desiredNumOpponents; ++i)
                {
                    difficulties.Add("Random");
                }
                var matchmaker = new LocalMatchmaker(difficulties);
                result.Matches = matchmaker.GetMatches();
            }
        }));
        return mm;
    }

    public int GetNumOpponents()
    {
        // Reports the requested count, not result.Matches.Count.
        return desiredNumOpponents;
    }

    public bool IsComplete()
    {
        return result != null;
    }

    public IList<SportsData.GameStateData> GetMatches()
    {
        return result.Matches;
    }

    public JObject GetMatchmakerData()
    {
        return result.MatchmakerData;
    }
}
