/*
 * Shows today's daily challenges from the injected IDailyChallenge model. OnSetup clones a
 * template item per challenge, hands the clones to a Scroller, and shows either a completion cover
 * or the swap counter, depending on whether every challenge is claimed. Each item reports swaps
 * back through a callback, which refreshes the counter and the other items. A coroutine updates
 * the time label each second and, when the day ends, runs OnPreTransitionOut before OnSetup so the
 * old items, scroller and coroutine are cleared before new ones are made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SportsData;
using ClientInterfaces;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIScreen_DailyChallenges : UIScreen
{
	private const string ANIM_CHALLENGE_SWAPPED =		"UI_DailyChallenges_ChallengeSwapped";
	private const string ANIM_CHALLENGES_COMPLETED =		"UI_DailyChallenges_ChallengeSwapped";

	private const string LOCALIZATION_CATEGORY =			"Daily Challenges";
	private const string LOC_TIME_LEFT =					"DAILY_CHALLENGE_TIME_LEFT";
	private const string LOC_TIME_LEFT_DONE =				"DAILY_CHALLENGE_NEW_CHALLENGES_TIMER";
	private const string LOC_SWAPS_LEFT =					"DAILY_CHALLENGE_SWAP_DESCRIPTION_SINGULAR";
	private const string LOC_SWAPS_LEFT_PLURAL = 		"DAILY_CHALLENGE_SWAP_DESCRIPTION_PLURAL";

	[SerializeField] private GameObject swapInfoParent;
    [SerializeField] private TextMeshProUGUI swapInfoAmount;
    [SerializeField] private TextMeshProUGUI swapInfoDesc;
    
    [SerializeField] private TextMeshProUGUI timeLeftLabel;
	[SerializeField] private TextMeshProUGUI timeLeftTime;

	[SerializeField] private GameObject dailyChallengePrefab;
	[SerializeField] private Scroller scroller;

	[SerializeField] private GameObject allCompleteCover;
	List<GameObject> dailyChallengePrefabList;

	private IDailyChallenge _dailyChallengeModel;
	
	
	void Start()
	{
		// Moves the template 600 units down from its anchor; each clone Instantiate makes in
		// OnSetup starts from this anchored position.
		dailyChallengePrefab.RectTransform().anchoredPosition3D = new Vector3(0, -600, 0);

		//This is for prototyping in Editor through scene
		if (standAlone)
		{
			OnSetup();
		}
	}
	/// <summary>
	/// Teardown comes first: OnSetup replaces the item list and starts another UpdateTime loop, so
	/// skipping it would leave the old items unreset and the scroller not terminated.
	/// </summary>
	protected void RestartScreen()
	{
		OnPreTransitionOut();
		OnSetup();
	}
	
	protected override void OnSetup(IModel model = null, bool cachedModel = false)
	{
        _dailyChallengeModel = InterfaceInjector.GetInterface<IDailyChallenge>();
        // Runs on every setup, including the restarts done at the end of the day.
        _dailyChallengeModel.CompleteFirstTimeViewed();

        dailyChallengePrefabList = new List<GameObject>();
        
        List<IDailyChallengeInstance> challenges = _dailyChallengeModel.GetTodaysChallenges();
        int completedChallengedCount = 0;
        for (int i = 0; i < challenges.Count; i++)
        {
            GameObject newChallenge = Instantiate(dailyChallengePrefab) as GameObject;
            DailyChallengeUIItem challengeLogic = newChallenge.GetComponent<DailyChallengeUIItem>();
            // The item gets OnChallengeSwapped as its callback and passes its own GameObject when
            // it reports a swap.
            challengeLogic.FirstSetup(challenges[i], OnChallengeSwapped);

            if (challenges[i].GetVisualData().Claimed == true)
            {
                completedChallengedCount++;
            }

            newChallenge.SetActive(true);
            dailyChallengePrefabList.Add(newChallenge);
        }

		// For example, 2 claimed of 3 gives false; an empty challenge list gives 0 == 0, so it
		// counts as complete and shows the cover.
		bool isCompleteForToday = completedChallengedCount == challenges.Count;

		allCompleteCover.SetActive(isCompleteForToday);
		swapInfoParent.SetActive(!isCompleteForToday);

		timeLeftTime.SetText(_dailyChallengeModel.GetTimeLeftInTheDay());
        if(isCompleteForToday == true)
		{
			timeLeftLabel.SetText(LocalizationHelper.Localize(LOC_TIME_LEFT_DONE, LOCALIZATION_CATEGORY));
		} else
		{
			timeLeftLabel.SetText(LocalizationHelper.Localize(LOC_TIME_LEFT, LOCALIZATION_CATEGORY));
		}

		RefreshSwapInfo();
        // The scroller gets a copy of the list as an array and starts at index 0.
        scroller.Initialize(new ScrollerDataSource(dailyChallengePrefabList.ToArray()), 0);

        StartCoroutine(UpdateTime());
    }

    void RefreshSwapInfo()
    {
        swapInfoAmount.SetText(_dailyChallengeModel.GetSwapsLeft().ToString());

        // Only exactly one swap uses the singular text; zero and two or more use the plural.
        if (_dailyChallengeModel.GetSwapsLeft() == 1)
        {
            swapInfoDesc.SetText(LocalizationHelper.Localize(LOC_SWAPS_LEFT, LOCALIZATION_CATEGORY));
        }
        else
        {
            swapInfoDesc.SetText(LocalizationHelper.Localize(LOC_SWAPS_LEFT_PLURAL, LOCALIZATION_CATEGORY));
        }
    }

    void OnChallengeSwapped(GameObject swappedItem)
    {
        RefreshSwapInfo();

        for (int i = 0; i < dailyChallengePrefabList.Count; i++)
        {
            // The item that raised the callback is passed over, and only the other items are
            // refreshed.
            if (dailyChallengePrefabList[i] != swappedItem)
            {
                dailyChallengePrefabList[i].GetComponent<DailyChallengeUIItem>().Refresh();
            }
        }
        animation.Play(ANIM_CHALLENGE_SWAPPED);
    }
    
    IEnumerator UpdateTime()
    {
        while (true)
        {
            // At one second or less, the last second is waited out, then RestartScreen tears
            // down and rebuilds the list; OnPreTransitionOut stops every coroutine, including
            // this one, and OnSetup starts a fresh loop that no longer sees the same time left.
            if (_dailyChallengeModel.GetTimeRemaining().TotalSeconds <= 1)
            {
                yield return new WaitForSeconds(1f);
                RestartScreen();
            }
            
            timeLeftTime.SetText(_dailyChallengeModel.GetTimeLeftInTheDay());
            yield return new WaitForSeconds(1f);
        }
    }
     
    public override void OnPreTransitionOut()
    {
        base.OnPreTransitionOut();
        
        // This also ends UpdateTime when the call comes from inside it through RestartScreen.
        StopAllCoroutines();
		for (int i = 0; i < dailyChallengePrefabList.Count; i++)
		{
			// Items are reset here, and the next OnSetup builds a fresh list in place of this one.
			dailyChallengePrefabList[i].GetComponent<DailyChallengeUIItem>().Reset();
		}
		scroller.Terminate();

    }
	
    public override void OnTransitionInComplete()
	{
        base.OnTransitionInComplete();
    }

    protected override void OnBackButtonUndefined()
    {
        // With no other back action defined, back leads to the PlayMode scene.
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }
}
