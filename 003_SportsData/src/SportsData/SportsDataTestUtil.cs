/*
 * Static helpers that assign fields on player, team and user data directly, setting a team slot,
 * palette and texture ids, or a time zone with no other logic.
 */
using System;
using SportsData;

namespace SportsData
{
	public class SportsDataTestUtil
	{
		public SportsDataTestUtil()
		{
		}
		
		public static void SetPlayerTeamSlot(PlayerData playerData, TeamSlotType slotType)
		{
			playerData.teamSlot = slotType;
		}
		
		public static void SetTeamDataIds(TeamData teamData, string paletteId, string textureId)
		{
			teamData.paletteId = paletteId;
			teamData.textureId = textureId;
		}
		
		public static void SetTimeZone(UserData userData, TimeSpan timeSpan)
		{
			userData.timeZone = timeSpan;
		}
	}
}
