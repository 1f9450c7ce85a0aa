/*
 * Checks that a transaction recorded on the client replays on the server-side validator with the
 * same result. ServerTuning merges the Data section of every shipped tuning JSON into one object
 * keyed by file name, then loads it through ExecTransaction.LoadTuning. Send serializes the
 * transforms a fixture has run so far. Validate feeds that text to ExecTransaction.AcceptCallback
 * at a frozen time and parses the JSON verdict it writes. The tests cover an accepted replay, a
 * result changed by hand, a follow-up to a refused transaction, and a transform that throws during
 * replay.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2TransactionTests
    {
        /// <summary>
        /// The tuning as the validating server keeps it: one file holding every section's data.
        /// </summary>
        private static object ServerTuning()
        {
            var all = new JObject();
            foreach (string file in Directory.GetFiles(GameHost.TuningFolder(), "*.json"))
            {
                // Each file becomes a property named after the file without its extension, holding
                // only that file's Data object.
                all[Path.GetFileNameWithoutExtension(file)] = JObject.Parse(File.ReadAllText(file))["Data"];
            }
            // A GUID in the name keeps parallel runs from sharing one temporary file, and the
            // finally block deletes the file even if loading throws.
            string path = Path.Combine(Path.GetTempPath(), "sportsdata-tuning-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, all.ToString());
            try
            {
                return ExecTransaction.LoadTuning(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// What the client sends for its transforms so far.
        /// </summary>
        internal static string Send(SportsDataFixture f)
        {
            string sent = null;
            // The callback captures the serialized transaction and reports success through done,
            // so SendTransaction must return SendOk for the captured text to be returned.
            Assert.Equal(TransformManager.SendResult.SendOk, f.Manager.SendTransaction((transaction, done) => {
                sent = transaction.Serialize();
                done(true, null);
            }));
            return sent;
        }

        /// <summary>
        /// What the client sends after starting the daily reward cycle and claiming its reward.
        /// </summary>
        private static JObject SendDailyRewardClaim(SportsDataFixture f)
        {
            SportsDataFixture.At(SportsDataFixture.Start.AddMinutes(1), () => {
                f.Do(TransformApi.StartDailyRewardCycle, new TransformApi.StartDailyRewardCycleParams());
                f.Do(TransformApi.ClaimDailyReward, new TransformApi.ClaimDailyRewardParams());
            });
            return JObject.Parse(Send(f));
        }

        private static JObject Validate(string transaction, object tuning, DateTime at)
        {
            var output = new MemoryStream();
            SportsDataFixture.At(at, () => {
                using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(transaction))))
                {
                    // The writer is flushed rather than disposed; without the flush, buffered text
                    // would not reach the MemoryStream before ToArray reads it.
                    var writer = new StreamWriter(output);
                    ExecTransaction.AcceptCallback(reader, writer, tuning);
                    writer.Flush();
                }
            });
            return JObject.Parse(Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void TheServerReplaysARecordedTransactionAndAcceptsTheSameResult()
        {
            object tuning = ServerTuning();
            // A non-null cupmode section shows that the merged file carried a section through to
            // the loaded tuning.
            Assert.NotNull(((ITuningData)tuning).cupmode);

            var f = new SportsDataFixture();
            SportsDataFixture.At(SportsDataFixture.Start.AddMinutes(1), () => {
                Assert.True(Jobs2MatchTests.StartMatch(f, GameType.QUICK_MATCH, "Amateur"));
                for (int i = 0; i < 7; i++)
                {
                    // Seven neutral target selections play the match through before its results
                    // are written.
                    f.Do(TransformApi.TargetSelected, new TransformApi.TargetSelectedParams() { TargetType = TargetTypes.NEUTRAL });
                }
                f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams());
                f.Do(TransformApi.StartDailyRewardCycle, new TransformApi.StartDailyRewardCycleParams());
                f.Do(TransformApi.ClaimDailyReward, new TransformApi.ClaimDailyRewardParams());
            });
            string sent = Send(f);

            JObject verdict = Validate(sent, tuning, SportsDataFixture.Start.AddMinutes(2));
            Assert.True((bool)verdict["valid"], verdict.ToString());
            // The verdict names the same team id that the client state holds.
            Assert.Equal(f.State._id, (string)verdict["teamid"]);
            // The accepted state is the server's replay: the new team with its match and reward.
            var state = verdict["state"].ToObject<GameStateData>(Newtonsoft.Json.JsonSerializer.Create(SerializerSettings.ReaderSettings));
            // Matching sequence and currency balance show that the server's replayed state reached
            // what the client recorded.
            Assert.Equal(f.State.sequence, state.sequence);
            Assert.Equal(f.Proxy.user.currency.balance, state.GetDocument<UserData>(null).currency.balance);
        }

        [Fact]
        public void AResultTheReplayDoesNotReachIsRefusedWithTheDifference()
        {
            object tuning = ServerTuning();
            var f = new SportsDataFixture();
            JObject sent = SendDailyRewardClaim(f);
            // The recorded result state is edited directly: the balance object is keyed by
            // currency names, so the Standard entry is found by parsing each name as a
            // CurrencyType.
            var balance = (JObject)sent["ResultState"]["user"]["currency"]["balance"];
            var standard = balance.Properties().First(c => Enum.Parse<CurrencyType>(c.Name) == CurrencyType.Standard);
            standard.Value = (int)standard.Value + 1000;

            JObject verdict = Validate(sent.ToString(), tuning, SportsDataFixture.Start.AddMinutes(2));
            Assert.False((bool)verdict["valid"]);
            // The failure description names the path of the value that differs, and no state is
            // returned for a refused transaction.
            Assert.Contains("currency.balance." + standard.Name, (string)verdict["faildescription"]);
            Assert.Null(verdict["state"]);

            // The server still holds the state from before the refused transaction, so the next
            // one does not follow on from it and is refused without a replay.
            SportsDataFixture.At(SportsDataFixture.Start.AddMinutes(2), () => f.Do(TransformApi.IncrementSessionNumber));
            JObject next = JObject.Parse(Send(f));
            // The follow-up is given the first transaction's start state, the one the server still
            // holds, and the validator reports Error_Sequence instead of replaying it.
            next["StartState"] = sent["StartState"];
            JObject refused = Validate(next.ToString(), tuning, SportsDataFixture.Start.AddMinutes(3));
            Assert.False((bool)refused["valid"]);
            Assert.Equal(ExecTransaction.ValidationResult.Error_Sequence.ToString(), (string)refused["validation_result"]);
        }

        [Fact]
        public void ATransformThatThrowsLeavesNoBalanceHandlerSubscribed()
        {
            object tuning = ServerTuning();
            var f = new SportsDataFixture();
            JObject sent = SendDailyRewardClaim(f);
            // Without the cycle started first, the claim throws on the server.
            ((JArray)sent["Transforms"]).RemoveAt(1);
            // The private static balance-changed delegate is read through reflection; a null
            // delegate counts as zero subscribers.
            var handlers = typeof(CurrencyData).GetField("onCurrencyBalaceChanged", BindingFlags.NonPublic | BindingFlags.Static);
            int before = ((Delegate)handlers.GetValue(null))?.GetInvocationList().Length ?? 0;

            JObject verdict = Validate(sent.ToString(), tuning, SportsDataFixture.Start.AddMinutes(2));
            // The error text names the transform that failed, and the subscriber count must match
            // the count taken before validation.
            Assert.Contains("Failed attempt to ClaimDailyReward", (string)verdict["error"]);
            Assert.Equal(before, ((Delegate)handlers.GetValue(null))?.GetInvocationList().Length ?? 0);
        }
    }
}
