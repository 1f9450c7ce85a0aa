/// <summary>
/// Ways into the tournament screens.
/// </summary>
public static class TournamentUtil
{
	/// <summary>
	/// Makes the tournament the selected one and opens it.
	/// </summary>
	public static void SelectTournament(ITournamentManager tournamentManager, ITournament tournament)
	{
		tournamentManager.SelectedTournament = tournament;
		ScreenManager.Instance.GoToSelectedTournament(tournamentManager);
	}

	/// <summary>
	/// Opens the player's one tournament, or the tournament list when there are several; false
	/// when there is none.
	/// </summary>
	public static bool TryGoToTournamentModeScreen(PreviousScreenBehaviour prevBehaviour)
	{
		TournamentManager tournamentManager = TournamentManager.Instance();
		ITournament[] tournaments = tournamentManager.Tournaments;
		if (tournaments.Length == 0)
		{
			return false;
		}

		if (tournaments.Length == 1)
		{
			tournamentManager.SelectedTournament = tournaments[0];
			ScreenManager.Instance.GoToSelectedTournament(tournamentManager, prevBehaviour);
		}
		else
		{
			ScreenManager.Instance.GoToTournamentMode(tournamentManager, prevBehaviour);
		}
		return true;
	}
}
