/// <summary>
/// Runs a round-robin table: the user meets each of the other TableTeamCount teams
/// TableTeamPlayCount times, e.g. 8 teams playing twice gives 7 × 2 = 14 games. The cup ends after
/// that many games, is won only at rank 1, and match results need no post-processing.
/// </summary>
public class TableStructure : ICupModeStructure
{
    SportsData.CupModeState cupState;

    public TableStructure( SportsData.CupModeState cupState )
    {
        this.cupState = cupState;
    }

	public int GetOpponentCount()
	{
		return cupState.Cup.TableTeamCount - 1;
	}

	public int GetTotalGameCount()
	{
        return GetOpponentCount() * cupState.Cup.TableTeamPlayCount;
	}

	public bool GetCupComplete()
	{
		return cupState.GetUserGamesPlayedCount() >= GetTotalGameCount();
	}

	public bool DidUserWinCup( SportsData.ITuningData tuning, SportsData.GameStateProxy proxy)
	{
        return cupState.GetUserRankInCurrentCup(tuning, proxy) == 1;
	}

    public void PostMatchResult( SportsData.SeasonRecord record, SportsData.MatchResult result )
    {
    }

    public int GetTotalGamesPlayed()
    {
        return cupState.UserRecord == null ? 0 : cupState.UserRecord.GamesPlayed;
    }
}
