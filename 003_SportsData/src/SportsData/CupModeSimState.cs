namespace SportsData
{
    /// <summary>
    /// The fixtures of a cup format: the matches of round gamesPlayed (counted from 0), the
    /// user's among them.
    /// </summary>
    public interface CupModeSimState
    {
        MatchData[] GetMatchups(int gamesPlayed);
    }
}
