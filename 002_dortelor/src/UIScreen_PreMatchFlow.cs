using dalnevex.soccer;
using UnityEngine;

/// <summary>
/// The screen before a match: both teams' widgets, and Play, which hands the match its cup data
/// (for a cup match) and moves on to the match flow.
/// </summary>
public class UIScreen_PreMatchFlow : UIScreen
{
	public class SetupParams : IModel
	{
		/// <summary>
		/// The cup a cup match belongs to.
		/// </summary>
		public class CupModeData
		{
			public string CupKey;
		}

		public string Id { get; set; }

		public CupModeData CupData;
		/// <summary>
		/// Set when the player chose to play with the overcharge energy cost.
		/// </summary>
		public bool UseOverCharge;

		public SetupParams()
		{
			Id = "PreMatchFlowSetupParams";
		}
	}

	[SerializeField] private TeamInfoWidgetBehaviour userTeamWidget;

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		if (userTeamWidget != null)
		{
			userTeamWidget.OnInitialize();
		}
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
		if (userTeamWidget != null)
		{
			userTeamWidget.OnTransitionInComplete();
		}
	}

	/// <summary>
	/// Starts the match: the cup data goes to the match flow, whose scene comes up.
	/// </summary>
	public void OnPlay()
	{
		SetupParams model = GetCachedModel<SetupParams>();
		if (MatchFlowBehaviour.Initialized)
		{
			MatchFlowBehaviour.Instance.SetMatchCupData(model != null ? model.CupData : null);
		}
		ScreenManager.Instance.ShowScreen(Scenes.MatchFlow, "Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
	}

	protected override void OnBackButtonUndefined()
	{
		ScreenManager.Instance.GoHome();
	}
}
