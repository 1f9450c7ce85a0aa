/*
 * Creates boost items from the boost database in the tuning data. The inventory variant also adds
 * the new boost to the game state, and GetBoostFromDB passes null in place of ApiParams.
 */
namespace SportsData
{
    public static class BoostInfo
    {
        public static BoostData CreateBoostFromDB(ApiParams apiParams, string id)
        {
            BoostData data = apiParams.tuning.boostdb.CreateBoostInstance(apiParams, id);
            return data;
        }

        public static BoostData CreateBoostFromDBForInventory(ApiParams apiParams, GameStateData state, string id)
        {
            BoostData boost = CreateBoostFromDB(apiParams, id);
            state.AddTransformBoostDataToInventory(apiParams, boost);
            return boost;
        }

        /// <summary>
        /// Unlike CreateBoostFromDB, this needs no ApiParams or loaded tuning, only the database
        /// itself.
        /// </summary>
        public static BoostData GetBoostFromDB(BoostDatabase boostdb, string boostId)
        {
            BoostData data = boostdb.CreateBoostInstance(null, boostId);
            return data;
        }

    }
}
