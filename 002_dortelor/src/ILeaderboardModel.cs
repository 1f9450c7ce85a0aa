/// <summary>
/// Leaderboard holding near-me and top row arrays, with the caller's own index in each.
/// </summary>
public interface ILeaderboardModel : IModel
{
	int MyIndexInNearMe { get; }
	int MyIndexInTop { get; }
	ILeaderboardItemModel[] NearMeRows { get; }
	ILeaderboardItemModel[] TopRows { get; }
}
