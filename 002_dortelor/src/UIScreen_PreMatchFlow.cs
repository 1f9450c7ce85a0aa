using dalnevex.soccer;
using UnityEngine;

/// <summary>
/// The screen before a match: both teams' widgets, the opponent asked of the server's matchmaker,
/// and Play, which hands the match its cup data (for a cup match) and moves on to card select.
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

	private IMatchmaker _matchmaker;

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		if (userTeamWidget != null)
		{
			userTeamWidget.OnInitialize();
		}
		// The server's matchmaker (a local opponent when the server has none).
		_matchmaker = ServerMatchmaker.Start(GameStateManager.Instance.GetLocalTeamId(), 1, SportsData.GameType.QUICK_MATCH, null);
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
	/// Starts the match: the cup data goes to the match flow, and card select comes up with the
	/// opponent's matchmaker.
	/// </summary>
	public void OnPlay()
	{
		SetupParams model = GetCachedModel<SetupParams>();
		if (MatchFlowBehaviour.Initialized)
		{
			MatchFlowBehaviour.Instance.SetMatchCupData(model != null ? model.CupData : null);
		}
		ScreenManager.Instance.ShowScreen<UIScreen_MatchFlowCardSelect>("Default_In", "Default_Out", cardSelect =>
			cardSelect.Setup(new UIScreen_MatchFlowCardSelect.SetupParams(_matchmaker, model != null && model.UseOverCharge)), true, false, PreviousScreenBehaviour.NoAdd);
	}

	protected override void OnBackButtonUndefined()
	{
		ScreenManager.Instance.GoHome();
	}
}
