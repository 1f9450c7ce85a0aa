/*
 * Builds exhibition team IDs by putting a fixed prefix before a suffix, for example suffix A gives
 * Team_ExhibitionTeam_A.
 */
namespace dalnevex.soccer
{
    public static class ExhibitionTeamHelper
    {
        #region Const Variables

        private const string __EXHIBITION_TEAM_ID_PREFIX = "Team_ExhibitionTeam_";

        #endregion

        public static string BuildExhibitionTeamID(string teamIDSuffix)
        {
            return __EXHIBITION_TEAM_ID_PREFIX + teamIDSuffix;
        }
    }
}
