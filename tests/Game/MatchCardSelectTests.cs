using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class MatchCardSelectTests
    {
        [Fact]
        public void LockedMomentsShowTheirDeltaAndGoIntoTheMatchInput()
        {
            using (MatchFixture f = new MatchFixture())
            {
                Assert.True(f.Match.Prepare());
                f.Match.SelectCards();
                CardSelectMoment[] cards = MatchPlay.CardSelectMoments();
                MatchInputData input = MatchFixture.User.GetDocument<MatchInputData>();
                for (int i = 0; i < f.Match.Moments.Length; i++)
                {
                    MatchFlowBehaviour.MomentState state = f.Match.MomentStates[i];
                    int delta = state.PlayerSkillsTotal - state.OpponentSkillsTotal;
                    Assert.Equal(state.SelectedPlayers[0].GetSkillValue() - state.SelectedOpponenents[0].GetSkillValue(), delta);
                    Assert.Equal(delta > 0 ? "+" + delta : delta.ToString(), cards[i].DeltaValueText.text);
                    Assert.Equal(delta >= 0 ? Color.green : Color.red, cards[i].DeltaValueText.color);
                    Assert.Equal(CardSelectMoment.GetMomentCalloutText(state.Moment), cards[i].MomentTypeLong.text);
                    Assert.Equal(0f, cards[i].OpponentCard.GetDockedPlayerCardView().GetComponent<CanvasGroup>().alpha);
                    Assert.Equal(state.Moment, input.MomentData[i].Moment);
                    Assert.Equal(new[] { state.SelectedPlayers[0].teamSlot, state.SelectedOpponenents[0].teamSlot }, input.MomentData[i].SelectedPlayerData);
                }
            }
        }

        [Fact]
        public void SwapsFollowTheMomentRules()
        {
            using (MatchFixture f = new MatchFixture())
            {
                Assert.True(f.Match.Prepare());
                string runningBack = null, receiver = null;
                f.Match.SelectCards(cards =>
                {
                    // Pass takes a QB; Catch a WR or RB (the lineup's RB comes first); JumpBall a WR.
                    Assert.False(CardSelectMoment.SwapCards(cards[0], cards[1]));
                    Assert.False(CardSelectMoment.SwapCards(cards[1], cards[5]));
                    runningBack = cards[1].GetPlayerData()._id;
                    receiver = cards[5].GetPlayerData()._id;
                    // Only the card moving into the destination is checked.
                    Assert.True(CardSelectMoment.SwapCards(cards[5], cards[1]));
                });
                Assert.Equal(receiver, f.Match.MomentStates[1].SelectedPlayers[0]._id);
                Assert.Equal(runningBack, f.Match.MomentStates[5].SelectedPlayers[0]._id);
                Assert.Equal(PlayerRole.RB, f.Match.MomentStates[5].SelectedPlayers[0].role);
            }
        }
    }
}
