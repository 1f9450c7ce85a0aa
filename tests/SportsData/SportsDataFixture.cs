using System;
using dortelor.tech;
using SportsData;

namespace Tests
{
    /// <summary>
    /// A player's game state as the game sets it up (GameStateManager.SetGameState): an empty
    /// state, ApiParams with the shipped tuning and a seeded generator, a TransformManager over
    /// both, and a new team made by TransformApi.CreateNewTeam through it. The tuning is loaded
    /// once. Transforms run at ServerTime; Start is the frozen time the team is made at.
    /// </summary>
    public class SportsDataFixture
    {
        public static readonly DateTime Start = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);

        private static TuningData tuning;

        public static ITuningData Tuning
        {
            get
            {
                if (tuning == null)
                {
                    TuningData loaded = new TuningData();
                    if (!loaded.Load(GameHost.TuningFolder(), new TuningDBDocInfo()))
                    {
                        throw new InvalidOperationException("the shipped tuning did not load");
                    }
                    tuning = loaded;
                }
                return tuning;
            }
        }

        public readonly GameStateData State;
        public readonly ApiParams Params;
        public readonly TransformManager Manager;
        public readonly GameStateProxy Proxy;

        /// <summary>
        /// A fresh new team; the same seed makes the same team.
        /// </summary>
        public SportsDataFixture(int seed = 1, bool createTeam = true)
        {
            State = GameStateData.CreateEmpty();
            Params = new ApiParams();
            Params.tuning = Tuning;
            Params.r = new dortelor.tech.hhRandom(seed);
            Manager = new TransformManager(State, Params);
            Proxy = new GameStateProxy(State, Params);
            if (createTeam)
            {
                At(Start, () => Manager.DoTransform(TransformApi.CreateNewTeam, new TransformApi.CreateNewTeamParams()));
            }
        }

        /// <summary>
        /// Runs work with ServerTime frozen at time, so the transforms it runs take that time.
        /// </summary>
        public static void At(DateTime time, Action work)
        {
            using (new ServerTime.FreezeGun(time))
            {
                work();
            }
        }

        public static R At<R>(DateTime time, Func<R> work)
        {
            using (new ServerTime.FreezeGun(time))
            {
                return work();
            }
        }

        public void Do(Action<ApiParams, GameStateData> transform)
        {
            Manager.DoTransform(transform);
        }

        public void Do<P>(Action<ApiParams, GameStateData, P> transform, P p) where P : TransformApi.IParams
        {
            Manager.DoTransform(transform, p);
        }

        public R Do<R>(Func<ApiParams, GameStateData, R> transform)
        {
            return Manager.DoTransformWithResult(transform);
        }

        public R Do<R, P>(Func<ApiParams, GameStateData, P, R> transform, P p) where P : TransformApi.IParams
        {
            return Manager.DoTransformWithResult(transform, p);
        }

        public int Balance(CurrencyType type)
        {
            return Proxy.user.currency.balance.get(type, 0);
        }
    }
}
