// The engine's and the server's part around the game: starts the server stand-in on the shipped
// tuning and points SkyConfig at it, registers the scene builders, loads the boot scene (whose
// ManagerBehaviour and MainBootstrap boot the game) and steps frames. Used by Program and the tests.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using dalnevex.soccer;
using UnityEngine;

public sealed class GameHost : IDisposable
{
    public readonly Sky.Server.SkyServer Server;

    /// <summary>
    /// Starts the server and loads the boot scene; the boot runs as frames are stepped. A fresh
    /// install forgets the install id and secret kept in PlayerPrefs.
    /// </summary>
    public GameHost(bool freshInstall = true)
    {
        Server = new Sky.Server.SkyServer(TuningFolder());
        SkyConfig.skyHost = Server.Start();
        if (freshInstall)
        {
            Host.ClearPlayerPrefs();
        }
        SceneBuilders.RegisterAll();
        LoadBootScene();
    }

    public static MainBootstrap Bootstrap
    {
        get { return UnityEngine.Object.FindObjectOfType<MainBootstrap>(); }
    }

    public static bool BootComplete
    {
        get { return Bootstrap != null && Bootstrap.BootComplete; }
    }

    /// <summary>
    /// Drops the boot scene of an earlier run and loads a new one.
    /// </summary>
    public static void LoadBootScene()
    {
        DropBootScene();
        Application.LoadLevel("Boot");
    }

    /// <summary>
    /// The boot scene is kept across loads (DontDestroyOnLoad); destroying it makes ManagerBehaviour
    /// tear its managers down.
    /// </summary>
    private static void DropBootScene()
    {
        foreach (ManagerBehaviour boot in UnityEngine.Object.FindObjectsOfType<ManagerBehaviour>())
        {
            UnityEngine.Object.DestroyImmediate(boot.transform.root.gameObject);
        }
    }

    /// <summary>
    /// One frame; the short sleep lets the server's replies arrive between frames.
    /// </summary>
    public static void Step(float deltaTime = 1f / 60f)
    {
        Host.Step(deltaTime);
        Thread.Sleep(1);
    }

    /// <summary>
    /// Steps frames until done holds or the time is up; false when it did not hold.
    /// </summary>
    public static bool StepUntil(Func<bool> done, double seconds = 30, float deltaTime = 1f / 60f)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Step(deltaTime);
        }
        return true;
    }

    /// <summary>
    /// Steps frames until the scene's screen is the current one and no transition runs.
    /// </summary>
    public static bool StepUntilShown(Scenes scene, double seconds = 30)
    {
        return StepUntil(() => ScreenManager.Instance.CurrentScreen == scene && !ScreenManager.Instance.IsInTransition, seconds);
    }

    public static string TuningFolder()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string folder = Path.Combine(dir.FullName, "003_SportsData", "tuning");
            if (Directory.Exists(folder))
            {
                return folder;
            }
        }
        throw new DirectoryNotFoundException("003_SportsData/tuning not found above " + AppContext.BaseDirectory);
    }

    /// <summary>
    /// Ends the game (drops the boot scene) and stops the server.
    /// </summary>
    public void Dispose()
    {
        DropBootScene();
        Server.Stop();
    }
}
