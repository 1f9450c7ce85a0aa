/*
 * Checks the third-party SDK wrappers of a booted game: Swrve, Tapjoy, Kiip, SponsorPay, Kochava,
 * Facebook and the Swrve log toggle. Every test shares one BootedGame through the xUnit class
 * fixture, so SDK state carries over between tests, which xUnit may run in any order. For that
 * reason counters are checked as a rise from the value read at the start, not as absolutes. Each
 * test drives an SDK through its listeners, events or Unity messages and asserts the game's
 * response.
 */
using System.Collections.Generic;
using dalnevex.soccer;
using dortelor.tech;
using Swrve;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The SDK wrappers as ThirdPartyManager starts them once the booted game knows its team, on the
    /// SDKs' stand-ins (there and idle).
    /// </summary>
    public class SdkTests : IClassFixture<BootedGame>
    {
        private readonly GameBoot _boot;

        public SdkTests(BootedGame booted)
        {
            // Taken from the shared fixture, so every test in this class sees the same running
            // game.
            _boot = booted.Boot;
        }

        /// <summary>
        /// Read from the game on each use, so it matches the team the SDKs were started for.
        /// </summary>
        private string TeamId { get { return _boot.Game.GetLocalTeamId(); } }

        [Fact]
        public void SwrveStartsForTheTeamAndRefreshesOnRequest()
        {
            SwrveComponent swrve = SwrveComponent.Instance;
            Assert.True(swrve.SDK.Initialised);
            Assert.Equal(TeamId, swrve.SDK.UserId);
            Assert.True(swrve.Config.PushNotificationEnabled);
            // Relative because the game is shared: for example, 2 refreshes before the event must
            // become 3 after it.
            int refreshes = swrve.SDK.CampaignRefreshCount;
            EventManager.Raise(new ForceSwrveRefreshUserResourcesAndCampaigns());
            Assert.Equal(refreshes + 1, swrve.SDK.CampaignRefreshCount);

            // The global message listener switches screen input off while a Swrve message shows
            // and back on when it is dismissed.
            swrve.SDK.GlobalMessageListener.OnShow(null);
            Assert.False(ScreenManager.Instance.IsGlobalInputEnabled());
            swrve.SDK.GlobalMessageListener.OnDismiss(null);
            Assert.True(ScreenManager.Instance.IsGlobalInputEnabled());
            string link = null;
            // A custom button action comes back into the game as a SwrveDeeplinkEvent carrying the
            // action text. The listener is removed before the assert, so a failing assert cannot
            // leave it registered.
            var handle = EventManager.AddListener<SwrveDeeplinkEvent>((e, t) => link = e.EventString);
            swrve.SDK.GlobalCustomButtonListener.OnAction("store/premium");
            handle.Remove();
            Assert.Equal("store/premium", link);
        }

        [Fact]
        public void TapjoyConnectsAndItsVideoEventReportsNoContent()
        {
            Assert.True(TapjoyPlugin.IsConnected);
            Assert.Equal(BBTapjoy.DirectPlayEventName, BBTapjoy.Instance.directPlayEvent.GetName());
            // Reset to Unknown first, so the NotAvailable read afterwards can only have been set
            // by CheckVideoStatus.
            BBTapjoy.Instance.VideoStatus = RewardedVideoProvider.VideoStates.Unknown;
            BBTapjoy.Instance.CheckVideoStatus("Energy");
            Assert.Equal(RewardedVideoProvider.VideoStates.NotAvailable, BBTapjoy.Instance.VideoStatus);

            // The handler is driven by hand: ContentIsReady makes the video Ready, and after
            // StartVideo, ContentDidDisappear marks it Finished.
            var handler = new TapjoyDirectPlayEventHandler();
            handler.ContentIsReady(BBTapjoy.Instance.directPlayEvent, 1);
            Assert.Equal(RewardedVideoProvider.VideoStates.Ready, BBTapjoy.Instance.VideoStatus);
            BBTapjoy.Instance.StartVideo();
            handler.ContentDidDisappear(BBTapjoy.Instance.directPlayEvent);
            Assert.Equal(RewardedVideoProvider.VideoStates.Finished, BBTapjoy.Instance.VideoStatus);

            // SendMessage calls the game's OnApplicationPause as Unity would, which pauses and
            // resumes the Tapjoy plugin.
            ManagerBehaviour.Instance.SendMessage("OnApplicationPause", true);
            Assert.True(TapjoyPlugin.IsPaused);
            ManagerBehaviour.Instance.SendMessage("OnApplicationPause", false);
            Assert.False(TapjoyPlugin.IsPaused);
        }

        [Fact]
        public void KiipAnswersOnceWhenThereIsNoAdEvenAfterTheTimeout()
        {
            var answers = new List<string>();
            // The callback gets whether an ad was shown and the placement. Stepping 60 frames
            // afterwards checks that the timeout argument of 500 adds no second answer.
            new ThirdPartyKiip().TryToShowAd("MatchWon", (shown, placement) => answers.Add(shown + " " + placement), 500);
            GameBoot.Step(60);
            Assert.Equal(new[] { "False MatchWon" }, answers);
        }

        [Fact]
        public void SponsorPayHasNoVideoOrInterstitial()
        {
            Assert.Equal(TeamId, ThirdPartySponsorPay.sponsorPayPlugin.UserId);
            bool? started = null;
            RewardedVideoManager.Instance.ShowVideo("Energy", s => started = s);
            Assert.False(started);
            Assert.Equal(RewardedVideoProvider.VideoStates.NotAvailable, BBSponsorPay.Instance.VideoStatus);
            Assert.Equal("Energy", ThirdPartySponsorPay.sponsorPayPlugin.Parameters["pub0"]);
            BBSponsorPay.Instance.StartVideo();
            Assert.Equal(RewardedVideoProvider.VideoStates.Finished_Aborted, BBSponsorPay.Instance.VideoStatus);

            string answer = null;
            // The answer is already set when TryToShowAd returns, since the assert follows without
            // stepping any frames.
            new ThirdPartySponsorPay().TryToShowAd("Store", (shown, placement) => answer = shown + " " + placement, 1000);
            Assert.Equal("False Store", answer);
        }

        [Fact]
        public void KochavaAndFacebookStart()
        {
            Assert.Equal("YOUR_KOCHAVA_APP_ID", Kochava.kochavaAppId);
            Assert.True(Kochava.SessionStarted);
            Assert.True(FB.IsInitialized);
            // Counted first because the shared game is already initialized; calling Initialize
            // again must add exactly one activation.
            int activations = FB.AppActivations;
            ThirdPartyFacebook.Initialize();            // a new session of an initialized SDK
            Assert.Equal(activations + 1, FB.AppActivations);
        }

        [Fact]
        public void SwrveLogToggleAppliesItsSavedChoice()
        {
            // Kept inactive until the component's enabled field is set, so Unity's Awake and
            // OnEnable only run afterwards. Activating then applies the saved choice and turns
            // verbose Swrve logging on.
            var go = new GameObject("SwrveLog");
            go.SetActive(false);
            SceneBuild.Set(go.AddComponent<ThirdPartySwrveLogToggle>(), "enabled", true);
            go.SetActive(true);
            Assert.True(SwrveLog.Verbose);
            go.GetComponent<ThirdPartySwrveLogToggle>().Toggle();
            Assert.False(go.GetComponent<ThirdPartySwrveLogToggle>().IsEnabled());
            Object.Destroy(go);
        }
    }
}
