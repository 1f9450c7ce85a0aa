using System;
using UnityEngine;

/// <summary>
/// The home screen: the player's team and the way into a match. It remembers the state it shows
/// (CupMatch opens on the cup match); Count in the setup keeps the state it had.
/// </summary>
public class UIScreen_Main : UIScreen
{
	public enum MainScreenState
	{
		CupMatch,
		Count,
	}

	public class SetupParams : IModel
	{
		public string Id { get; set; }

		public MainScreenState State;
		/// <summary>
		/// The card a lineup swap brought in, shown flying into the lineup.
		/// </summary>
		public PlayerCardView SwapCardView;
		/// <summary>
		/// Called once the screen is set up.
		/// </summary>
		public Action OnSetupCB;

		public SetupParams(MainScreenState state)
		{
			Id = "MainScreenSetupParams";
			State = state;
		}
	}

	[SerializeField] private TeamInfoWidgetBehaviour teamInfo;
	[SerializeField] private Transform swapCardTarget;

	private MainScreenState _state = MainScreenState.CupMatch;
	private PlayerCardView _swapCardView;

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = model as SetupParams;
		if (setupParams == null)
		{
			return;
		}

		if (setupParams.State != MainScreenState.Count)
		{
			_state = setupParams.State;
		}

		if (setupParams.SwapCardView != null && swapCardTarget != null)
		{
			setupParams.SwapCardView.transform.SetParent(swapCardTarget, false);
		}
		_swapCardView = setupParams.SwapCardView;

		if (setupParams.OnSetupCB != null)
		{
			setupParams.OnSetupCB();
		}

		if (teamInfo != null)
		{
			teamInfo.OnInitialize();
		}
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
		// The swapped-in card has flown into the lineup: its view goes back to the manager and the
		// input the swap held off comes back.
		if (_swapCardView != null)
		{
			CardManager.Instance.ReturnCard(_swapCardView);
			_swapCardView = null;
			ScreenManager.Instance.ToggleGlobalInput(true);
		}
		if (teamInfo != null)
		{
			teamInfo.OnTransitionInComplete();
		}
	}

	/// <summary>
	/// On to the match: the pre-match screen, with the overcharge cost when chosen.
	/// </summary>
	public void NextScreen(bool useOverCharge)
	{
		ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>("Default_In", "Default_Out", preMatch =>
		{
			UIScreen_PreMatchFlow.SetupParams setupParams = new UIScreen_PreMatchFlow.SetupParams();
			setupParams.UseOverCharge = useOverCharge;
			preMatch.Setup(setupParams);
		});
	}
}
