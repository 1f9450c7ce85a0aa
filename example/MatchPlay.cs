// A match from the running game, for the example and the tests. The screens that start a match
// (the match flow and card select screens) are not among the game's sources, so this takes their
// steps through the game's own calls: opponents from the server's matchmaker, the interactivity
// scenes (MatchFlowBehaviour.LoadInteractivity, then ScreenLoadComplete through the screen
// manager), the teams, the match input (energy charged), the players' models, one card per
// moment on the card select moments (the match input gets the moments), and the match run.
// While it runs, Step plays the host's part: the player's scripted input through the engine's
// Input, the animation events the game waits on, and the tutorial dialog's continue button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Interactivity;
using SportsData;
using UnityEngine;
using dalnevex.soccer;

public sealed class MatchPlay
{
    public const int RegulationMoments = 7;
    public const int OvertimeMoments = 1;

    /// <summary>
    /// The moments played, the overtime one last; each has its mini-game in the interactivity scene.
    /// </summary>
    public MatchFlowData.Moment[] Moments =
    {
        MatchFlowData.Moment.Pass, MatchFlowData.Moment.Catch, MatchFlowData.Moment.PassKnockDown,
        MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.PassDefense, MatchFlowData.Moment.JumpBall,
        MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal,
    };

    /// <summary>
    /// The player's play: true takes a target in every moment in time (the first one, or for the
    /// pass the one nearest where the swipe ends), false lets the time run out.
    /// </summary>
    public bool PickTargets = true;
    public IMatchmaker Matchmaker;
    public MatchFlowBehaviour.MomentState[] MomentStates;
    public bool Ended;
    public bool Exited;

    GameScript mScript;
    int mInputFrame;
    Dictionary<Animation, string> mClipEventsFired = new Dictionary<Animation, string>();

    static GameStateManager Game
    {
        get { return Manager<GameStateManager>.Instance; }
    }

    /// <summary>
    /// Runs a game coroutine on the game's coroutine host and steps frames until it is over.
    /// </summary>
    public static bool Run(IEnumerator routine, double seconds = 10)
    {
        bool done = false;
        CoroutineManager.StartCoroutine(Then(routine, () => done = true));
        return GameHost.StepUntil(() => done, seconds);
    }

    static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    /// <summary>
    /// The interactivity and stadium scenes, loaded once; the screen manager's binding raises
    /// ScreenLoadComplete, on which the interactivity manager and the card battle set up.
    /// </summary>
    public static MatchFlowBehaviour LoadInteractivity()
    {
        if (!MatchFlowBehaviour.Initialized)
        {
            Run(MatchFlowBehaviour.LoadInteractivity(() => { }));
            Run(ScreenManager.Instance.BindLoadedScreens(null));
        }
        return MatchFlowBehaviour.Instance;
    }

    /// <summary>
    /// Asks the server for an opponent (a local one when it has none) and readies the match: the
    /// interactivity, the teams, the match input, the match flow state and the players' models.
    /// False when no opponent came or the match input could not be made (not enough energy).
    /// </summary>
    public bool Prepare(GameType gameType = GameType.QUICK_MATCH, string difficulty = "Amateur")
    {
        Matchmaker = ServerMatchmaker.Start(Game.GetLocalTeamId(), 1, gameType, null);
        if (!GameHost.StepUntil(() => Matchmaker.IsComplete()))
        {
            return false;
        }

        MatchFlowBehaviour flow = LoadInteractivity();
        flow.SetupMatchTeams(Matchmaker.GetMatches()[0], Matchmaker.GetMatchmakerData());
        TransformApi.CreateMatchInputParams input = new TransformApi.CreateMatchInputParams();
        input.matchID = "match";
        input.gameType = gameType;
        input.difficulty = difficulty;
        if (!Game.DoTransformWithResult<bool, TransformApi.CreateMatchInputParams>(TransformApi.CreateMatchInput, input))
        {
            return false;
        }
        flow.Reset(Lineup(TeamType.User), Lineup(TeamType.Opponent), gameType);
        Run(flow.LoadCharacters());
        return true;
    }

