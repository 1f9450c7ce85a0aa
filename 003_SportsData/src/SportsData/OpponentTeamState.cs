/*
 * Wraps a team template as a serializable opponent. It builds the opponent's game state on demand
 * and caches it. When difficulty data is set, every player's raw skill is scaled by its
 * RatingScale. Create records the unscaled lineup skills in order, and SetDifficultyData drops the
 * cache so the next build applies the new scale.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class OpponentTeamState : Document
    {
        [JsonProperty]
        TeamTemplate team;

        [JsonProperty]
        JArray skillVerification;

        [JsonProperty]
        RandomTeamDists DifficultyData;

        /// <summary>
        /// Not marked JsonProperty, so a loaded state rebuilds it on the first ToGameStateData
        /// call.
        /// </summary>
        GameStateData cachedGameStateData;

        public OpponentTeamState()
        {

        }

        public void SetDifficultyData(RandomTeamDists diff)
        {
            if (DifficultyData != diff)
            {
                DifficultyData = diff;
                cachedGameStateData = null;
            }
        }

        public static OpponentTeamState Create(ITuningData tuning, TeamTemplate team)
        {
            var ret = new OpponentTeamState();
            ret.team = team;
            // DifficultyData is still null here, so the recorded skills are unscaled; this call
            // also fills the cache.
            GameStateData gs = ret.ToGameStateData(tuning);
            TeamData td = gs.GetDocument<TeamData>(null);
            ret.skillVerification = new JArray();
            foreach (var pid in td.lineup.players)
            {
                PlayerData pdata = gs.players[pid];
                ret.skillVerification.Add(pdata.GetRawSkillValue());
            }

            return ret;
        }

        public GameStateData ToGameStateData(ITuningData tuning)
        {
            if (cachedGameStateData == null)
            {
                cachedGameStateData = team.ToGameStateData(tuning, null);
                if (DifficultyData != null)
                {
                    foreach (var player in cachedGameStateData.players)
                    {
                        // Example: a raw skill of 20 with RatingScale 1.5 becomes 30.
                        player.Value.SetRawSkillValue(player.Value.GetRawSkillValue() * DifficultyData.RatingScale);
                    }
                }
            }
            return cachedGameStateData;
        }
    }
}
