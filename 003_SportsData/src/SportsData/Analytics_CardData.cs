namespace SportsData
{
    /// <summary>
    /// A player or boost card as written into an economy event (fusion, evolution, card packs).
    /// </summary>
    public class Analytics_CardData
    {
        public string id;
        public string templateId;
        public InventoryItemType type;
        public ItemRank rank;
        public double xp;

        public Analytics_CardData(PlayerData player)
        {
            id = player._id;
            templateId = player.templateId;
            type = player.inventoryItemType;
            rank = player.rank;
            xp = player.xp;
        }

        public Analytics_CardData(BoostData boost)
        {
            id = boost._id;
            templateId = boost.TemplateId;
            type = boost.inventoryItemType;
            rank = boost.ItemRank;
            xp = boost.XP;
        }
    }
}
