/// <summary>
/// The rules of one cup format (knockout or league table): how many opponents and games it has,
/// when it is over, whether the user won, and how a result moves the user on.
/// </summary>
public interface ICupModeStructure
{
	int GetOpponentCount();
	int GetTotalGameCount();
	bool GetCupComplete();
	bool DidUserWinCup( SportsData.ITuningData tuning, SportsData.GameStateProxy proxy);
	void PostMatchResult( SportsData.SeasonRecord record, SportsData.MatchResult result );
	int GetTotalGamesPlayed();
}
