/// <summary>
/// Model holding all tournaments and a selected one that callers can set.
/// </summary>
public interface ITournamentManager : IModel
{
	ITournament SelectedTournament { get; set; }
	ITournament[] Tournaments { get; }
}
