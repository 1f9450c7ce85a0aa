/*
 * These tests cover match preparation and matchmaking. They check that Prepare loads the scenes,
 * assigns the teams, charges energy, writes the match input and preloads one inactive model per
 * lineup player. Without energy, Prepare fails and the store opens on its energy tab. The
 * matchmaking tests show the server matchmaker falling back to a local opponent when it is alone,
 * and finding another stored team when there is one. Rating sums lineup skills to show that local
 * opponents get stronger with difficulty.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class MatchPrepareTests
    {
        [Fact]
        public void PrepareLoadsTheScenesSetsTheTeamsChargesEnergyAndLoadsTheModels()
        {
            using (MatchFixture f = new MatchFixture())
            {
                // Read before Prepare, so the drop of one below shows what Prepare itself charges.
                int energy = MatchFixture.Energy();
                Assert.True(f.Match.Prepare());

                MatchFlowBehaviour flow = MatchFlowBehaviour.Instance;
                Assert.NotNull(MatchFlowBehaviour.StadiumRootObject);
                // The interactivity manager stays inactive until the match is started.
                Assert.False(flow.GetIsInteractivityMgrActive());
                Assert.Equal(MatchFixture.Game.GetLocalTeamId(), flow.GetTeam(TeamType.User).userTeam._id);
                Assert.Same(MatchFixture.Game.GetGameStateProxy(TeamType.Opponent), flow.GetTeam(TeamType.Opponent));
                Assert.NotNull(MatchFixture.User.GetDocument<OpponentTeamState>());
                Assert.Equal(GameType.QUICK_MATCH, MatchFixture.User.GetDocument<MatchInputData>().gameType);
                Assert.Equal(energy - 1, MatchFixture.Energy());

                // One model a lineup player of both teams, waiting inactive.
                Transform models = GameObject.Find("MatchFlowPreloadedModels").transform;
                Assert.Equal(14, models.childCount);
                Assert.False(models.GetChild(0).gameObject.activeSelf);
                // Releasing the characters removes the preload root after a frame. All 14 models,
                // inactive ones included, are then counted under the
                // CharacterModelManagerBehaviour.
                flow.ReleaseCharacters();
                GameBoot.Step();
                Assert.Null(GameObject.Find("MatchFlowPreloadedModels"));
                Assert.Equal(14, Object.FindObjectOfType<CharacterModelManagerBehaviour>().transform.GetComponentsInChildren<CharacterModel>(true).Length);
            }
        }

        [Fact]
        public void WithoutEnergyNoMatchInputIsMadeAndTheEnergyStoreOpens()
        {
            using (MatchFixture f = new MatchFixture())
            {
                MatchFixture.Game.DoTransform(TransformApi.__DebugClearEnergy);
                // Prepare reports false and writes no match input when energy is empty.
                Assert.False(f.Match.Prepare());
                Assert.Null(MatchFixture.User.GetDocument<MatchInputData>());
                // Card select opens the energy store instead.
                Assert.Equal(StoreIAPTabType.Energy, ScreenManager.Instance.GetScreen<UIScreen_Store>().GetCachedModel<UIScreen_Store.SetupParams>().TabType);
            }
        }

        [Fact]
        public void TheServersMatchmakerFindsAnotherTeamElseTheGameMakesOne()
        {
            using (MatchFixture f = new MatchFixture())
            {
                // Alone on the server: a local opponent of a random difficulty.
                IMatchmaker alone = ServerMatchmaker.Start(MatchFixture.Game.GetLocalTeamId(), 1, GameType.QUICK_MATCH, null);
                // The matchmaker's IsComplete method is passed straight to StepUntil as the
                // condition.
                Assert.True(GameBoot.StepUntil(alone.IsComplete));
                Assert.Equal(7, alone.GetMatches()[0].GetDocument<TeamData>().lineup.players.Count);

                // A second install's team finds the first one on the server, and plays it.
                string first = MatchFixture.Game.GetLocalTeamId();
                Host.ClearPlayerPrefs();
                GameHost.LoadBootScene();
                Assert.True(GameBoot.StepUntil(() => GameHost.BootComplete));
                Assert.True(f.Match.Prepare());
                Assert.Equal(first, MatchFlowBehaviour.Instance.GetTeam(TeamType.Opponent).userTeam._id);
            }
        }

        [Fact]
        public void LocalOpponentsFollowTheirDifficulty()
        {
            using (MatchFixture f = new MatchFixture())
            {
                LocalMatchmaker matchmaker = new LocalMatchmaker(new[] { "Beginner", "Pro" });
                // The local matchmaker is complete at once, with no frames stepped.
                Assert.True(matchmaker.IsComplete());
                int[] ratings = matchmaker.GetMatches().Select(Rating).ToArray();
                Assert.True(ratings[0] < ratings[1]);
            }
        }

        static int Rating(GameStateData team)
        {
            GameStateProxy proxy = new GameStateProxy(team, new ApiParams());
            // The lineup's player list indexes the players collection, and the skill values of
            // those players are summed.
            return proxy.players[proxy.userTeam.lineup.players].Sum(p => p.GetSkillValue());
        }
    }
}
