/*
 * Converts between a saved team and a game state. ToGameStateData starts from an empty game state
 * and adds a copy of any match-flow context. It then creates team data from the stored name,
 * palette, texture, id and record, and adds each player rebuilt from its template to the lineup in
 * list order. FromGameState goes the other way, reading the team document and its lineup into a
 * new template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;

using Newtonsoft.Json;

namespace SportsData
{
    public class TeamTemplate
    {
        [JsonProperty]
        private string paletteId;

        [JsonProperty]
        private string textureId;

        [JsonProperty]
        private string _id;

        [JsonProperty]
        private string name;

        [JsonProperty]
        private SeasonRecord record = new SeasonRecord();

        [JsonProperty]
        private List<PlayerTemplate> lineup_list;
        
        /**
         *  Creates a new template object for serialization
         */
        public TeamTemplate()
        {

        }

        private TeamData CreateTeamData()
        {
            var team = TeamData.Create();
            team.name = name;
            // Templates store no short name, so every built team gets "N/A".
            team.shortName = "N/A";
            team.paletteId = paletteId;
            team.textureId = textureId;
            team._id = _id;
            team.record = record;

            return team;
        }

        public GameStateData ToGameStateData(ITuningData tuning, MatchFlowContext matchFlowContext)
        {
            GameStateData ret = GameStateData.CreateEmpty();

            if (matchFlowContext != null)
            {
                // Copied so the game state does not share the caller's context object.
                matchFlowContext = DeepCopy.Copy(matchFlowContext);
                ret.SetDocument(null, matchFlowContext);
            }

            var team = CreateTeamData();
            ret._id = team._id;
            ret.SetDocument(null, team);

            foreach (var player_template in lineup_list)
            {
                PlayerData player = player_template.ToPlayerData(tuning);
                player._id = player_template.id;
                // Each player gets a fresh ApiParams with only tuning set.
                ApiParams apiParams = new ApiParams();
                apiParams.tuning = tuning;
                ret.AddTransformPlayerDataToLineup(apiParams, player);
            }

            return ret;
        }

        public static TeamTemplate FromGameState(GameStateData gs)
        {
            var team = gs.GetDocument<TeamData>(null);

            TeamTemplate template = new TeamTemplate();
            template._id = team._id;
            template.name = team.name;
            template.paletteId = team.paletteId;
            template.textureId = team.textureId;
            template._id = team._id;
            template.record = team.record;
            // Capacity matches the lineup, and players are read from gs.players by lineup id, so
            // lineup order carries into the template.
            template.lineup_list = new List<PlayerTemplate>(team.lineup.players.Count);
            foreach (var pid in team.lineup.players)
            {
                PlayerData player_data = gs.players[pid];
                var player_template = PlayerTemplate.FromPlayerData(player_data);
                template.lineup_list.Add(player_template);
            }

            return template;
        }
    }
}
