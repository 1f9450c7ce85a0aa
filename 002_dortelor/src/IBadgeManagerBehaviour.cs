/*
 * Declares badge queries for player cards, tournaments, the team, cup groups, countries, new
 * players, lineup swaps and evolutions, plus one setter for a country's collected-player count.
 */
using System.Collections.Generic;

public interface IBadgeManagerBehaviour
{
	dalnevex.soccer.BadgeManagerBehaviour.BadgeType GetPlayerCardBadgeType(SportsData.PlayerData playerData, bool sceneSpecific = true);
	bool GetShowTournamentBadge();
	dalnevex.soccer.BadgeManagerBehaviour.BadgeType GetTeamBadgeType();
	bool GetShowNewCupGroupBadge();
	int GetCountryCount(SportsData.Country country);
	bool GetHaveNewPlayers();
	/// <summary>
	/// Overload that checks a caller-supplied list of catalog players.
	/// </summary>
	bool GetHaveNewPlayers(IList<SportsData.CardCatalogPlayerData> countrySetPlayers);
	int GetLineupSwapCount();
	int GetTeamEvolveCount();
	bool GetIsNewPlayer(SportsData.PlayerData Player);
	void UpdateCountryCount(SportsData.Country country, int collectedPlayersCount);
}
