/// <summary>
/// Tournament states from Finished at zero to not started; Count equals the six real states.
/// </summary>
public enum TournamentCompletionState
{
	Finished = 0,
	Finalizing = 1,
	WaitingForCompletion = 2,
	InProgress = 3,
	NotStarted_Available = 4,
	NotStarted_Upcoming = 5,
	Count = 6,
}
