/*
 * Covers three parts of team and character presentation. First, the texture database and the
 * jersey texture combined from its layers. Second, random character parts attached to sockets and
 * their save/load round trip. Third, the TeamTemplate that carries a team's state as JSON and is
 * rebuilt either as a game state or as a difficulty-scaled opponent. The texture and character
 * tests read tuning loaded outside any fixture, while the template test works on its own fixture.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Team textures, character parts and the team template an opponent is sent as.
    /// </summary>
    public class Jobs1CharacterTests
    {
        [Fact]
        public void ANewTeamsTextureIsCombinedFromTheShippedLayersInItsPalettesColours()
        {
            TextureDBData texturedb = SportsDataFixture.Tuning.texturedb;
            Assert.Equal(new[] { "tex_hoops", "tex_plain", "tex_stripes" }, texturedb.textureIdList);
            // A texture id and a palette id resolve to named mergeable layers; the plain pattern's
            // primary layer names its source image.
            Assert.Equal("team/plain", texturedb.GetTeamTexture("tex_plain", "pal_red").textures["jerseys_0"].primary.texture);

            TeamData team = new SportsDataFixture().Proxy.userTeam;
            TeamMergeableTexture palette = texturedb.GetTeamTexture(team.textureId, team.paletteId).textures["jerseys_0"];
            Texture2D texture = TeamTextureWrangler.getTemporaryTeamTexture(team.textureId, team.paletteId, texturedb);
            Assert.Equal((1024, 1024), (texture.width, texture.height));
            // The back layer covers the whole jersey in the palette's first colour; the pattern layer
            // (a collar, stripes or hoops) is drawn over it in the second.
            Color32[] expected = { ImageCombiner.ToUnityColor(palette.back.color), ImageCombiner.ToUnityColor(palette.primary.color) };
            // Comparing the distinct pixels as a set checks that both colours appear and no other
            // does, without depending on where the pattern lies.
            Assert.True(new HashSet<Color32>(texture.GetPixels32()).SetEquals(expected));
            // A second request with the same ids returns the cached texture object rather than a
            // new one.
            Assert.Same(texture, TeamTextureWrangler.getTemporaryTeamTexture(team.textureId, team.paletteId, texturedb));
            // Clears the temporary cache that the calls above filled, so the texture is not kept
            // after the test.
            TeamTextureWrangler.deleteTexture(TeamTextureWrangler.CachedTextureGroup.TEMPORARY_TEXTURE);
        }

        [Fact]
        public void CharacterPartsArePickedForSocketsAndSurviveSaveAndLoad()
        {
            // Only LazyTuningData reads this section.
            ITuningData lazy = new LazyTuningData();
            lazy.Load(GameHost.TuningFolder());
            CharacterGenerator generator = lazy.charactergenerator;
            CombinedCharacterData character = generator.character.Clone();
            // A fixed seed makes the chosen parts the same on every run.
            var random = new dortelor.tech.hhRandom(5);
            foreach (CharacterSocket socket in character.sockets.Values)
            {
                string part = generator.wrangler.getRandomPartIdForSocket(socket, ItemRank.Gold, SkinColour.All, PlayerRole.QB, random);
                // Each chosen part comes from the list keyed by the socket's combined id.
                Assert.Contains(part, generator.wrangler.partLists[socket.socketId.combinedId()]);
                socket.Attach(part);
            }
            character.Rank = ItemRank.Gold;
            character.Role = PlayerRole.QB;

            // Loading is given the generator's textures and wrangler to resolve the saved part
            // ids.
            CombinedCharacterData loaded = CombinedCharacterData.Load(character.Save(), generator.textures, generator.wrangler);
            Assert.Equal(character.ToString(), loaded.ToString());
            Assert.Equal(2, loaded.CountIdenticalParts(character));
            Assert.Equal((ItemRank.Gold, PlayerRole.QB), (loaded.Rank, loaded.Role));
            // Loaded sockets point back to the loaded character, not to the one that was saved.
            Assert.Same(loaded, loaded.GetSocket("helmet").character);
        }

        [Fact]
        public void TeamTemplateRebuildsTrainedAndEvolvedPlayersAndOpponentStateScalesThem()
        {
            var f = new SportsDataFixture();
            PlayerData qb = f.Proxy.players[f.Proxy.userTeam.lineup.players[0]];
            PlayerData rb = f.Proxy.players[f.Proxy.userTeam.lineup.players[1]];
            // The first card copies the QB's template so it can serve as evolve fodder; the bronze
            // WR feeds the RB's training.
            List<PlayerData> cards = f.Do(TransformApi.__DebugCreatePlayersList, new TransformApi.__DebugDebugCreatePlayersParams { _templateIDs = new List<string> { qb.templateId, "bronze_wr_1" } });
            f.Do(TransformApi.Evolve, new TransformApi.EvoParams { basePlayerID = qb._id, fodderPlayerID = cards[0]._id });
            f.Do(TransformApi.Fuse, new TransformApi.FuseParams { basePlayerID = rb._id, fodderPlayerIDs = new List<string> { cards[1]._id } });
            f.Do(TransformApi.UpdateTeamName, new TransformApi.UpdateTeamNameParams("Template Team"));

            // Serialising and deserialising before rebuilding checks that the template survives a
            // JSON round trip.
            string sent = JsonConvert.SerializeObject(TeamTemplate.FromGameState(f.State));
            TeamTemplate template = JsonConvert.DeserializeObject<TeamTemplate>(sent);
            GameStateData rebuilt = template.ToGameStateData(f.Params.tuning, null);
            TeamData team = rebuilt.GetDocument<TeamData>();
            // The rebuilt team keeps the new name and takes the game state's id as its own id.
            Assert.Equal(("Template Team", f.State._id), (team.name, team._id));
            Assert.Equal(f.Proxy.userTeam.lineup.players, team.lineup.players);
            foreach (PlayerData original in f.Proxy.players[f.Proxy.userTeam.lineup.players])
            {
                PlayerData copy = rebuilt.GetTransformPlayerData(null, original._id);
                Assert.Equal((original.templateId, original.teamSlot, original.evolutionState), (copy.templateId, copy.teamSlot, copy.evolutionState));
                // Skills are compared to 6 decimal places, since the evolved and trained values
                // are rebuilt from the template rather than copied.
                Assert.Equal(original.GetRawSkillValue(), copy.GetRawSkillValue(), 6);
            }

            OpponentTeamState opponent = OpponentTeamState.Create(f.Params.tuning, template);
            opponent.SetDifficultyData(new RandomTeamDists { RatingScale = 1.5 });
            GameStateData scaled = opponent.ToGameStateData(f.Params.tuning);
            // RatingScale multiplies raw skill: an RB at 40 would come back at 60 with a scale of
            // 1.5.
            Assert.Equal(rb.GetRawSkillValue() * 1.5, scaled.GetTransformPlayerData(null, rb._id).GetRawSkillValue(), 6);
        }
    }
}
