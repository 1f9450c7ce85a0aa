/// <summary>
/// Exposes tuning data, a state proxy per team type, the local team id, and team data looked up by
/// id.
/// </summary>
public interface IGameStateManager
{
	SportsData.ITuningData tuning { get; set; }
	SportsData.GameStateProxy GetGameStateProxy(SportsData.TeamType t);
	string GetLocalTeamId();
	SportsData.TeamData GetMyTeamData();
	SportsData.TeamData GetTeam(string id);
}
