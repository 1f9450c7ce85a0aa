using System.Collections;
using System.Collections.Generic;
using dalnevex.soccer;
using SportsData;
using UnityEngine;

/// <summary>
/// The match's card select screen, its data through IMatchCardSelectData. Set up with the
/// pre-match screen's matchmaker, it loads the interactivity, sets up the teams against the
/// opponent found, makes the match input (which charges the energy; with too little the energy
/// store opens instead) and deals each moment its cards. A tap on one moment's card and then on
/// another's swaps them (CardSelectMoment.SwapCards); Confirm locks them, puts them in the match
/// input and runs the match.
/// </summary>
public class UIScreen_MatchFlowCardSelect : UIScreen
{
	public class SetupParams : IModel
	{
		public string Id { get; set; }

		public IMatchmaker Matchmaker;
		public bool UseOverCharge;

		public SetupParams(IMatchmaker matchmaker, bool useOverCharge)
		{
			Id = "MatchFlowCardSelectSetupParams";
			Matchmaker = matchmaker;
			UseOverCharge = useOverCharge;
		}
	}

	/// <summary>
	/// The moments of a match in order, the overtime ones last: one a card select moment.
	/// </summary>
	public MatchFlowData.Moment[] Moments;
	[SerializeField] private CardSelectMoment[] cardSelectMoments;

	private IMatchCardSelectData _data = new MatchCardSelectData();
	private CardSelectMoment _swapSource;
	private bool _dealt;

	public CardSelectMoment[] CardSelectMoments
	{
		get { return cardSelectMoments; }
	}

	/// <summary>
	/// The moments as locked on Confirm, which the match runs.
	/// </summary>
	public MatchFlowBehaviour.MomentState[] MomentStates { get; private set; }

	/// <summary>
	/// Set once the cards are dealt, until Confirm.
	/// </summary>
	public bool IsDealt
	{
		get { return _dealt; }
	}

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = model as SetupParams;
		if (setupParams != null && !cachedModel)
		{
			_dealt = false;
			_data.StartCoroutine(Deal(setupParams));
		}
	}

	/// <summary>
	/// Waits for the opponent and for this screen to be in (the screen manager drops a new screen
	/// asked for during a transition).
	/// </summary>
	private IEnumerator Deal(SetupParams setupParams)
	{
		while (!setupParams.Matchmaker.IsComplete() || ScreenManager.Instance.IsInTransition)
		{
			yield return null;
		}
		// The interactivity and stadium scenes load once; binding them raises ScreenLoadComplete,
		// on which the interactivity manager and the card battle set up.
		if (!MatchFlowBehaviour.Initialized)
		{
			yield return MatchFlowBehaviour.LoadInteractivity(() => { });
			yield return ScreenManager.Instance.BindLoadedScreens(null);
		}
		MatchFlowBehaviour flow = MatchFlowBehaviour.Instance;
		flow.SetupMatchTeams(setupParams.Matchmaker.GetMatches()[0], setupParams.Matchmaker.GetMatchmakerData());

		GameStateManager gsm = GameStateManager.Instance;
		TransformApi.CreateMatchInputParams input = new TransformApi.CreateMatchInputParams();
		input.matchID = System.Guid.NewGuid().ToString();
		input.gameType = GameType.QUICK_MATCH;
		input.difficulty = CupModeSim.DEFAULT_OPPONENT_DIFFICULTY;
		// The overcharge cost counts only where the match has one.
		input.useOverChargeEnergyCost = setupParams.UseOverCharge && PlayWithOverChargeButton.ShouldDisplay(gsm.tuning.quickmatch.MatchInfo);
		if (!gsm.DoTransformWithResult<bool, TransformApi.CreateMatchInputParams>(TransformApi.CreateMatchInput, input))
		{
			ScreenManager.Instance.GoToStore(StoreIAPTabType.Energy);
			yield break;
		}
		List<PlayerData> players = Lineup(TeamType.User);
		List<PlayerData> opponents = Lineup(TeamType.Opponent);
		flow.Reset(players, opponents, input.gameType);
		yield return flow.LoadCharacters();

		// Each moment gets the first lineup player its rules take, against the opponent's player
		// of the same slot.
		MatchFlowData matchFlowData = _data.GetMatchFlowData();
		CardTypes.CardInitParams cardParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false);
		for (int i = 0; i < Moments.Length; i++)
		{
			MatchFlowData.MomentRule rule = matchFlowData.MomentRules[Moments[i]];
			int slot = players.FindIndex(p => rule.ValidPlayerRoles.Contains(p.role));
			CardSelectMoment card = cardSelectMoments[i];
			card.Cleanup();
			yield return card.Init(opponents[slot], players[slot], Moments[i], MomentTime(i), cardParams, p => OnCardSelected(card), () => { });
		}
		_swapSource = null;
		_dealt = true;
	}

	private List<PlayerData> Lineup(TeamType team)
	{
		GameStateProxy proxy = _data.GetTeam(team);
		return proxy.players[proxy.userTeam.lineup.players];
	}

	/// <summary>
	/// The game clock of a moment: regulation time split evenly among the regulation moments.
	/// </summary>
	private int MomentTime(int moment)
	{
		return moment * 3600 / _data.GetMatchFlowData().RegulationMomentCount;
	}

	private void OnCardSelected(CardSelectMoment card)
	{
		if (_swapSource == null)
		{
			_swapSource = card;
			return;
		}
		if (_swapSource != card)
		{
			CardSelectMoment.SwapCards(_swapSource, card);
		}
		_swapSource = null;
	}

	/// <summary>
	/// Locks the cards, puts them in the match input and runs the match.
	/// </summary>
	public void OnConfirm()
	{
		if (!_dealt)
		{
			return;
		}
		_dealt = false;

		MatchFlowData matchFlowData = _data.GetMatchFlowData();
		TransformApi.MatchInputUpdateParams update = new TransformApi.MatchInputUpdateParams();
		MomentStates = new MatchFlowBehaviour.MomentState[Moments.Length];
		for (int i = 0; i < Moments.Length; i++)
		{
			CardSelectMoment card = cardSelectMoments[i];
			card.LockSelection(null);
			MatchFlowBehaviour.MomentState state = new MatchFlowBehaviour.MomentState();
			state.Moment = card.Moment;
			state.MomentTime = MomentTime(i);
			state.SelectedPlayers.Add(card.GetPlayerData());
			state.SelectedOpponenents.Add(card.GetOpponentData());
			card.GetSkillTotals(out state.PlayerSkillsTotal, out state.OpponentSkillsTotal);
			MomentStates[i] = state;
			update.AddMomentData(state.Moment, state.SelectedPlayers[0], state.SelectedOpponenents[0]);
		}
		_data.UpdateMatchInputData(update);
		MatchFlowBehaviour.Instance.Run(MomentStates, matchFlowData.RegulationMomentCount, matchFlowData.TotalMomentCount - matchFlowData.RegulationMomentCount);
	}
}
