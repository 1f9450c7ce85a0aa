using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace SportsData
{
#if NEWTONSOFT_JSON
    /// <summary>
    /// Runs the transforms of TransformApi on the player's game state and records each one, with
    /// its input, random state and time, in the current transaction. SendTransaction hands the
    /// transaction to the server, which replays it from the state it started on
    /// (ExecTransaction) and checks that it comes to the same documents.
    /// </summary>
    public class TransformManager
    {
        public enum SendResult
        {
            SendOk,
            Queued,
            NotConnected,
            Disabled,
        }

        private static string sportsDataLibHash;

        private readonly GameStateData gameState;
        private readonly ApiParams apiParams;
        private TransactionData transaction;
        private bool sendInProgress;

        /// <summary>
        /// Asked before each send; when it answers false nothing is sent and the transforms stay
        /// in the transaction. Unset means connected.
        /// </summary>
        public Func<bool> IsConnected;

        /// <summary>
        /// The transforms change gameState. apiParams carries the tuning; it is set up here to
        /// make new document ids (recorded for the server); the documents a transform reads are
        /// marked while it runs (as the server marks them replaying it), not reads in between.
        /// </summary>
        public TransformManager(GameStateData gameState, ApiParams apiParams)
        {
            this.gameState = gameState;
            this.apiParams = apiParams;
            apiParams.consumeIds = false;
            apiParams.addToDocIds = true;
            apiParams.markDirtyDocs = false;
            transaction = new TransactionData(apiParams, SportsDataLibHash);
        }

        public GameStateData GameState { get { return gameState; } }
        public ApiParams ApiParams { get { return apiParams; } }

        /// <summary>
        /// Base64 SHA-1 of this build of the rules library, sent with each transaction.
        /// </summary>
        public static string SportsDataLibHash
        {
            get
            {
                if (sportsDataLibHash == null)
                {
                    string location = typeof(TransformManager).Assembly.Location;
                    sportsDataLibHash = string.IsNullOrEmpty(location) || !File.Exists(location) ? string.Empty :
                        Convert.ToBase64String(SHA1.HashData(File.ReadAllBytes(location)));
                }
                return sportsDataLibHash;
            }
        }

        public void DoTransform(Action<ApiParams, GameStateData> transform)
        {
            Run(transform.Method.Name, null, () => { transform(apiParams, gameState); return null; });
        }

        public void DoTransform<P>(Action<ApiParams, GameStateData, P> transform, P p) where P : TransformApi.IParams
        {
            Run(transform.Method.Name, new object[] { p }, () => { transform(apiParams, gameState, p); return null; });
        }

        public R DoTransformWithResult<R>(Func<ApiParams, GameStateData, R> transform)
        {
            return (R)Run(transform.Method.Name, null, () => transform(apiParams, gameState));
        }

        public R DoTransformWithResult<R, P>(Func<ApiParams, GameStateData, P, R> transform, P p) where P : TransformApi.IParams
        {
            return (R)Run(transform.Method.Name, new object[] { p }, () => transform(apiParams, gameState, p));
        }

        /// <summary>
        /// Runs one transform as the server will replay it: the random state is taken before it
        /// runs, and the time of the call is the transform's time. A transform that throws is not
        /// recorded.
        /// </summary>
        private object Run(string method, object[] p, Func<object> run)
        {
            if (transaction.Transforms.Count == 0)
            {
                // A team not created yet starts from no state; the server makes the empty one.
                transaction.StartState = gameState.IsEmpty() ? null : gameState.DeepCopy();
            }

            GameStateTransform transform = new GameStateTransform(method, apiParams, p);
            transform.SetTime(ServerTime.UtcNow);
            transform.prevTransformUID = gameState.transformStateUID;
            apiParams.time = transform.clientTime;
            gameState.transformStateUID = apiParams.time;

            apiParams.markDirtyDocs = true;
            object result;
            try
            {
                result = run();
            }
            finally
            {
                apiParams.markDirtyDocs = false;
            }

            transform.Sequence = ++gameState.sequence;
            transform.UpdateApiSnapshot(apiParams.dirtyDocs, apiParams.ids);
            transaction.Add(transform);
            return result;
        }

        /// <summary>
        /// Hands the transforms made since the last send to sender, with the documents they
        /// changed; when the sender gets no answer (valid false) they are kept for the next send.
        /// Queued while an earlier send waits for its answer: the transforms stay for the next
        /// send. Disabled when there is nothing to send.
        /// </summary>
        public SendResult SendTransaction(Action<TransactionData, Action<bool, JObject>> sender)
        {
            if (sender == null || transaction.Transforms.Count == 0)
            {
                return SendResult.Disabled;
            }
            if (IsConnected != null && !IsConnected())
            {
                return SendResult.NotConnected;
            }
            if (sendInProgress)
            {
                return SendResult.Queued;
            }

            transaction.TuningSignature = apiParams.tuningSignature;
            transaction.ResultState = GameStateData.GetStrippedDirtyGameState(gameState, apiParams);
            TransactionData sending = transaction.DeepCopy();
            TransactionData sent = transaction;
            HashSet<Document> sentDirtyDocs = new HashSet<Document>(apiParams.dirtyDocs, apiParams.dirtyDocs.Comparer);
            List<string> sentIds = new List<string>(apiParams.ids);

            transaction = new TransactionData(apiParams, SportsDataLibHash);
            apiParams.ids.Clear();
            apiParams.dirtyDocs.Clear();

            sendInProgress = true;
            sender(sending, (valid, response) =>
            {
                sendInProgress = false;
                if (!valid)
                {
                    // No answer: the sent transforms go back in front of those made since, so the next send carries them.
                    transaction.StartState = sent.StartState;
                    transaction.Transforms.InsertRange(0, sent.Transforms);
                    apiParams.dirtyDocs.UnionWith(sentDirtyDocs);
                    apiParams.ids.InsertRange(0, sentIds);
                }
            });
            return SendResult.SendOk;
        }
    }
#endif // NEWTONSOFT_JSON
}
