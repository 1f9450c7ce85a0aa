// The host's part of a match, for the example and the tests. The game's own screens start it: Play
// on the home screen opens the pre-match screen (the opponent from the server's matchmaker), whose
// Play opens card select (the interactivity, the teams, the match input with its energy charged,
// each moment's cards), whose Confirm locks the cards and runs the match. This presses those
// buttons; while the match runs, Step plays the rest of the host's part: the player's scripted input
// through the engine's Input, the animation events the game waits on, and the tutorial dialog's
// continue button.
using System;
using System.Collections.Generic;
using Interactivity;
using SportsData;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;

public sealed class MatchPlay
{
    /// <summary>
    /// The moments to play, the overtime one last, set on card select before it deals; null keeps
    /// the scene's.
    /// </summary>
    public MatchFlowData.Moment[] Moments;

    /// <summary>
    /// The player's play: true takes a target in every moment in time (the first one, or for the
    /// pass the one nearest where the swipe ends), false lets the time run out.
    /// </summary>
    public bool PickTargets = true;
    public bool Ended;
    public bool Exited;

    GameScript mScript;
    int mInputFrame;
    Dictionary<Animation, string> mClipEventsFired = new Dictionary<Animation, string>();

    public static UIScreen_MatchFlowCardSelect CardSelect
    {
        get { return ScreenManager.Instance.GetScreen<UIScreen_MatchFlowCardSelect>(); }
    }

    /// <summary>
    /// The moments as card select locked them.
    /// </summary>
    public MatchFlowBehaviour.MomentState[] MomentStates
    {
        get { return CardSelect.MomentStates; }
    }

    /// <summary>
    /// Presses a button of a screen's scene, by its path from the scene's root.
    /// </summary>
    public static void Press(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Presses Play on the home screen, then Play on the pre-match screen; true once card select
    /// has dealt the cards, false when it did not (as without the energy for the match).
    /// </summary>
    public bool Prepare()
    {
        if (!GameHost.StepUntilShown(Scenes.PlayMode))
        {
            return false;
        }
        Press("Root_PlayMode/PlayWithOverCharge");
        if (!GameHost.StepUntilShown(Scenes.PreMatchFlow))
        {
            return false;
        }
        if (Moments != null)
        {
            CardSelect.Moments = Moments;
        }
        Press("Root_PreMatchFlow/PlayButton");
        return GameHost.StepUntil(() => CardSelect.IsDealt || ScreenManager.Instance.CurrentScreen == Scenes.Store) && CardSelect.IsDealt;
    }

    /// <summary>
    /// Confirms the cards on card select, which runs the match; Step plays it.
    /// </summary>
    public void Start()
    {
        EventManager.AddListener<MatchFlowEvent.EndMatch>(OnEndMatch);
        EventManager.AddListener<EnableSyncOnPauseEvent>(OnMatchExit);
        Press("Root_MatchFlowCardSelect/ConfirmButton");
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
    /// Starts the match from the home screen and plays it whole with the scripted player; true when
    /// it was played to its end.
    /// </summary>
    public bool PlayMatch(double seconds = 120)
    {
        if (!Prepare())
        {
            return false;
        }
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
