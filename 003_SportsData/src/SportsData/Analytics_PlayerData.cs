namespace SportsData
{
    /// <summary>
    /// A player card as written into the transaction log when it enters or leaves a team.
    /// </summary>
    public class Analytics_PlayerData
    {
        public string id;
        public string templateId;
        public string firstName;
        public string lastName;
        public PlayerRole role;
        public ItemRank rank;
        public double xp;
        public EvolutionState evolutionState;
        public PlayerCreationType creationType;

        public Analytics_PlayerData(PlayerData player)
        {
            id = player._id;
            templateId = player.templateId;
            firstName = player.firstName;
            lastName = player.lastName;
            role = player.role;
            rank = player.rank;
            xp = player.xp;
            evolutionState = player.evolutionState;
            creationType = player.creationType;
        }
    }
}
