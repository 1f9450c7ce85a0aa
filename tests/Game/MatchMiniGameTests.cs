/*
 * These tests play the match moments' mini games through the fixture's MatchPlay, whose PlayUntil
 * steps the match until a condition holds. Script locates a moment's game script by its moment
 * name under GameScripts, and Active is whichever football script is running. Played holds one won
 * flag per finished moment, and MomentsPlayed is the flow's current moment index. Tests that set
 * Moments or PickTargets do so before Start, so the chosen moments and input mode apply to the
 * whole match. Where a moment can be won or lost, the tests branch on its recorded flag rather
 * than expecting one outcome.
 */
using System.Linq;
using I2.Loc;
using Interactivity;
using SportsData;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class MatchMiniGameTests
    {
        static MatchResultData Played
        {
            // MomentState is indexed by moment, holding true for each moment won.
            get { return MatchFixture.User.GetDocument<MatchResultData>(); }
        }

        static int MomentsPlayed
        {
            // Waiting for this to reach n means n moments have finished.
            get { return dalnevex.soccer.MatchFlowBehaviour.Instance.GetCurrentMomentIndex(); }
        }

        static FootballGameScript Active
        {
            // The as cast yields null when the active script is not a FootballGameScript, which
            // the later Active != null check relies on.
            get { return InteractivityManager.Get().GetActiveGameScript() as FootballGameScript; }
        }

        static T Script<T>(MatchFlowData.Moment moment) where T : Component
        {
            // The child path is the moment enum's name. Passing true includes inactive objects, so
            // a moment's script is found before it runs.
            return FootballInteractivityManager.Instance.transform.Find("GameScripts/" + moment).GetComponentInChildren<T>(true);
        }

        static string Text(Component parent, string name)
        {
            return parent.transform.FindChildOnlyByName(name).GetComponent<TextMeshProUGUI>().text;
        }

        [Fact]
        public void ASwipeThrowsThePassToTheReceiverAndThePogShowsTheDifficulty()
        {
            using (MatchFixture f = new MatchFixture())
            {
                f.Start();
                PassReceivingGameScript pass = Script<PassReceivingGameScript>(MatchFlowData.Moment.Pass);
                Animator qb = pass.Quarterback.GetComponent<Animator>();
                // Waits while the match plays until the quarterback's base animator layer is in
                // the Throw state.
                Assert.True(f.Match.PlayUntil(() => qb.GetCurrentAnimatorStateInfo(0).IsName("Throw")));
                // The receiver runs his route from the scene's start at z 12.
                Assert.NotEqual(12f, pass.Receiver.transform.position.z);
                // The swipe picked a target: the wheel has turned for it before the throw.
                Assert.True(Object.FindObjectOfType<InteractivityOverlay>().transform.FindChildOnlyByName("ResultText").GetComponent<TextMeshProUGUI>().enabled);
                Ball ball = Ball.GetInstance().GetComponent<Ball>();
                Assert.True(f.Match.PlayUntil(() => ball.IsInFlight));
                // The ball's parent is checked once it is in flight.
                Assert.Same(ball.HomeParent, ball.transform.parent);

                Assert.True(f.Match.PlayUntil(() => MomentsPlayed == 1));
                // Either outcome passes: a won pass leaves the ball attached to the receiver, and
                // a lost one puts the receiver's AI in Fall.
                if (Played.MomentState[0])
                {
                    Assert.Same(ball.gameObject, pass.Receiver.GetComponent<AttachObjectScript>().AttachedObject);
                }
                else
                {
                    Assert.Equal(PassReceiverScript.AIState.Fall, pass.Receiver.mAIState);
                }
                // Exactly one of the Pog's child rings is active.
                Assert.Single(pass.Pog.transform.Cast<Transform>(), ring => ring.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AMouseSwipeWithNoTouchesThrowsThePassToo()
        {
            using (MatchFixture f = new MatchFixture())
            {
                // Set before Start, so the test's own mouse drag has to make the swipe.
                f.Match.PickTargets = false;
                f.Start();
                PassReceivingGameScript pass = Script<PassReceivingGameScript>(MatchFlowData.Moment.Pass);
                Animator qb = pass.Quarterback.GetComponent<Animator>();
                // Waits until the pass script is the active one and has targets, so it is ready
                // for input.
                Assert.True(f.Match.PlayUntil(() => Active == pass && pass.GetTargets().Count > 0));
                // The drag starts at the ball's position on screen.
                Vector3 at = pass.GetInteractivityCamera().WorldToScreenPoint(Ball.GetInstance().transform.position);
                Assert.True(f.Match.PlayUntil(() =>
                {
                    Host.SetMouseButton(0, true);
                    Host.SetMousePosition(at);
                    // Each check raises the pointer by 5% of the screen height, so successive
                    // frames draw an upward drag; on a 1080-pixel screen each step is 54 pixels.
                    at.y += Screen.height * 0.05f;
                    return qb.GetCurrentAnimatorStateInfo(0).IsName("Throw");
                }));
                // A good swipe, not the timed-out flub: the wheel has turned for a target.
                Assert.True(Object.FindObjectOfType<InteractivityOverlay>().transform.FindChildOnlyByName("ResultText").GetComponent<TextMeshProUGUI>().enabled);
            }
        }

        [Fact]
        public void TheCanvasShowsYardsWindScoreQuarterAndTheBanners()
        {
            using (MatchFixture f = new MatchFixture())
            {
                f.Match.Moments = new[] { MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.Catch, MatchFlowData.Moment.Catch, MatchFlowData.Moment.Catch,
                    MatchFlowData.Moment.Catch, MatchFlowData.Moment.Catch, MatchFlowData.Moment.Catch, MatchFlowData.Moment.Catch };
                f.Start();
                FieldGoalGameScript kick = Script<FieldGoalGameScript>(MatchFlowData.Moment.FieldGoal);
                InteractivityCanvas canvas = FootballInteractivityManager.Instance.GetInteractivityCanvas();
                Assert.True(f.Match.PlayUntil(() => Active == kick && kick.GetTargets().Count > 0));
                // Yards are looked up by the kick's difficulty level cast to an index.
                Assert.Equal(kick.KickYardsByDifficulty[(int)kick.GetDifficultyLevel()].ToString(), Text(canvas, "YardsText"));
                Assert.Equal(canvas.WindUI.WindForce.ToString(), Text(canvas, "WindText"));
                Assert.True(f.Match.PlayUntil(() => MomentsPlayed == 1));
                if (Played.MomentState[0])
                {
                    Assert.Equal(LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_FIELDGOALGOOD"), Text(canvas, "TouchdownText"));
                }

                // The game info of the second moment: the score before it and its quarter.
                Assert.True(f.Match.PlayUntil(() => Active != null && Active != kick && Active.GetTargets().Count > 0));
                // The left score is 3 after a made field goal in the first moment and 0 after a
                // miss.
                Assert.Equal(Played.MomentState[0] ? "3" : "0", Text(canvas, "LeftScoreText"));
                // Spaces in the moment's time text become line breaks, so "1st Qtr" would show as
                // "1st\nQtr".
                Assert.Equal(lornerex.sportspecific.MatchFlowUIBehaviourUtil.GetTimeTextForMoment(f.Match.MomentStates[1].MomentTime).Replace(' ', '\n'), Text(canvas, "PeriodText"));
                Assert.True(f.Match.PlayUntil(() => MomentsPlayed == 2));
                if (Played.MomentState[1])
                {
                    Assert.Equal(LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_TOUCHDOWN"), Text(canvas, "TouchdownText"));
                    // A scored catch also fades the NewTouchdown group fully in.
                    Assert.Equal(1f, canvas.transform.FindChildOnlyByName("NewTouchdown").GetComponent<CanvasGroup>().alpha);
                }
            }
        }

        [Fact]
        public void TutorialsHoldThePlayUntilTheirIntroEndsAndTheirDialogIsContinued()
        {
            using (MatchFixture f = new MatchFixture())
            {
                f.Match.Moments = new[] { MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.PassKnockDown, MatchFlowData.Moment.Pass,
                    MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.JumpBall, MatchFlowData.Moment.Catch };
                Assert.True(f.Match.Prepare());
                // Set between Prepare and Start, so tutorials are forced for the moments that
                // follow.
                FootballInteractivityManager.Instance.ForceTutorials = true;
                f.Match.Start();
                // The first three moments are Catch, FieldGoal and PassKnockDown, whose tutorial
                // texts are checked next.
                Assert.True(f.Match.PlayUntil(() => MomentsPlayed == 3));

                Assert.Equal(LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_CATCH_TITLE"), Script<CatchTutorialBehaviour>(MatchFlowData.Moment.Catch).TutorialText1.text);
                Assert.Equal(LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_TITLE2"), Text(Script<FieldGoalTutorialBehaviour>(MatchFlowData.Moment.FieldGoal), "TutorialActionText"));
                Assert.Equal(LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_KNOCKDOWN_TITLE", false), Script<PassKnockdownTutorialBehaviour>(MatchFlowData.Moment.PassKnockDown).TutorialText2.text);
                // A tutorial moment plays on the generic overlay.
                Assert.Equal("Home Legends", Text(Object.FindObjectOfType<InteractivityOverlay>(), "playerName"));
                Assert.True(FootballInteractivityManager.Instance.GetInteractivityCanvas().InteractiveTutorialShouldContinue());
            }
        }
    }
}
