/*
 * Helpers on game state: validation runs only when a team document exists, and inventory size
 * counts the players collection.
 */
using SportsData;
using dortelor.tech;



public static class GameStateDataExtensions
{
	public static void Validate(this GameStateData gs)
	{
		var team = gs.GetDocument<TeamData>();
		if (team != null)
		{
			team.ValidateTeam(gs, false);
		}
	}

	public static int GetInventorySize(this GameStateData state)
	{
		return state.players.Count;
	}
}
