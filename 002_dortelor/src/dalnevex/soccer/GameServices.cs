/*
 * Connects SportsData achievement and leaderboard events to HHGameServiceManager. Initialize
 * subscribes static handlers on both sides, and Terminate removes the same handlers, so the two
 * calls should be paired. The handlers forward unlocks, increments and score posts only while the
 * player is signed in, and only for achievements that have a GooglePlayId. Unlocks also send an
 * analytics event. The unlocked and failed-to-unlock callbacks are subscribed but have empty
 * bodies.
 */
namespace dalnevex.soccer
{		
	public static class GameServices 
	{
		public static void Initialize()
		{
			HHGameServiceManager.Instance().AchievementUnlocked += GameServices_AchievementUnlocked;
			HHGameServiceManager.Instance().AchievementFailedToUnlock += GameServices_AchievementFailedToUnlock;

			SportsData.GameServices.AttemptToUnlockAchievement += GameServices_AttemptToUnlockAchievement;
			SportsData.GameServices.AttemptToIncrementAchievement += GameServices_AttemptToIncrementAchievement;

			SportsData.GameServices.AttemptPostScoreToLeaderboard += GameServices_AttemptPostScoreToLeaderboard;
		}

		private static void GameServices_AttemptPostScoreToLeaderboard(string leaderboardId, long score)
		{
			// A score posted while signed out is dropped, not queued.
			if(HHGameServiceManager.Instance().IsSignedIn)
			{
				HHGameServiceManager.Instance().PostScore(score, leaderboardId);
			}
		}

		private static void GameServices_AttemptToUnlockAchievement(string id, SportsData.AchievementReward achievement)
		{
			// Returns before any service call when the achievement is null or the player is signed
			// out.
			if(achievement == null || !HHGameServiceManager.Instance().IsSignedIn) { return; }
			
			if(achievement.GooglePlayId != null)
			{
				HHGameServiceManager.Instance().UnlockAchievement(achievement.GooglePlayId);

				// The event name embeds the GooglePlayId, as in achievements/googleplay/{id}, and
				// is sent with value 0.
				Analytics.SendEventWithDefaults(string.Format("achievements/googleplay/{0}", achievement.GooglePlayId), 0);
			}
		}

		private static void GameServices_AttemptToIncrementAchievement(string id, SportsData.AchievementReward achievement, int newValue, int incrementedAmount)
		{
			if(achievement == null || !HHGameServiceManager.Instance().IsSignedIn) { return; }
	
            if(achievement.GooglePlayId != null)
            {
                // Passes incrementedAmount to the service rather than newValue.
                HHGameServiceManager.Instance().IncrementAchievement(achievement.GooglePlayId, incrementedAmount);
            }
		}

		private static void GameServices_AchievementFailedToUnlock(string achievementId)
		{
		}

		private static void GameServices_AchievementUnlocked(string achievementId)
		{
		}
		
		public static void Terminate()
		{
			HHGameServiceManager.Instance().AchievementUnlocked -= GameServices_AchievementUnlocked;
			HHGameServiceManager.Instance().AchievementFailedToUnlock -= GameServices_AchievementFailedToUnlock;

			SportsData.GameServices.AttemptToUnlockAchievement -= GameServices_AttemptToUnlockAchievement;
            SportsData.GameServices.AttemptToIncrementAchievement -= GameServices_AttemptToIncrementAchievement;
			SportsData.GameServices.AttemptPostScoreToLeaderboard -= GameServices_AttemptPostScoreToLeaderboard;
		}
	}
}
