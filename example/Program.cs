// The start: plays the Unity engine's part for the game's code in a plain console process. It
// starts the game server's stand-in, loads the boot scene (the game's own boot, ManagerBehaviour and
// MainBootstrap, registers the install, loads the tuning and creates the team), steps frames and
// prints what happened. "sportsdata" runs the rules library on its own.
using System;
using System.Linq;
using dalnevex.soccer;
using PelveVio;
using Sky;
using SportsData;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Debug.Initialize(Debug.Platform.Editor, new BasicFormatter(), new BasicFilter(), new BasicFormatter(), "Example", true);
        if (args.Length > 0 && args[0] == "sportsdata")
        {
            SportsDataExample.Run();
            Debug.Dispose();
            return;
        }

        using (GameHost host = new GameHost())
        {
            if (!GameHost.StepUntil(() => GameHost.BootComplete))
            {
                Console.WriteLine("the boot did not complete");
                return;
            }
            GameStateManager game = Manager<GameStateManager>.Instance;
            Console.WriteLine("install id: " + SkyClient.installationID);
            Console.WriteLine("tuning sections loaded: " + TuningDBDocInfo.sections.Keys.Count(k => TuningCache.Instance.tuningDBDocInfo.GetDocInfo(k) != null));
            UserData user = game.GetGameStateProxy().user;
            Console.WriteLine("new team: " + game.GetLocalTeamId() + ", balances " + string.Join(", ", user.currency.balance.Select(kv => kv.Key + "=" + kv.Value)));

            bool answered = false;
            bool valid = false;
            int error = -1;
            game.DoTransform(TransformApi.IncrementGamesCount);
            game.SendCurrentTransactionToServer("Example", true, (e, v, id) => { answered = true; error = e; valid = v; });
            GameHost.StepUntil(() => answered);
            Console.WriteLine("transaction verdict: " + (answered ? (valid ? "valid" : "invalid") + " (error " + error + ")" : "no answer"));
        }
        Debug.Dispose();
    }
}
