using System;
using System.Collections.Generic;
using SportsData;
using UnityEngine;

/// <summary>
/// Navigation hub of the boot scene: knows which scenes are active and which screen is current,
/// and whether global input is on. The boot scene is active from the start.
/// </summary>
public class ScreenManager : MonoBehaviour
{
	public static ScreenManager Instance { get; private set; }

	private HashSet<Scenes> _activeScenes = new HashSet<Scenes>();
	private bool _globalInputEnabled = true;

	public Scenes CurrentScreen { get; private set; }
	public bool IsLoadingInProgress { get; private set; }
	public bool IsInTransition { get; private set; }

	void Awake()
	{
		Instance = this;
		CurrentScreen = Scenes.Boot;
		_activeScenes.Add(Scenes.Boot);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public bool GetIsSceneActive(Scenes scene)
	{
		return _activeScenes.Contains(scene);
	}

	public void ToggleGlobalInput(bool enabled)
	{
		_globalInputEnabled = enabled;
	}

	public bool IsGlobalInputEnabled()
	{
		return _globalInputEnabled;
	}

	/// <summary>
	/// Shows the general rewards screen for the given rewards, or for the rewards waiting in
	/// GeneralRewardManager when rewards is null; with nothing to present nothing changes. cb gets
	/// the screen once it is current.
	/// </summary>
	public void PresentGeneralRewards(List<GeneralReward> rewards = null, bool ignoreTransitionCheck = false, Action<UIScreen> cb = null, bool noNextScreen = false)
	{
		if (rewards != null)
		{
			foreach (var reward in rewards)
				GeneralRewardManager.Instance.Add(reward);
		}

		if (GeneralRewardManager.Instance.Rewards.Count == 0)
			return;

		_activeScenes.Remove(CurrentScreen);
		CurrentScreen = Scenes.GeneralRewards;
		_activeScenes.Add(Scenes.GeneralRewards);

		if (cb != null)
			cb(null);
	}
}