    static List<PlayerData> Lineup(TeamType team)
    {
        GameStateProxy proxy = MatchFlowBehaviour.Instance.GetTeam(team);
        return proxy.players[proxy.userTeam.lineup.players];
    }

    /// <summary>
    /// The card select moments of the match, in order.
    /// </summary>
    public static CardSelectMoment[] CardSelectMoments()
    {
        return GameObject.Find("MatchFlow/CardSelect").GetComponentsInChildren<CardSelectMoment>();
    }

    /// <summary>
    /// Deals the moments their cards (after clearing an earlier deal): the first lineup player the
    /// moment's rules take against the opponent's player of the same slot, each on a card select
    /// moment. swap runs between the
    /// deal and the lock (CardSelectMoment.SwapCards). The locked cards make the moment states and
    /// go into the match input (MatchCardSelectData.UpdateMatchInputData).
    /// </summary>
    public void SelectCards(Action<CardSelectMoment[]> swap = null)
    {
        MatchCardSelectData data = new MatchCardSelectData();
        List<PlayerData> players = Lineup(TeamType.User);
        List<PlayerData> opponents = Lineup(TeamType.Opponent);
        CardSelectMoment[] cards = CardSelectMoments();
        CardTypes.CardInitParams cardParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false);
        for (int i = 0; i < Moments.Length; i++)
        {
            MatchFlowData.MomentRule rule = data.GetMatchFlowData().MomentRules[Moments[i]];
            int slot = players.FindIndex(p => rule.ValidPlayerRoles.Contains(p.role));
            cards[i].Cleanup();
            Run(cards[i].Init(opponents[slot], players[slot], Moments[i], i * 3600 / RegulationMoments, cardParams, p => { }, () => { }));
        }
        if (swap != null)
        {
            swap(cards);
        }

