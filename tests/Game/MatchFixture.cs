using System;
using dalnevex.soccer;
using SportsData;
using UnityEngine;

namespace Tests.Game
{
    /// <summary>
    /// A booted game for one match test, and the match played on it from the game's screens
    /// (MatchPlay, as the example plays it). Dispose drops the match's scenes (the match flow takes the interactivity and stadium with
    /// it) and models, and stops the server.
    /// </summary>
    public sealed class MatchFixture : IDisposable
    {
        public readonly GameBoot Boot = new GameBoot();
        public readonly MatchPlay Match = new MatchPlay();

        public static GameStateManager Game
        {
            get { return Manager<GameStateManager>.Instance; }
        }

        public static GameStateProxy User
        {
            get { return Game.GetGameStateProxy(); }
        }

        public static int Energy()
        {
            return User.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(Game.tuning, DateTime.UtcNow.Ticks).energyLevel;
        }

        /// <summary>
        /// Presses Play through to card select, which deals the cards, and confirms them.
        /// </summary>
        public MatchFixture Start()
        {
            Assert(Match.Prepare());
            Match.Start();
            return this;
        }

        static void Assert(bool condition)
        {
            Xunit.Assert.True(condition);
        }

        public void Dispose()
        {
            foreach (string root in new[] { "MatchFlow", "MatchFlowPreloadedModels" })
            {
                GameObject go = GameObject.Find(root);
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }
            Time.timeScale = 1f;
            GameBoot.Step(2);
            Boot.Dispose();
        }
    }
}
