namespace SportsData
{
    /// <summary>
    /// A team's results over a season: wins, draws, losses and goals.
    /// </summary>
    public interface ISeasonRecord
    {
        int Wins { get; }
        int Losses { get; }
        int Draws { get; }
        int GoalsConceded { get; }
        int GoalsScored { get; }
        int GamesPlayed { get; }
        int this[MatchResult result] { get; }
    }
}
