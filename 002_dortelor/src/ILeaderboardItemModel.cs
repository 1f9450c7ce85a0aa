/// <summary>
/// One leaderboard row: team id and name, rank, games played, WLD, streak and points.
/// </summary>
public interface ILeaderboardItemModel : IModel
{
	string TeamId { get; }
	int Rank { get; }
	string TeamName { get; }
	int GamesPlayed { get; }
	string WLD { get; }
	int Streak { get; }
	int Points { get; }
}
