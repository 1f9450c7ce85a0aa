using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// The tournaments the player is in (those of the game state that have not completed) and the
/// one the tournament screens show.
/// </summary>
public class TournamentManager : ITournamentManager
{
	private static TournamentManager _instance;

	public static TournamentManager Instance()
	{
		if (_instance == null)
		{
			_instance = new TournamentManager();
		}
		return _instance;
	}

	public string Id { get; set; }

	public ITournament SelectedTournament { get; set; }

	private TournamentManager()
	{
		Id = "TournamentManager";
	}

	public ITournament[] Tournaments
	{
		get
		{
			if (!Manager<GameStateManager>.Initialized)
			{
				return new ITournament[0];
			}

			TournamentStates states = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>();
			List<ITournament> tournaments = new List<ITournament>();
			foreach (string key in states.GetKeys().ToList())
			{
				if (states[key].GetActiveState(ServerTime.UtcNow) != ActiveTournamentState.Completed)
				{
					tournaments.Add(new Tournament(key));
				}
			}
			return tournaments.ToArray();
		}
	}

	/// <summary>
	/// Selects the tournament with this id; false (selection unchanged) when there is none.
	/// With clearOnMiss the selection is dropped when the id is not found.
	/// </summary>
	public bool SetSelectedTournament(string id, bool clearOnMiss)
	{
		ITournament tournament = Tournaments.FirstOrDefault(t => t.Id == id);
		if (tournament != null || clearOnMiss)
		{
			SelectedTournament = tournament;
		}
		return tournament != null;
	}
}
