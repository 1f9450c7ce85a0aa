using System;
using System.Collections.Generic;

/// <summary>
/// The platform game service (achievements, leaderboards), a stand-in for the device service: no
/// service account is signed in on this host, so IsSignedIn is false. Unlocked achievements,
/// increments and best scores of a signed-in player are kept here.
/// </summary>
public class HHGameServiceManager
{
	private static HHGameServiceManager _instance;

	public static HHGameServiceManager Instance()
	{
		if (_instance == null)
			_instance = new HHGameServiceManager();
		return _instance;
	}

	public event Action<string> AchievementUnlocked;
	public event Action<string> AchievementFailedToUnlock;

	public bool IsSignedIn { get; private set; }

	private readonly HashSet<string> _unlocked = new HashSet<string>();
	private readonly Dictionary<string, int> _increments = new Dictionary<string, int>();
	private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();

	public void UnlockAchievement(string achievementId)
	{
		if (!IsSignedIn)
		{
			if (AchievementFailedToUnlock != null)
				AchievementFailedToUnlock(achievementId);
			return;
		}

		if (_unlocked.Add(achievementId) && AchievementUnlocked != null)
			AchievementUnlocked(achievementId);
	}

	public void IncrementAchievement(string achievementId, int amount)
	{
		if (!IsSignedIn)
			return;

		int total;
		_increments.TryGetValue(achievementId, out total);
		_increments[achievementId] = total + amount;
	}

	public void PostScore(long score, string leaderboardId)
	{
		if (!IsSignedIn)
			return;

		long best;
		if (!_bestScores.TryGetValue(leaderboardId, out best) || score > best)
			_bestScores[leaderboardId] = score;
	}
}
