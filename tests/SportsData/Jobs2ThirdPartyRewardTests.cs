/*
 * Tests rewards for watched videos and for reward events sent by the server. A watched video
 * becomes the pending request in OptimisticRewardState. GiveThirdPartyRewardOptimistic pays it at
 * once and keeps it as credit in optimisticVideoRequests until RemoveVideoRequest with its id
 * takes the credit away. A removal that arrives before payment is held in pendingRemovalID, and
 * then no credit is kept when the payment call runs.
 */
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2ThirdPartyRewardTests
    {
        private static VideoRequest Watch(SportsDataFixture f, string rewardType, int minute)
        {
            // Each request is timed the given number of minutes after the fixture start and tied
            // to the user's state id.
            var request = new VideoRequest(SportsDataFixture.Start.AddMinutes(minute), f.State._id, "SponsorPay", rewardType, 0);
            f.Do(TransformApi.AddPendingVideoRequest, new TransformApi.PendingVideoRequestParams() { request = request });
            return request;
        }

        private static OptimisticRewardState Videos(SportsDataFixture f)
        {
            return f.Proxy.GetDocument<OptimisticRewardState>();
        }

        [Fact]
        public void AWatchedVideoPaysAtOnceAndTheServersCheckRemovesItsCredit()
        {
            var f = new SportsDataFixture();
            int standard = f.Balance(CurrencyType.Standard);
            VideoRequest video = Watch(f, "Standard", 1);
            // Adding the request makes it the pending one; a Standard video is worth 100.
            Assert.Same(video, Videos(f).pending);
            Assert.Equal(100, video.GetRewardAmount());

            var paid = f.Do(TransformApi.GiveThirdPartyRewardOptimistic);
            Assert.Equal(RewardType.Currency, paid.rewards.RewardType);
            Assert.Equal(standard + 100, f.Balance(CurrencyType.Standard));
            Assert.Null(Videos(f).pending);
            Assert.Equal(video.GetId(), Videos(f).optimisticVideoRequests.Single().GetId());

            f.Do(TransformApi.RemoveVideoRequest, new TransformApi.VideoRemoveParams() { videoHash = video.GetId() });
            Assert.Empty(Videos(f).optimisticVideoRequests);

            // Premium videos pay an amount drawn from the tuned chances.
            int premium = f.Balance(CurrencyType.Premium);
            // Both the request's amount and the premium actually paid are one of 5 or 10.
            Assert.Contains(Watch(f, "Premium", 2).GetRewardAmount(), new[] { 5, 10 });
            f.Do(TransformApi.GiveThirdPartyRewardOptimistic);
            Assert.Contains(f.Balance(CurrencyType.Premium) - premium, new[] { 5, 10 });
        }

        [Fact]
        public void AVideoCheckedBeforeItPaysIsNotKeptAsCredit()
        {
            var f = new SportsDataFixture();
            VideoRequest video = Watch(f, "Standard", 1);
            f.Do(TransformApi.RemoveVideoRequest, new TransformApi.VideoRemoveParams() { videoHash = video.GetId() });
            // Removing before payment only records the id as pendingRemovalID. The payment call
            // then keeps no credit and resets pendingRemovalID to empty.
            Assert.Equal(video.GetId(), Videos(f).pendingRemovalID);
            f.Do(TransformApi.GiveThirdPartyRewardOptimistic);
            Assert.Empty(Videos(f).optimisticVideoRequests);
            Assert.Equal(string.Empty, Videos(f).pendingRemovalID);

            // Nothing pending: nothing paid.
            Assert.Null(f.Do(TransformApi.GiveThirdPartyRewardOptimistic).rewards);
        }

        [Fact]
        public void AServerRewardEventPaysUnlessAlreadyClaimed()
        {
            var f = new SportsDataFixture();
            int standard = f.Balance(CurrencyType.Standard);
            var reward = new CurrencyRewardData() { RewardType = RewardType.Currency, Reward = new CurrencyDict { { CurrencyType.Standard, 40 } } };
            var give = new TransformApi.GiveThirdPartyRewardParams() { _id = "ev1", Reward = reward, Type = "TapJoyReward", Vendor = "TapJoyReward" };
            // The event pays 40 standard and sets the reward's source to thirdparty.
            f.Do(TransformApi.GiveThirdPartyReward, give);
            Assert.Equal(standard + 40, f.Balance(CurrencyType.Standard));
            Assert.Equal("thirdparty", reward.RewardSource);

            // The same event sent again with Claimed set pays nothing more.
            give.Claimed = true;
            f.Do(TransformApi.GiveThirdPartyReward, give);
            Assert.Equal(standard + 40, f.Balance(CurrencyType.Standard));
        }
    }
}
