/*
 * Builds fake game states for tests from tuning that is loaded from disk on first use. Each proxy
 * request creates a fresh empty game state and fills a seven-player lineup from the player
 * database, with the home team named "Debug" at rank E and the away team "Debug2" at rank F. Team
 * lookups build a new home proxy on every call, so nothing is cached between calls.
 */
using SportsData;

public class TestGameStateManager : IGameStateManager {

    static readonly string ClientPath = "../../../../../Sky/dev/dalnevex3d/dev/games/bbfootball/tuning/";

    private ITuningData _tuning;

    public ITuningData tuning
    {
        get
        {
            if (_tuning == null) {
                _tuning = new LazyTuningData();
                _tuning.Load(ClientPath);
            }
            return _tuning;
        }
        // Assignments are discarded, so the lazily loaded tuning is always the one returned.
        set { }
    }

    public GameStateProxy GetGameStateProxy(SportsData.TeamType t)
    {
        return CreateGameStateProxy(t, tuning);
    }

    internal static GameStateProxy CreateGameStateProxy(SportsData.TeamType t, ITuningData tuning)
    {
        GameStateProxy proxy = null;
        ApiParams apiParams = new ApiParams();
        apiParams .tuning = tuning;
        apiParams.markDirtyDocs = false;
        // Both flags are off for these test documents; CreateTeamProxy passes the same params on
        // to each player instance and to the proxy.
        apiParams.consumeIds = false;

        GameStateData gameStateData = GameStateData.CreateEmpty();
        gameStateData.InitTestDocs(string.Empty);
        // The two arrays are paired by index and each holds seven entries, matching the loop in
        // CreateTeamProxy; index 3, for example, puts a GoalKeeper in the Goal slot.
        PlayerRole[] defaultRoles = new PlayerRole[] { PlayerRole.Forward, PlayerRole.Winger, PlayerRole.Striker, PlayerRole.GoalKeeper, PlayerRole.Defender, PlayerRole.Middle, PlayerRole.Striker  };
        TeamSlotType[] defaultSlots = new TeamSlotType[] { TeamSlotType.Substitute, TeamSlotType.LeftFront, TeamSlotType.RightFront, TeamSlotType.Goal, TeamSlotType.Left, TeamSlotType.Right, TeamSlotType.Center };
        // Any other team type leaves proxy null, and null is returned.
        switch (t)
        {
            case TeamType.AwayTeam:
                proxy = CreateTeamProxy("Debug2", ItemRank.F, gameStateData, apiParams, defaultSlots, defaultRoles);
                break;
            case TeamType.HomeTeam:
                proxy = CreateTeamProxy("Debug", ItemRank.E, gameStateData, apiParams, defaultSlots, defaultRoles);
                break;
        }
        return proxy;
    }

    private static GameStateProxy CreateTeamProxy(string teamId, ItemRank playersRank, GameStateData gameData, ApiParams apiParams,
                                                  TeamSlotType[] slots, PlayerRole[] roles)
    {
        // Every player is the first catalog entry of playersRank for its role.
        for (int i = 0; i < 7; i++) {
            string playerCatalogId = apiParams.tuning.playerdb.ByRank[playersRank][roles[i]][0];
            PlayerData playerData = apiParams.tuning.playerdb.CreatePlayerInstance(playerCatalogId, apiParams);
            gameData.AddTransformPlayerDataToLineup(apiParams, playerData);
            SportsDataTestUtil.SetPlayerTeamSlot(playerData, slots[i]);
        }

        TeamData teamData = gameData.GetDocument<TeamData>(apiParams);
        teamData._id = teamId;

        // The team takes the first palette id and the first texture id in the texture database.
        SportsDataTestUtil.SetTeamDataIds(teamData, apiParams.tuning.texturedb.paletteIdList[0],
                                 apiParams.tuning.texturedb.textureIdList[0]);

        return new GameStateProxy(gameData, apiParams);
    }

    public string GetLocalTeamId()
    {
        // Matches the id given to the home team in CreateGameStateProxy.
        return "Debug";
    }

    public TeamData GetMyTeamData()
    {
        return GetGameStateProxy(SportsData.TeamType.HomeTeam).GetDocument<TeamData>();
    }

    public TeamData GetTeam(string id)
    {
        return GetGameStateProxy(SportsData.TeamType.HomeTeam).GetDocument<TeamData>();
    }
}
