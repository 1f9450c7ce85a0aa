using System;
using dalnevex.soccer;
using Sky.Server;
using UnityEngine;

namespace Tests.Game
{
    /// <summary>
    /// The game booted as the example boots it (GameHost: the server stand-in on the shipped tuning,
    /// SkyConfig pointed at it, the scene builders of example/Scenes registered, the boot scene
    /// loaded), with frames stepped until MainBootstrap has finished. Use it per test, or once per
    /// class as an xunit class fixture; Dispose stops the server.
    /// </summary>
    public sealed class GameBoot : IDisposable
    {
        public readonly GameHost Host;

        public GameBoot() : this(true, true)
        {
        }

        /// <summary>
        /// freshInstall forgets the install kept in PlayerPrefs; waitForBoot steps until the boot is complete.
        /// </summary>
        public GameBoot(bool freshInstall, bool waitForBoot = true)
        {
            Host = new GameHost(freshInstall);
            if (waitForBoot && !StepUntil(() => GameHost.BootComplete))
            {
                throw new TimeoutException("the game did not finish booting");
            }
        }

        public SkyServer Server
        {
            get { return Host.Server; }
        }

        public GameStateManager Game
        {
            get { return Manager<GameStateManager>.Instance; }
        }

        /// <summary>
        /// Steps frames until done holds; false when it did not within the time.
        /// </summary>
        public static bool StepUntil(Func<bool> done, double seconds = 30, float deltaTime = 1f / 60f)
        {
            return GameHost.StepUntil(done, seconds, deltaTime);
        }

        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                GameHost.Step(deltaTime);
            }
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
