// The start: plays the Unity engine's part for the game's code in a plain console process. It
// starts the game server's stand-in, loads the boot scene (the game's own boot, ManagerBehaviour and
// MainBootstrap, registers the install, loads the tuning and creates the team), steps frames and
// prints what happened; then it opens the store and buys a card pack, and plays a match started by
// pressing Play.
// "sportsdata" runs the rules library on its own.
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

            // The store, opened by the game's ScreenManager; a card pack bought with the game's
            // currency by pressing the pack's button.
            GameHost.StepUntil(() => !ScreenManager.Instance.IsInTransition);
            ScreenManager.Instance.GoToStore(StoreIAPTabType.CardPacks);
            GameHost.StepUntilShown(Scenes.Store);
            JoinedCardPack pack = ScreenManager.Instance.GetScreen<UIScreen_Store>().GetComponentInChildren<JoinedCardPack>();
            GameStateProxy team = game.GetGameStateProxy();
            var players = team.userTeam.inventory.players.ToList();
            var boosts = team.userTeam.inventory.boosts.ToList();
            pack.GetComponentsInChildren<UnityEngine.UI.Button>().First().onClick.Invoke();
            GameHost.StepUntilShown(Scenes.GeneralRewards);
            Console.WriteLine("store: bought a card pack, now on the " + ScreenManager.Instance.CurrentScreen + " screen; cards received:");
            foreach (string id in team.userTeam.inventory.players.Except(players))
            {
                PlayerData card = team.players[id];
                Console.WriteLine("  player " + card.firstName + " " + card.lastName + ", " + card.rank + " " + card.role + ", skill " + card.GetSkillValue());
            }
            foreach (string id in team.userTeam.inventory.boosts.Except(boosts))
            {
                BoostData card = team.boosts[id];
                Console.WriteLine("  boost " + card.TemplateId + ", " + card.ItemRank);
            }
            Console.WriteLine("new balances: " + string.Join(", ", team.user.currency.balance.Select(kv => kv.Key + "=" + kv.Value)));

            // A match, started from the game's screens: back home from the rewards, Play on the home
            // screen and on the pre-match screen (the opponent from the server's matchmaker), the
            // cards dealt on card select and confirmed; the moments played through the mini-games
            // with scripted input (MatchPlay).
            ScreenManager.Instance.OnSceneChange += scene => Console.WriteLine("screen: " + scene);
            MatchPlay.Press("Root_GeneralRewards/Continue");
            GameHost.StepUntilShown(Scenes.Store);
            MatchPlay.Press("Root_TopMenu/Back");
            MatchPlay match = new MatchPlay();
            if (match.PlayMatch())
            {
                int score, opponentScore;
                MatchFlowBehaviour.Instance.GetScores(out score, out opponentScore);
                MatchResultData played = team.GetDocument<MatchResultData>();
                Console.WriteLine("match against " + MatchFlowBehaviour.Instance.GetTeam(TeamType.Opponent).userTeam.name + ": " + string.Join(", ", played.MomentState.Select((won, i) => match.MomentStates[i].Moment + (won ? " made" : " missed"))));
                Console.WriteLine("score " + score + " - " + opponentScore + ", " + MatchFlowBehaviour.Instance.GetMatchResult() + "; record " + team.userTeam.record);
                GameHost.StepUntil(() => host.Server.GetTeamState(game.GetLocalTeamId()).SelectToken("team.record.GamesPlayed") != null);
                Console.WriteLine("the server's record of the team: " + host.Server.GetTeamState(game.GetLocalTeamId()).SelectToken("team.record").ToString(Newtonsoft.Json.Formatting.None));
            }
            else
            {
                Console.WriteLine("the match did not play to its end");
            }
        }
        Debug.Dispose();
    }
}
