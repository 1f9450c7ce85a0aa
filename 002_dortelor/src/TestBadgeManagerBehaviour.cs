/*
 * Stands in for the badge manager with fixed answers: every badge type query returns the cup mode
 * region type, the show-badge flags are true, the counts are 1 and the new-player checks are
 * false.
 */
using SportsData;

public class TestBadgeManagerBehaviour : IBadgeManagerBehaviour {
    public dalnevex.soccer.BadgeManagerBehaviour.BadgeType GetPlayerCardBadgeType(SportsData.PlayerData playerData, bool sceneSpecific = true)
    {
        // The playerData and sceneSpecific arguments are ignored.
        return dalnevex.soccer.BadgeManagerBehaviour.BadgeType.CupModeRegion;
    }

    public bool GetShowTournamentBadge()
    {
        return true;
    }

    public dalnevex.soccer.BadgeManagerBehaviour.BadgeType GetTeamBadgeType()
    {
        return dalnevex.soccer.BadgeManagerBehaviour.BadgeType.CupModeRegion;
    }

    public bool GetShowNewCupGroupBadge()
    {
        return true;
    }

    public int GetCountryCount(Country country)
    {
        return 1;
    }

    public bool GetHaveNewPlayers()
    {
        return false;
    }

    public bool GetHaveNewPlayers(System.Collections.Generic.IList<CardCatalogPlayerData> countrySetPlayers)
    {
        return false;
    }

    public int GetLineupSwapCount()
    {
        return 1;
    }

    public int GetTeamEvolveCount()
    {
        return 1;
    }

    public bool GetIsNewPlayer(PlayerData Player)
    {
        return false;
    }

    /// <summary>
    /// Nothing is stored, so GetCountryCount still returns 1 after any update.
    /// </summary>
    public void UpdateCountryCount(Country country, int collectedPlayersCount)
    {
        
    }
}
