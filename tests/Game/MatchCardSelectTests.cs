/*
 * This test drives the play path from Prepare to the card select screen and swaps cards between
 * moments by tapping. It then checks that the started match and the stored MatchInputData both
 * reflect the swaps. For each moment it also checks the card's skill delta text, delta colour and
 * callout text.
 */
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class MatchCardSelectTests
    {
        [Fact]
        public void PlayLeadsThroughPreMatchToCardSelectWhoseSwapAndLockedCardsGoIntoTheMatchInput()
        {
            using (MatchFixture f = new MatchFixture())
            {
                Assert.True(f.Match.Prepare());
                Assert.Equal(Scenes.MatchFlowCardSelect, ScreenManager.Instance.CurrentScreen);
                CardSelectMoment[] cards = MatchPlay.CardSelect.CardSelectMoments;
                // Player ids are read before any tap, because the taps move cards between moments.
                string quarterback = cards[0].GetPlayerData()._id;
                string runningBack = cards[1].GetPlayerData()._id;
                string receiver = cards[5].GetPlayerData()._id;
                // A tap on one moment's card, then on another's, moves the first card there. Pass takes
                // a QB, Catch a WR or RB (the lineup's RB comes first), JumpBall a WR; only the card
                // moving in is checked.
                Tap(cards[0]);
                Tap(cards[1]);
                Tap(cards[5]);
                Tap(cards[1]);
                // Start confirms the selection. The asserts below expect the QB to stay on moment
                // 0, while the cards of moments 1 and 5 trade places.
                f.Match.Start();

                MatchFlowBehaviour.MomentState[] states = f.Match.MomentStates;
                Assert.Equal(quarterback, states[0].SelectedPlayers[0]._id);
                Assert.Equal(receiver, states[1].SelectedPlayers[0]._id);
                Assert.Equal(runningBack, states[5].SelectedPlayers[0]._id);
                MatchInputData input = MatchFixture.User.GetDocument<MatchInputData>();
                for (int i = 0; i < states.Length; i++)
                {
                    MatchFlowBehaviour.MomentState state = states[i];
                    int delta = state.PlayerSkillsTotal - state.OpponentSkillsTotal;
                    // The delta equals one player's skill minus one opponent's, so each side's
                    // total here comes from its single selected card.
                    Assert.Equal(state.SelectedPlayers[0].GetSkillValue() - state.SelectedOpponenents[0].GetSkillValue(), delta);
                    // Positive deltas get a plus sign, for example 3 gives "+3", -2 gives "-2" and
                    // 0 gives "0". Zero counts as green along with positive deltas.
                    Assert.Equal(delta > 0 ? "+" + delta : delta.ToString(), cards[i].DeltaValueText.text);
                    Assert.Equal(delta >= 0 ? Color.green : Color.red, cards[i].DeltaValueText.color);
                    Assert.Equal(CardSelectMoment.GetMomentCalloutText(state.Moment), cards[i].MomentTypeLong.text);
                    Assert.Equal(0f, cards[i].OpponentCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha);
                    Assert.Equal(state.Moment, input.MomentData[i].Moment);
                    // Each moment stores the user's team slot first and the opponent's second.
                    Assert.Equal(new[] { state.SelectedPlayers[0].teamSlot, state.SelectedOpponenents[0].teamSlot }, input.MomentData[i].SelectedPlayerData);
                }
            }
        }

        static void Tap(CardSelectMoment card)
        {
            // Invoking onClick runs the button's listeners directly, with no pointer input.
            card.LockSwapButton.onClick.Invoke();
        }
    }
}