        TransformApi.MatchInputUpdateParams update = new TransformApi.MatchInputUpdateParams();
        MomentStates = new MatchFlowBehaviour.MomentState[Moments.Length];
        for (int i = 0; i < Moments.Length; i++)
        {
            cards[i].LockSelection(null);
            MatchFlowBehaviour.MomentState state = new MatchFlowBehaviour.MomentState();
            state.Moment = cards[i].Moment;
            state.MomentTime = i * 3600 / RegulationMoments;
            state.SelectedPlayers.Add(cards[i].GetPlayerData());
            state.SelectedOpponenents.Add(cards[i].GetOpponentData());
            cards[i].GetSkillTotals(out state.PlayerSkillsTotal, out state.OpponentSkillsTotal);
            MomentStates[i] = state;
            update.AddMomentData(state.Moment, state.SelectedPlayers[0], state.SelectedOpponenents[0]);
        }
        data.UpdateMatchInputData(update);
    }

    /// <summary>
    /// Starts the match; Step plays it.
    /// </summary>
    public void Start()
    {
        EventManager.AddListener<MatchFlowEvent.EndMatch>(OnEndMatch);
        EventManager.AddListener<EnableSyncOnPauseEvent>(OnMatchExit);
        MatchFlowBehaviour.Instance.Run(MomentStates, RegulationMoments, OvertimeMoments);
    }

    void OnEndMatch(MatchFlowEvent.EndMatch evt, object target)
    {
        Ended = true;
        EventManager.RemoveListener<MatchFlowEvent.EndMatch>(OnEndMatch);
    }

    void OnMatchExit(EnableSyncOnPauseEvent evt, object target)
    {
        if (evt.Reason == "MatchFlow")
        {
            Exited = true;
            EventManager.RemoveListener<EnableSyncOnPauseEvent>(OnMatchExit);
        }
    }

    /// <summary>
    /// Prepares, selects the cards and plays the whole match with the scripted player; true when it
    /// was played to its end.
    /// </summary>
    public bool PlayMatch(double seconds = 120)
    {
        if (!Prepare())
        {
            return false;
        }
        SelectCards();
        Start();
        return PlayUntil(() => Exited, seconds);
    }

    public bool PlayUntil(Func<bool> done, double seconds = 60)
    {
        return GameHost.StepUntil(() => { Step(); return done(); }, seconds);
    }

    /// <summary>
    /// The host's part for one frame, before the frame is stepped.
    /// </summary>
    public void Step()
    {
        Host.SetTouches();
        Host.SetMouseButton(0, false);

        // The card battle's animation ends the battle.
        foreach (CardBattleFlow battle in UnityEngine.Object.FindObjectsOfType<CardBattleFlow>())
        {
            if (battle.GetComponent<Animator>().GetBool("StartBattle"))
            {
                Host.FireAnimationEvent(battle, "EndBattle");
            }
        }
        // The quarterback's throw clip lets go of the ball.
        foreach (QuarterbackScript qb in UnityEngine.Object.FindObjectsOfType<QuarterbackScript>())
        {
            if (qb.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Throw"))
            {
                Host.FireAnimationEvent(qb, "AnimEvent", "launchMoment");
            }
        }
        // A tutorial's intro and outro clips report their end.
        foreach (Animation clip in UnityEngine.Object.FindObjectsOfType<Animation>())
        {
            string last = Host.LastPlayedClip(clip);
            string fired;
            mClipEventsFired.TryGetValue(clip, out fired);
            if (last != null && last != fired && (last.EndsWith("tutorial_intro") || last.EndsWith("tutorial_outro")))
            {
                mClipEventsFired[clip] = last;
                Host.FireAnimationEvent(clip, last.EndsWith("_intro") ? "TutorialIntroFinished" : "TutorialOutroFinished");
            }
        }

        InteractivityManager manager = InteractivityManager.Get();
        FootballGameScript script = manager != null ? manager.GetActiveGameScript() as FootballGameScript : null;
        if (script == null)
        {
            return;
        }
        InteractivityCanvas canvas = FootballInteractivityManager.Instance.GetInteractivityCanvas();
        if (canvas.IsTutorialDialogActive() && !canvas.InteractiveTutorialShouldContinue())
        {
            canvas.transform.FindChildOnlyByName("ContinueButtonCenter").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        List<GameObject> targets = script.GetTargets();
        if (script != mScript)
        {
            mScript = script;
            mInputFrame = 0;
        }
        if (!PickTargets || targets.Count == 0 || Time.timeScale == 0f)
        {
            mInputFrame = 0;
            return;
        }
        Camera camera = script.GetInteractivityCamera();
        Vector3 target = camera.WorldToScreenPoint(targets[0].transform.position);
        if (script is FieldGoalGameScript)
        {
            // Tap while the swing bar's needle is in the middle zone.
            if (Mathf.Abs(((FieldGoalGameScript)script).SwingBarValue - 0.5f) < ((FieldGoalGameScript)script).SwingZoneHalfWidth * 0.5f)
            {
                Touch(target, TouchPhase.Began);
            }
        }
        else if (script is PassKnockdownGameScript)
        {
            Touch(target, TouchPhase.Moved);
        }
        else if (script.Moment == MatchFlowData.Moment.Pass)
        {
            // A swipe up from the ball to the target over a few frames.
            Vector3 ball = camera.WorldToScreenPoint(Ball.GetInstance().transform.position);
            float step = Screen.height * 0.05f;
            Vector3 at = ball + Vector3.up * step * mInputFrame;
            Touch(at.y < target.y ? at : target, mInputFrame == 0 ? TouchPhase.Began : TouchPhase.Moved);
            mInputFrame++;
        }
        else
        {
            Touch(target, TouchPhase.Began);
        }
    }

    static void Touch(Vector3 position, TouchPhase phase)
    {
        Touch touch = new Touch();
        touch.position = position;
        touch.phase = phase;
        Host.SetTouches(touch);
        Host.SetMouseButton(0, true);
        Host.SetMousePosition(position);
    }
}
