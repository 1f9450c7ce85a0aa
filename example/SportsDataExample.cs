// The rules library (SportsData) used on its own, as the game's GameStateManager uses it: load the
// shipped tuning, make a new team and buy a card pack through TransformApi, then print the cards.
// Run: dotnet run --project example -- sportsdata
using System;
using SportsData;

public static class SportsDataExample
{
    public static void Run()
    {
        TuningData tuning = new TuningData();
        tuning.Load(GameHost.TuningFolder(), new TuningDBDocInfo());

        // One player's state; every change to it is a transform run through the TransformManager,
        // which records it for the game server.
        GameStateData state = GameStateData.CreateEmpty();
        ApiParams apiParams = new ApiParams();
        apiParams.tuning = tuning;
        TransformManager transforms = new TransformManager(state, apiParams);
        GameStateProxy team = new GameStateProxy(state, apiParams);

        transforms.DoTransform(TransformApi.CreateNewTeam, new TransformApi.CreateNewTeamParams());
        Console.WriteLine("New team '" + team.userTeam.name + "': " + team.userTeam.lineup.players.Count + " players, "
            + team.user.currency.balance[CurrencyType.Standard] + " standard currency");

        var pack = new TransformApi.PurchaseCardPackParams { cardPackType = "pack_basic" };
        InventoryItemList cards = transforms.DoTransformWithResult(TransformApi.PurchaseCardPack, pack);
        Console.WriteLine("Bought " + pack.cardPackType + ", " + team.user.currency.balance[CurrencyType.Standard] + " standard currency left:");
        foreach (InventoryItemData card in cards.GetAll<InventoryItemData>())
        {
            PlayerData player = card as PlayerData;
            BoostData boost = card as BoostData;
            CurrencyItemData currency = card as CurrencyItemData;
            if (player != null)
                Console.WriteLine("  player " + player.firstName + " " + player.lastName + ", " + player.rank + " " + player.role);
            else if (boost != null)
                Console.WriteLine("  boost " + boost.TemplateId + ", " + boost.XP + " xp");
            else if (currency != null)
                Console.WriteLine("  " + currency._amount + " " + currency._ctype + " currency");
        }
    }
}
