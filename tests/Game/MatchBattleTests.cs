/*
 * These tests check the card battle that opens a match moment, and the interactivity overlay shown
 * around it. BattleStarted has the fixture prepare and start the match, then steps frames until
 * the CardBattleFlow animator's StartBattle bool is set. It returns that animator, and both tests
 * run on it inside a MatchFixture. The fixture's Dispose destroys the match roots, resets the time
 * scale and disposes the boot.
 */
using dalnevex.soccer;
using Interactivity;
using SportsData;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class MatchBattleTests
    {
        /// <summary>
        /// Steps the started match, without the host's part, until the first moment's card battle runs.
        /// </summary>
        static Animator BattleStarted(MatchFixture f)
        {
            f.Start();
            Animator animator = Object.FindObjectOfType<CardBattleFlow>().GetComponent<Animator>();
            // Fails the test if StartBattle is never set within StepUntil's limit.
            Assert.True(GameBoot.StepUntil(() => animator.GetBool("StartBattle")));
            return animator;
        }

        [Fact]
        public void TheCardBattleHoldsTheMomentUntilItsAnimationEnds()
        {
            using (MatchFixture f = new MatchFixture())
            {
                Animator animator = BattleStarted(f);
                CardBattleFlow battle = animator.GetComponent<CardBattleFlow>();
                FootballGameScript script = (FootballGameScript)InteractivityManager.Get().GetActiveGameScript();
                int difference = script.GetCurrentPlayerDifference();
                Assert.Equal((int)MatchFlowData.Moment.Pass, animator.GetInteger("Moment"));
                // The animator's Result encodes the player difference: positive maps to 0,
                // negative to 1 and equal to 2. For example, a difference of 3 gives 0 and a
                // difference of -2 gives 1.
                Assert.Equal(difference > 0 ? 0 : difference < 0 ? 1 : 2, animator.GetInteger("Result"));
                Assert.Equal(MatchFlowUtil.GetDifficultyLevelLoc(script.GetDifficultyLevel()), battle.ResultText.text);

                // Thirty frames pass without the animation event and targets stay empty, so time
                // alone does not end the battle.
                GameBoot.Step(30);
                Assert.Empty(script.GetTargets());
                // Fires the event that the battle clip would raise at its end, which sets the
                // reset trigger checked next.
                Host.FireAnimationEvent(battle, "EndBattle");
                Assert.True(animator.GetBool(CardBattleFlow.kResetBattleTriggerName));
                Assert.True(GameBoot.StepUntil(() => script.GetTargets().Count > 0));
                Assert.True(Object.FindObjectOfType<InteractivityOverlay>().IsCardBattleOver());
            }
        }

        [Fact]
        public void TheOverlayShowsTheMomentAndItsWheelLandsOnTheResult()
        {
            using (MatchFixture f = new MatchFixture())
            {
                BattleStarted(f);
                InteractivityOverlay overlay = Object.FindObjectOfType<InteractivityOverlay>();
                MatchFlowBehaviour.MomentState moment = f.Match.MomentStates[0];
                Assert.Equal(MatchFixture.User.userTeam.name, Text(overlay, "playerName"));
                Assert.Equal("0 - 0", Text(overlay, "scoreText"));
                Assert.Equal(("Pass Play", "1st Qtr"), (Text(overlay, "momentText"), Text(overlay, "timeText")));
                Assert.Equal(moment.SelectedPlayers[0]._id, overlay.transform.Find("PlayerCard").GetComponent<CardProxyPermanent>().GetDockedPlayerCardView().GetPlayerData()._id);

                // The same overlay runs the wheel once for each outcome. Each pass waits for the
                // callback and checks that it reports the outcome it was given.
                foreach (bool won in new[] { true, false })
                {
                    bool? landed = null;
                    overlay.BeginPredictedProbabilityPresentation(won, 0.6f, 1f, result => landed = result);
                    Assert.True(GameBoot.StepUntil(() => landed.HasValue, 5));
                    Assert.Equal(won, landed.Value);
                    Assert.Equal(won ? "WINNER !" : "BUY BETTER CARDS !", overlay.transform.FindChildOnlyByName("ResultText").GetComponent<TextMeshProUGUI>().text);
                }
            }
        }

        static string Text(InteractivityOverlay overlay, string name)
        {
            // Transform.Find with a plain name looks only at direct children of the overlay.
            return overlay.transform.Find(name).GetComponent<TextMeshProUGUI>().text;
        }
    }
}
