using System.IO;
using System.Linq;
using System.Reflection;
using dalnevex.soccer;
using Newtonsoft.Json.Linq;
using Sky;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The game's start as the example runs it: the boot scene's ManagerBehaviour and MainBootstrap
    /// against the server stand-in.
    /// </summary>
    public class BootTests
    {
        private static bool Submitted(GameBoot boot)
        {
            return GameBoot.StepUntil(() => boot.Server.GetTeamState(boot.Game.GetLocalTeamId()) != null);
        }

        /// <summary>
        /// The user document the server holds for the game's team.
        /// </summary>
        private static UserData StoredUser(GameBoot boot)
        {
            // Call Submitted first. If there is no stored state, or it has no user key, the
            // indexer or ToObject throws a NullReferenceException rather than returning null. The
            // stored copy is decoded apart from the game's live UserData, so comparing the two
            // checks what actually reached the server.
            JObject stored = boot.Server.GetTeamState(boot.Game.GetLocalTeamId());
            return stored["user"].ToObject<UserData>(Newtonsoft.Json.JsonSerializer.Create(SerializerSettings.ReaderSettings));
        }

        [Fact]
        public void BootCreatesAndDrivesTheManagers()
        {
            using (GameBoot boot = new GameBoot())
            {
                // No frames are stepped before these checks, so both flags must already be set
                // when the GameBoot constructor returns.
                Assert.True(ManagerBehaviour.Initialized);
                Assert.True(Manager<GameStateManager>.Initialized);

                // ThirdPartyManager's Update, forwarded each frame, starts the SDKs once the team is known.
                Swrve.SwrveSDK swrve = Swrve.SwrveComponent.Instance.SDK;
                Assert.True(swrve.Initialised);
                Assert.True(TapjoyPlugin.IsConnected);

                // The rules library's analytics events reach the SDK through dalnevex.soccer.Analytics.
                SportsData.Analytics.SendEventWithDefaults("BootTest", 3);
                Swrve.SwrveSDK.NamedEventRecord sent = swrve.Events.Last();
                Assert.Contains("BootTest", sent.Name);
                Assert.Equal(boot.Game.GetLocalTeamId(), sent.Payload["TeamID"]);
            }
        }

        [Fact]
        public void InstallIsRegisteredAndKept()
        {
            using (GameBoot boot = new GameBoot())
            {
                Assert.Equal(32, SkyClient.installationID.Length);
                Assert.Equal(SkyClient.installationID, PlayerPrefs.GetString("SkyInstallationID"));
                Assert.NotEqual(string.Empty, PlayerPrefs.GetString("SkySecret"));
            }
        }

        [Fact]
        public void TuningIsFetchedIntoTheCacheAndReadBack()
        {
            // A first start: no cache on disk, and none known to the process.
            string cache = Path.Combine(Application.persistentDataPath, "SkyTuningCache");
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
            // Clears the private static _instance so that no cache object from an earlier test in
            // this process is reused. If the field is renamed, GetField returns null and SetValue
            // throws a NullReferenceException.
            typeof(TuningCache).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            using (GameBoot boot = new GameBoot())
            {
                // Each section key must name both a file <key>.json in the cache folder and a
                // TuningData property of exactly that name. If no such property exists,
                // GetProperty returns null and the test throws instead of reporting the section.
                foreach (string section in TuningDBDocInfo.sections.Keys)
                {
                    Assert.True(File.Exists(Path.Combine(cache, section + ".json")), section + " not cached");
                    Assert.True(typeof(TuningData).GetProperty(section).GetValue(boot.Game.tuning) != null, section + " not read back");
                }
                // The prices loaded straight from the shipped tuning folder must serialize to the
                // same JSON as those the game read back through the cache.
                TuningData shipped = new TuningData();
                shipped.Load(GameHost.TuningFolder(), new TuningDBDocInfo());
                Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(shipped.prices), Newtonsoft.Json.JsonConvert.SerializeObject(boot.Game.tuning.prices));
            }
        }

        [Fact]
        public void NewInstallCreatesItsTeamOnTheServer()
        {
            using (GameBoot boot = new GameBoot())
            {
                // The user object is taken before the waits. The privateCode wait can only end if
                // the game fills in this same object rather than replacing it.
                UserData user = boot.Game.GetGameStateProxy().user;
                Assert.True(Submitted(boot));
                Assert.True(GameBoot.StepUntil(() => !string.IsNullOrEmpty(user.privateCode)));
                UserData stored = StoredUser(boot);
                Assert.Equal(stored.privateCode, user.privateCode);
                Assert.Equal(user.currency.balance[CurrencyType.Standard], stored.currency.balance[CurrencyType.Standard]);
            }
        }

        [Fact]
        public void KnownInstallGetsItsStateBackAfterAReboot()
        {
            using (GameBoot boot = new GameBoot())
            {
                GameStateManager before = boot.Game;
                string teamId = before.GetLocalTeamId();
                int session = before.GetGameStateProxy().user.sessionNumber;
                Assert.True(Submitted(boot));

                // The reboot counts as done only when GameHost.BootComplete and the manager's
                // Initialized flag are both true again. After that, boot.Game returns the new
                // GameStateManager.
                EventManager.Raise(new RebootEvent());
                Assert.True(GameBoot.StepUntil(() => GameHost.BootComplete && Manager<GameStateManager>.Initialized));

                Assert.NotSame(before, boot.Game);
                Assert.Equal(teamId, boot.Game.GetLocalTeamId());
                // The session number must rise by exactly one across the reboot, for example from
                // 1 to 2, while the team id stays the same.
                Assert.Equal(session + 1, boot.Game.GetGameStateProxy().user.sessionNumber);
            }
        }

        [Fact]
        public void ServerErrorReplyShowsTheErrorMessageBox()
        {
            using (GameBoot boot = new GameBoot())
            {
                Assert.True(Submitted(boot));
                // From now on, every validation the server performs answers invalid with this
                // description. The game must show that description as the dialog message under a
                // Sync error title.
                boot.Server.ValidateTransaction = t => new JObject { ["valid"] = false, ["faildescription"] = "Replay differs" };
                ShowMessageBoxEvent shown = null;
                EventManager.EventListenerHandle listener = EventManager.AddListener<ShowMessageBoxEvent>((e, target) => shown = e);

                boot.Game.DoTransform(TransformApi.IncrementGamesCount);
                boot.Game.SendCurrentTransactionToServer("Test");
                Assert.True(GameBoot.StepUntil(() => shown != null));
                listener.Remove();

                Assert.Equal("Sync error", shown.config.title);
                Assert.Equal("Replay differs", shown.config.message);
                // The first two text labels in the first dialog are taken as the title and then
                // the message, so reordering those labels in the dialog breaks this check.
                TMPro.TextMeshProUGUI[] labels = ModalDialogManager.Instance.Dialogs[0].shown.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
                Assert.Equal(new[] { "Sync error", "Replay differs" }, labels.Take(2).Select(l => l.text));
            }
        }

        [Fact]
        public void LongLivedEventsGiveTheRewardTheServerAccepts()
        {
            using (GameBoot boot = new GameBoot())
            {
                Assert.True(Submitted(boot));
                string teamId = boot.Game.GetLocalTeamId();
                UserData user = boot.Game.GetGameStateProxy().user;
                int before = user.currency.balance[CurrencyType.Standard];

                // Queues a Tapjoy reward of 40 Standard and a video validation for this team. The
                // wait needs the balance to equal before + 40 at some step, for example 100
                // becoming 140.
                boot.Server.QueueEvent(teamId, "{\"EventType\":\"ThirdPartyReward\",\"ThirdPartySource\":\"Tapjoy\",\"Type\":\"TapJoyReward\",\"Claimed\":false,"
                    + "\"Reward\":{\"RewardType\":\"Currency\",\"Reward\":{\"Standard\":40}}}");
                boot.Server.QueueEvent(teamId, "{\"EventType\":\"ThirdPartyVideoValidation\",\"VideoHash\":\"video-1\"}");
                Assert.True(GameBoot.StepUntil(() => user.currency.balance[CurrencyType.Standard] == before + 40));

                bool valid = false;
                bool answered = false;
                // The next send must be accepted, and the server's stored balance must match the
                // client's reward.
                boot.Game.SendCurrentTransactionToServer("Test", true, (error, v, id) => { answered = true; valid = v; });
                Assert.True(GameBoot.StepUntil(() => answered));
                Assert.True(valid);
                Assert.Equal(before + 40, StoredUser(boot).currency.balance[CurrencyType.Standard]);
            }
        }

        [Fact]
        public void SendWithoutAnAnswerKeepsTheTransformsForTheNextSend()
        {
            using (GameBoot boot = new GameBoot())
            {
                Assert.True(Submitted(boot));
                int games = boot.Game.GetGameStateProxy().user.gamesStarted;

                // With the server stopped, the send must still invoke its callback, or the wait
                // never ends.
                boot.Server.Stop();
                bool answered = false;
                boot.Game.DoTransform(TransformApi.IncrementGamesCount);
                boot.Game.SendCurrentTransactionToServer("Offline", false, (error, v, id) => answered = true);
                Assert.True(GameBoot.StepUntil(() => answered));

                // Start returns the restarted server's address, which is written to
                // SkyConfig.skyHost so that the next send reaches it.
                SkyConfig.skyHost = boot.Server.Start();
                bool valid = false;
                answered = false;
                boot.Game.SendCurrentTransactionToServer("Online", false, (error, v, id) => { answered = true; valid = v; });
                Assert.True(GameBoot.StepUntil(() => answered));
                Assert.True(valid);
                // No new transform precedes the Online send. So the stored count can only reach
                // games + 1, for example 5 to 6, if the increment from the unanswered send was
                // kept and sent again.
                Assert.Equal(games + 1, StoredUser(boot).gamesStarted);
            }
        }
    }
}
