using System;

namespace SportsData
{
    /// <summary>
    /// Raised by GameStateData when a player or boost card enters or leaves a team's inventory,
    /// with the id of the team whose state changed.
    /// </summary>
    public static class GameStateEvents
    {
        public static Action<string, PlayerData> OnPlayerAdded;
        public static Action<string, PlayerData> OnPlayerRemoved;
        public static Action<string, BoostData> OnBoostAdded;
        public static Action<string, BoostData> OnBoostRemoved;
    }
}
