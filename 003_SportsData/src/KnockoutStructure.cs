/*
 * Decides progress in a knockout cup from the user's record and the cup's Ignore flags. The run
 * lasts KnockoutTeamCount games, and unless IgnoreResults is set, a counted loss or draw ends it
 * early and rules out a cup win. The same flags decide which results GetTotalGamesPlayed counts.
 * PostMatchResult applies knockback only when neither losses nor draws count.
 */
using System.Linq;

public class KnockoutStructure : ICupModeStructure
{
    SportsData.CupModeState cupState;

    public KnockoutStructure( SportsData.CupModeState cupState )
    {
        this.cupState = cupState;
    }

	public int GetOpponentCount()
	{
		return cupState.Cup.KnockoutTeamCount;
	}

	public int GetTotalGameCount()
	{
        return cupState.Cup.KnockoutTeamCount;
	}

	public bool GetCupComplete()
	{
		bool ret = cupState.GetUserGamesPlayedCount() >= GetTotalGameCount();
        if (cupState.Cup.IgnoreResults)
            return ret;
        // Draws end the run only when neither draws nor losses are ignored.
        if (!cupState.Cup.IgnoreDraws && !cupState.Cup.IgnoreLosses)
        {
            ret |= cupState.GetUserGamesTiedCount() > 0;
        }
        if (!cupState.Cup.IgnoreLosses)
        {
            ret |= cupState.GetUserGamesLostCount() > 0;
        }
        return ret; 
	}

	public bool DidUserWinCup( SportsData.ITuningData tuning, SportsData.GameStateProxy proxy)
	{
        int numLosses = 0;
        if (!cupState.Cup.IgnoreDraws && !cupState.Cup.IgnoreLosses)
            numLosses += cupState.UserRecord.Draws;
        if (!cupState.Cup.IgnoreLosses)
            numLosses += cupState.UserRecord.Losses;
        if (cupState.Cup.IgnoreResults)
            numLosses = 0;
        return numLosses == 0;
	}

    public void PostMatchResult( SportsData.SeasonRecord record, SportsData.MatchResult result )
    {
        if (cupState.Cup.IgnoreLosses && cupState.Cup.IgnoreDraws)
        {
            if (result == SportsData.MatchResult.Loss || result == SportsData.MatchResult.Draw)
            {
                // The opponent is picked by the current win count; e.g. Wins 3 with that
                // opponent's failKnockBack 2 drops Wins to 1, never below 0.
                int opponentIndex = System.Math.Max(0, record.Wins);
                SportsData.CupModeTeam opp = cupState.Opponents[opponentIndex];
                record.Wins = System.Math.Max(0, record.Wins - opp.failKnockBack);
            }
        }
    }

    public int GetTotalGamesPlayed()
    {
        if (cupState.UserRecord == null)
        {
            return 0;
        }
        if (cupState.Cup.IgnoreResults)
            return cupState.UserRecord.GamesPlayed;
        // With losses ignored only wins count, so knockback can lower this total.
        int numWLosses = cupState.UserRecord.Wins;
        if (!cupState.Cup.IgnoreLosses)
            numWLosses += cupState.UserRecord.Losses;
        if (!cupState.Cup.IgnoreDraws && !cupState.Cup.IgnoreLosses)
            numWLosses += cupState.UserRecord.Draws;
        return numWLosses;
    }
}
