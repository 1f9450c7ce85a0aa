/*
 * Shows a tournament's rewards in a scroller, as either leaderboard tier rewards or milestone
 * rewards, depending on the setup parameters. OnSetup stores the tournament manager and the reward
 * type, sets or hides the milestone counter, then builds the scroller through the generic
 * CreateRewardScroller. That method takes one callback to sort the rewards and one to pick the
 * item to scroll to. The stored type later picks the top-menu title when the screen finishes
 * transitioning in, and transitioning out clears the scroller view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using I2.Loc;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIScreen_TournamentRewardsList : UIScreen
{
	/// <summary>
	/// The constructor turns on JumpToCurrentTier and leaves RewardsType at its default of 0, which
	/// is LeaderboadRewards.
	/// </summary>
	public class SetupParams : IModel
	{
		public ITournamentManager TournamentManager;
		
		// if true will automatically jump to the players current tier
		public bool JumpToCurrentTier;
		
		public UIScreen_TournamentRewardsList.TournamentRewardsType RewardsType;

		public SetupParams(ITournamentManager tournamentMgr)
		{
			Id = "TournamentRewardsListSetupParams";
			TournamentManager = tournamentMgr;
			JumpToCurrentTier = true;
		}

		public string Id { get; set; }
	}
	
	private const int PREFAB_REWARD_COUNT_THRESHOLD = 2;
	private const int PREFAB_MAX_TWO_INDEX = 0;
	private const int PREFAB_MAX_SIX_INDEX = 1;
	private ITournamentManager _TournamentManager;

	[SerializeField]
	private GeneralRewardsScrollerViewModel _RewardsScrollerVM;
	[SerializeField]
	private TextMeshProUGUI _milestonePointsText;
	[SerializeField]
	private GameObject _milestonePointsContainer;
	
	/// <summary>
	/// Kept after setup so OnTransitionInComplete can choose the title for the same kind of list.
	/// </summary>
	private TournamentRewardsType _RewardType;

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = (SetupParams)model;
		_TournamentManager = setupParams.TournamentManager;
		_RewardType = setupParams.RewardsType;

		// With no manager, no scroller is built and the counter container is left as it was.
		if (_TournamentManager != null)
		{
			switch (setupParams.RewardsType)
			{
				case TournamentRewardsType.LeaderboadRewards:
					// Passing no text hides the milestone counter for leaderboard lists.
					SetMilestonePointsText();
					CreateLeaderboardScroller(setupParams);
					break;
				case TournamentRewardsType.MilestoneRewards:
					Debug.Assert(Manager<GameStateManager>.Initialized);
					GameStateManager game = Manager<GameStateManager>.Instance;
					
					string localizedText = LocalizationManager.GetTermTranslation("Tournaments/FE_EVENTS_MILESTONE_COUNTER", false);
					// Wraps the tournament's total points in a TextMeshPro colour tag, which then
					// replaces the "[x]" placeholder in the localized term; for example, 120
					// points becomes "<#hex>120</color>".
					string numberString = string.Format("<#{0}>{1}</color>", GetHexFromColor32(GetColor(game.tuning.clientdisplay.InfoPanelNumberColor)), _TournamentManager.SelectedTournament.TotalPoints);
					localizedText = localizedText.Replace("[x]", numberString);
					SetMilestonePointsText(localizedText);
					
					CreateMilestoneScroller();
					break;
			}
		}
	}

	/// <summary>
	/// Null or empty text hides the container and leaves the label's previous text unchanged.
	/// </summary>
	private void SetMilestonePointsText(string text = null)
	{
		bool show = !string.IsNullOrEmpty(text);
		_milestonePointsContainer.SetActive(show);
		
		if (show)
		{
			_milestonePointsText.text = text;
		}
	}

	/// <summary>
	/// Sorts the data, builds one item per reward with the prefab index that reward reports, and
	/// scrolls to the first position where initialIndexCB returns a value of 0 or more, or to 0 if
	/// it never does. For example, milestones sorted as Claimed, Claimed, InProgress give initial
	/// index 2. Null data sets up nothing.
	/// </summary>
	private static void CreateRewardScroller<T>(ScrollerViewModel<T> scrollerViewModel, List<T> data, object param, CalculateSortedDataCB<T> sortedCB, GetInitialIndexCB<T> initialIndexCB) where T : RewardBase
	{
		// make sure it isn't null by this point
		if (data != null)
		{
			List<ScrollerViewModelItem<T>> model = new List<ScrollerViewModelItem<T>>();
			
			List<T> orderedEnumerable = sortedCB(data);

			bool foundInitialIndex = false;
			int initialIndex = 0;
			for (int i = 0; i < orderedEnumerable.Count; i++)
			{
				T item = orderedEnumerable[i];

				ScrollerViewModelItem<T> scrollerViewModelItem = new ScrollerViewModelItem<T>();
				scrollerViewModelItem.Item = item;
				scrollerViewModelItem.PrefabIndex = item.CalculatePrefabIndex();

				model.Add(scrollerViewModelItem);

				// The callback still runs for every item after a match, but only the first match
				// is kept.
				int index = initialIndexCB(param, item, i);
				if (index >= 0 && !foundInitialIndex)
				{
					initialIndex = index;
					foundInitialIndex = true;
				}
			}

			// don't show breadcrumbs
			scrollerViewModel.Setup(model, initialIndex, false, CreateScrollerDataSource);
		}
	}
	
	#region Leaderboard

	private delegate List<T> CalculateSortedDataCB<T>(List<T> data) where T : RewardBase;

	/// <summary>
	/// Ascending MinTier; OrderBy is stable, so rewards with equal tiers keep their source order.
	/// </summary>
	private List<GeneralRewardBase> SortLeaderboardRewards(List<GeneralRewardBase> leaderboardRewards)
	{
		IOrderedEnumerable<GeneralRewardBase> orderedRewards = from r in leaderboardRewards orderby r.MinTier select r;
		List<GeneralRewardBase> list = orderedRewards.ToList();

		return list;
	}
	
	private delegate int GetInitialIndexCB<T>(object param, T data, int currentIndex) where T : RewardBase;
	
	/// <summary>
	/// Plain string equality, so a null key matches only rewards whose RewardTierKey is also null.
	/// </summary>
	private int GetInitialLeaderboardRewardIndex(object param, GeneralRewardBase data, int currentIndex)
	{
		int index = -1;

		string tierKey = (string)param;

		if (data.RewardTierKey == tierKey)
		{
			index = currentIndex;
		}

		return index;
	}

	/// <summary>
	/// The first entry of GetRewardTierRewards(true) supplies the tier key to jump to, while the
	/// full list comes from GetRewardTierRewards(false).
	/// </summary>
	private void CreateLeaderboardScroller(SetupParams p)
	{
		string tierKey = null;
		if (p.JumpToCurrentTier)
		{
			List<GeneralRewardBase> tierRewards = _TournamentManager.SelectedTournament.GetRewardTierRewards(true);
			if (tierRewards != null && tierRewards.Count > 0)
			{
				tierKey = tierRewards[0].RewardTierKey;
			}
		}

		CreateRewardScroller(_RewardsScrollerVM, _TournamentManager.SelectedTournament.GetRewardTierRewards(false), tierKey, SortLeaderboardRewards, GetInitialLeaderboardRewardIndex);
	}

	#endregion
	
	#region Milestone

	/// <summary>
	/// Ascending TargetPoint, so the first unclaimed or in-progress item found is the one with the
	/// lowest target.
	/// </summary>
	private List<GeneralRewardBase> SortMilestoneRewards(List<GeneralRewardBase> milestones)
	{
		IOrderedEnumerable<GeneralRewardBase> orderedRewards = from r in milestones orderby r.TargetPoint select r;
		List<GeneralRewardBase> list = orderedRewards.ToList();

		return list;
	}

	/// <summary>
	/// Claimed and any other states return -1, so if every milestone is claimed the scroller starts
	/// at index 0.
	/// </summary>
	private int GetInitialMilestoneRewardIndex(object param, GeneralRewardBase data, int currentIndex)
	{
		int index = -1;

		// take first unclaimed or in-progress reward
		if (data.State == GeneralRewardState.Unclaimed || data.State == GeneralRewardState.InProgress)
		{
			index = currentIndex;
		}

		return index;
	}

	private void CreateMilestoneScroller()
	{
		CreateRewardScroller(_RewardsScrollerVM, _TournamentManager.SelectedTournament.GetMilestoneRewards(), null, SortMilestoneRewards, GetInitialMilestoneRewardIndex);
	}

	#endregion
	
	/// <summary>
	/// Only the cache sizes, model, prefabs and selection handler reach the data source; the other
	/// arguments are ignored.
	/// </summary>
	private static IScrollerDataSource CreateScrollerDataSource<T>(GameObject[] items, int[] maxCachedItems, IList<ScrollerViewModelItem<T>> model, GameObject[] prefabs, ScrollerItemViewModel<T>.ItemSelectedHandler onItemSelected, BreadcrumbItemBehaviour breadcrumbPrefab, Transform breadcrumbParent) where T : RewardBase
	{
		IScrollerDataSource dataSource = new GeneralRewardScrollerDataSource<T>(maxCachedItems, model, prefabs, onItemSelected);
		return dataSource;
	}

	public override void OnTransitionInComplete()
	{
		switch (_RewardType)
		{
			case TournamentRewardsType.MilestoneRewards:
				ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().SetTitleName(SportsData.LocalizationHelper.Localize("MilestoneRewardsList", "Scenes"));
				break;
			case TournamentRewardsType.LeaderboadRewards:
				ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().SetTitleName(SportsData.LocalizationHelper.Localize("TournamentRewardsListTitle", "Scenes"));
				break;
		}
		
		// The scroller is notified after the title is set.
		_RewardsScrollerVM.OnTransitionInComplete();
	}

	public override void OnSceneBecameVisible()
	{
		_RewardsScrollerVM.OnSceneBecameVisible();
	}

	/// <summary>
	/// The next OnSetup rebuilds the list from scratch.
	/// </summary>
	public override void OnTransitionOutComplete()
	{
		// cleanup the VM
		_RewardsScrollerVM.Clear();
	}
	
	public enum TournamentRewardsType
	{
		LeaderboadRewards = 0,
		MilestoneRewards = 1,
		/// <summary>
		/// NORMAL shares the value 0 with LeaderboadRewards, so either name selects the leaderboard
		/// path in every switch.
		/// </summary>
		NORMAL = 0,
	}
}
