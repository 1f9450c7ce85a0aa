/*
 * Checks new-team setup and the team appearance transforms through SportsDataFixture. The created
 * team has seven lineup players in slot order, shares its id with the game state, and starts with
 * fixed balances and energy. Name, texture and palette each change through their own transform.
 */
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs1TeamTests
    {
        [Fact]
        public void CreateNewTeamGivesSevenPlayersStartingCurrencyAndFullEnergy()
        {
            var f = new SportsDataFixture();
            TeamData team = f.Proxy.userTeam;
            Assert.Equal(7, team.lineup.players.Count);
            Assert.Equal(f.State._id, team._id);
            var players = f.Proxy.players[team.lineup.players];
            // The i-th lineup player sits in TeamSlotType i, so lineup order matches slot order 0
            // to 6.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => (TeamSlotType)i), players.Select(p => p.teamSlot));
            Assert.Equal(1000, f.Balance(CurrencyType.Standard));
            Assert.Equal(50, f.Balance(CurrencyType.Premium));
            long t = SportsDataFixture.Start.Ticks;
            Assert.True(f.Proxy.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(f.Params.tuning, t).IsLevelFull());
            // Game energy starts full, while event energy starts at 5.
            Assert.Equal(5, f.Proxy.user.GetEnergyByType(EnergyType.EventEnergy).GetCurrentEnergyData(f.Params.tuning, t).energyLevel);
        }
    
        [Fact]
        public void UpdateTeamNameTextureAndPaletteChangeTheTeam()
        {
            var f = new SportsDataFixture();
            f.Do(TransformApi.UpdateTeamName, new TransformApi.UpdateTeamNameParams("River Hawks"));
            f.Do(TransformApi.UpdateTeamTexture, new TransformApi.UpdateTeamTextureParams("tex_hoops"));
            f.Do(TransformApi.UpdateTeamPalette, new TransformApi.UpdateTeamPaletteParams("pal_green"));
            TeamData team = f.Proxy.userTeam;
            Assert.Equal(("River Hawks", "tex_hoops", "pal_green"), (team.name, team.textureId, team.paletteId));
        }
}
}
