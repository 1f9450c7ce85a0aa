/*
 * Stores enough of a player to save it: id, slot, xp, skill, evolution snapshot, template id and
 * creation type. ToPlayerData rebuilds a full player through Fusion.CreateRebalancedPlayer from
 * template id, xp and snapshot, then copies slot, id and creation type. FromPlayerData reads these
 * fields back from an existing player.
 */
using System.ComponentModel;
using dortelor.tech;
using Newtonsoft.Json;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerTemplate
    {
        [JsonProperty]
        public string id;

        [JsonProperty, DefaultValue(TeamSlotType.None)]
        private TeamSlotType teamSlot;

        [JsonProperty, DefaultValue(0.0)]
        private double xp;

        [JsonProperty, DefaultValue(0.0)]
        private double skill;

        [JsonProperty]
        private Evolution.EvolutionSnapshot evolutionSnapshot;

        [JsonProperty]
        private string templateId;

        [JsonProperty, DefaultValue(PlayerCreationType.Default)]
        private PlayerCreationType creationType;

        public PlayerData ToPlayerData(ITuningData tuning)
        {
            PlayerData p = Fusion.CreateRebalancedPlayer(tuning, templateId, xp, evolutionSnapshot);
            p.teamSlot = teamSlot;
            p._id = id;
            p.creationType = creationType;
            return p;
        }

        public static PlayerTemplate FromPlayerData(PlayerData player)
        {
            // Skill is saved as the raw, unboosted value; event boosts are not part of the
            // template.
            return new PlayerTemplate
            {
                teamSlot = player.teamSlot,
                xp = player.xp,
                evolutionSnapshot = player.evolutionSnapshot,
                templateId = player.templateId,
                id = player._id,
                skill = player.GetRawSkillValue(),
                creationType = player.creationType
            };
        }
    }
}
