/*
 * Creates users and teams, and builds opponent teams for play against the user. The params-based
 * CreateNewTeam makes a user, builds a seven-player team, stores the team, and links the user's
 * teamid and the state id to the team id. It then optionally grants currency, fills energy, and
 * stores the user. Opponents are made in one of two ways. CreateParityTeam copies the ranks and XP
 * of the user's lineup. CreateOpponentTeam draws ranks, XP and evolutions from RandomTeamDists
 * with optional per-slot overrides, then scales skills and validates. Both finish by generating a
 * game record from the team rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;

namespace SportsData
{
	public static class TeamInfo
	{
		/// <summary>
		/// Inputs for team creation: per-slot overrides, optional texture and palette IDs, a source
		/// of ranks per player type, whether to grant starting currency, and a code copied onto the
		/// new user.
		/// </summary>
		public struct CreateNewTeamParams
		{
			public TeamSlotTypesDict<RandomTeamOverride> overrides;
			public string optionalTeamTextureId;
			public string optionalTeamPaletteId;
			public IItemPool<PlayerType> players;
			public bool doGiveCurrency;
			public string privateCode;
		}

		/// <summary>
		/// The install date is the current api time cast to long, and the doc id comes from
		/// apiParams.CreateDocId on the new document.
		/// </summary>
		public static UserData CreateNewUser(ApiParams apiParams, CreateNewTeamParams teamParams)
		{
			var result = UserData.CreateEmpty(false);
			result.InstallDate = (long)apiParams.time;
			result._id = apiParams.CreateDocId(result);
			result.privateCode = teamParams.privateCode;
			return result;
		}

		internal static void CreateNewTeam(ApiParams apiParams, GameStateData gameState, CreateNewTeamParams teamParams)
		{
			Console.WriteLine("Creating new Team!");

			if (gameState == null)
			{
				gameState = GameStateData.CreateEmpty();
			}

			var userData = gameState.GetDocument<UserData>(apiParams);
			userData = CreateNewUser (apiParams, teamParams);

			TeamData teamData;
			// A null texture ID sends creation through the overload that picks a random texture
			// and palette.
			if (teamParams.optionalTeamTextureId == null)
			{
				teamData = CreateNewTeam(apiParams, gameState, teamParams.players, teamParams.overrides);
				teamParams.optionalTeamTextureId = teamData.textureId;
				teamParams.optionalTeamPaletteId = teamData.textureId;
			}
			else
			{
				teamData = CreateNewTeam(apiParams, gameState, teamParams.players, teamParams.optionalTeamTextureId, teamParams.optionalTeamPaletteId, teamParams.overrides);
			}
			// The team is stored before its id is copied to the user and the state.
			gameState.SetDocument(apiParams, teamData);

			userData.teamid = teamData._id;
			// The state takes the team's id, and that id is what the currency and energy calls
			// below receive.
			gameState._id = teamData._id;

			if (teamParams.doGiveCurrency)
			{
				// The starting amount comes from tuning prices and is tagged with the analytics
				// source name NewTeamCurrency.
				userData.currency.SetBalance (gameState._id, apiParams.tuning.prices.NewTeamCurrency, false, CurrencyData.AnalyticsEventSource("NewTeamCurrency", null));
			}

			// Covers the EnergyType values 0 and 1, setting each to its tuned maximum at the
			// current time.
			for (int i = 0; i < 2; ++i)
			{
				userData.GetEnergyByType((EnergyType)i).SetEnergyLevel(gameState._id, apiParams, apiParams.tuning.prices.GetEnergyByType((EnergyType)i).EnergyMax, (long)apiParams.time);
			}

			// The user is stored last, after its team link, currency and energy are set.
			gameState.SetDocument(apiParams, userData);
		}

		/// <summary>
		/// The texture is drawn before the palette, both from apiParams.r, and the explicit
		/// overload does the rest.
		/// </summary>
		public static TeamData CreateNewTeam(ApiParams apiParams, GameStateData state, IItemPool<PlayerType> players, TeamSlotTypesDict<RandomTeamOverride> overrides)
		{
			var textureList = apiParams.tuning.texturedb.textureIdList;
			var textureId = textureList[apiParams.r.Next(textureList.Count)];
			var paletteList = apiParams.tuning.texturedb.paletteIdList;
			var paletteId = paletteList[apiParams.r.Next(paletteList.Count)];
			return CreateNewTeam(apiParams, state, players, textureId, paletteId, overrides);
		}

		public static TeamData CreateNewTeam(ApiParams apiParams, GameStateData state, IItemPool<PlayerType> playerBag, string teamTextureId, string teamPaletteId, TeamSlotTypesDict<RandomTeamOverride> overrides)
		{
			var result = TeamData.Create();
			// The short name is the first three characters in upper case, so every team name needs
			// at least three characters; "Lions" gives "LIO".
			result.name = apiParams.r.Choice(apiParams.tuning.teamnames.TeamNames);
			result.shortName = result.name.Substring(0, 3).ToUpper();
			result._id = apiParams.CreateDocId(result);
			// The state hash is the MD5 of the team id, so it is set as soon as the id exists.
			state.Hash = apiParams.GetMD5(result._id);

			var pack = apiParams.tuning.cardpacks.StarterPack;

			// Shuffled with apiParams.r before any rank is taken from it.
			playerBag.ShuffleItems (apiParams.r);
			result.textureId = teamTextureId;
			result.paletteId = teamPaletteId;

			// Holds a copy of each rank-plus-role template list, made once per key, so r.TakeItem
			// draws from the copy and the tuning list is left as it is.
			SortedDictionary<string, List<string>> templatesByRankPosition = new SortedDictionary<string, List<string>>();

			// Fills seven slots: slot i is TeamSlotType value i and, without an override template,
			// uses the starter pack's i-th player role.
			for (int i = 0; i < 7; ++i)
			{
				string templateId = string.Empty;
				// An override with a non-empty templateId fixes the player outright, while an
				// override without one only replaces the rank.
				if (overrides != null && overrides.ContainsKey((TeamSlotType)i) && !string.IsNullOrEmpty(overrides[(TeamSlotType)i].templateId))
				{
					templateId = overrides [(TeamSlotType)i].templateId;
				}
				else
				{
					var role = pack.Cards.Players[i];
					// Only the first player type mapped to the role is used to draw from the bag.
					var type = PlayerDefs.data.Mappings.PlayerRoleToPlayerType [role] [0];
					// The rank is taken from the bag even when an override replaces it on the next
					// step.
					var rank = playerBag.TakeItem (type);

					if(overrides != null && overrides.ContainsKey((TeamSlotType)i))
					{
						rank = overrides [(TeamSlotType)i].Rank;
					}

					string rankPositionKey = rank.ToString () + role.ToString ();
					if (!templatesByRankPosition.ContainsKey (rankPositionKey)) 
					{
						templatesByRankPosition [rankPositionKey] = new List<string> (apiParams.tuning.playerdb.ByRank [rank] [role]);
					}
					templateId = apiParams.r.TakeItem(templatesByRankPosition [rankPositionKey]);
				}

				// Built from the database without ApiParams, then given its own doc id and the
				// team id before it is added to the state.
				var player = PlayerInfo.CreatePlayerFromDB (apiParams.tuning.playerdb, templateId);
				player._id = apiParams.CreateDocId(player);
				player.teamid = result._id;
				state.AddTransformPlayerData(apiParams, player);
				SportsData.Util.Debug.Log ("Created Player {0} {1} {2}", player.firstName, player.lastName, player._id);
				
				player.teamSlot = (TeamSlotType)i;
				// The lineup keeps player ids in slot order 0 to 6.
				result.lineup.players.Add (player._id);
			}

			return result;
		}

		public static void ScaleTeamSkills(GameStateProxy opponent, double scale)
		{
			// Each lineup player's raw skill becomes raw times scale plus one; raw 10 with scale
			// 0.8 gives 9.
			var team = opponent.userTeam;
			var lineup = opponent.players[team.lineup.players];
			foreach (var player in lineup)
			{
				player.SetRawSkillValue((player.GetRawSkillValue() * scale) + 1);
			}
		}

		// creates the team record from team rating
		private static void _GenerateTeamRecordFromRating(ApiParams apiParams, GameStateData opponentGameState)
		{
			var team = opponentGameState.GetDocument<TeamData> ();
			// The rating comes from the team together with the state holding its players.
			float teamRating = team.CalculateTeamRating (opponentGameState);

			// scale this down to a 0-1 value based on max theoretical teamRating
			float maxTeamRating = 30f; 
			// A rating of 15 gives 0.5, and the deviation below then becomes 0.25.
			float lerpedRating = teamRating / maxTeamRating;

			// scale deviation based on the lerp value
			float deviation = lerpedRating * 0.5f;
			// GaussianParams gets four values: games played, the lerped rating, and games played
			// minus and plus the deviation; the result is cast to int.
			int maxGames = (int)SportsData.RandomExtensions.RandomExtensions.Gaussian(apiParams.r, new SportsData.RandomExtensions.GaussianParams()
				{
					(float)team.record.GamesPlayed,
					lerpedRating,
					(float)team.record.GamesPlayed - deviation,
					(float)team.record.GamesPlayed + deviation
				});

			// The outcome values, cast to MatchResult, are filled in the order this permutation
			// gives.
			int[] outcomes = apiParams.r.Permutation(0, 2, 3);
			// The permutation is drawn before this check, so apiParams.r advances even when the
			// record is left unchanged.
			if (maxGames <= 0)
			{
				return;
			}
			for (int i = 0; i < outcomes.Length; ++i)
			{
				// The last outcome takes all games still left.
				if (i == outcomes.Length - 1)
				{
					team.record[(MatchResult)outcomes[i]] = maxGames;
				}
				else
				{
					// Each earlier outcome takes r.Next(maxGames) plus one games, so at least one;
					// with 10 left and a draw of 3 it gets 4, leaving 6.
					int num = apiParams.r.Next(maxGames) + 1;
					maxGames -= num;
					team.record[(MatchResult)outcomes[i]] = num;
				}

				// Once nothing is left, the remaining outcomes keep the values they already had.
				if (maxGames <= 0)
				{
					break;
				}
			}
		}

		public static TeamData CreateParityTeam(ApiParams apiParams, GameStateData opponentGameState, GameStateProxy userContext)
		{
			CreateNewTeamParams createTeam = new CreateNewTeamParams();
			// The bag gets one entry per user lineup player, the first player type for that
			// player's role at that player's rank, so the opponent draws the same ranks.
			GrabBag<PlayerType> players = new GrabBag<PlayerType>();

			var playerData = userContext.players[userContext.userTeam.lineup.players];
			foreach (var player in playerData)
			{
				var type = PlayerDefs.Mappings.PlayerRoleToPlayerType[player.role][0];
				players.AddItem(type, player.rank);
			}

			createTeam.players = new GrabBagItemPool<PlayerType>(players);
			createTeam.doGiveCurrency = false;

			// Palette candidates come from a tuning query given the user's palette and 220, and
			// the user's own texture is removed from a copy of the texture list.
			var paletteList = apiParams.tuning.texturedb.getPaletteIdListExcludingWithinTolerance(userContext.userTeam.paletteId, 220).ToList();
			var paletteId = paletteList[apiParams.r.Next(paletteList.Count)];
			var textureList = new List<string>(apiParams.tuning.texturedb.textureIdList);
			textureList.Remove(userContext.userTeam.textureId);
			var textureId = textureList[apiParams.r.Next(textureList.Count)];

			createTeam.optionalTeamTextureId = textureId;
			createTeam.optionalTeamPaletteId = paletteId;

			// The team is built into opponentGameState and then read back from it as its TeamData.
			CreateNewTeam(apiParams, opponentGameState, createTeam);

			var opponentTeam = opponentGameState.GetDocument<TeamData>();
			var opponents = new GameStateProxy(opponentGameState, apiParams);
			var oppPlayers = opponents.players[opponents.userTeam.lineup.players];
			// Groups the new opponent players by rank so each user player can be paired with an
			// opponent of the same rank.
			Dictionary<ItemRank, List<PlayerData>> oppPlayersByRank = new Dictionary<ItemRank, List<PlayerData>>();
			oppPlayers.ForEach(p =>
				{
					oppPlayersByRank.getOrCreate(p.rank).Add(p);
				}
			);

			var levels = apiParams.tuning.playerlevels;
			foreach (var player in playerData)
			{
				var basePlayer = apiParams.r.TakeItem(oppPlayersByRank[player.rank]);
				var pack = apiParams.tuning.cardpacks.Cards.Player [basePlayer.rank];
				// Uses the XP the user player had before evolving when a snapshot exists,
				// otherwise its current XP.
				var xp = player.evolutionSnapshot == null ? player.xp : player.evolutionSnapshot.xp;
				basePlayer.AddXp(levels, pack, xp);
				var newLevel = basePlayer.GetLevel(levels);
				// Skills are raised to match the level reached after the XP is added.
				Fusion.ApplyLevelDeltaToSkills(basePlayer, newLevel, pack);

				// player has evolved, make an evolution for the new player
				if (player.evolutionSnapshot != null)
				{
					// A second player of the same template is created in the opponent inventory
					// and levelled to the snapshot XP, then evolved into the base player. After
					// that, the base player also gains the user player's current XP.
					var evolvedBasePlayer = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, opponentGameState, basePlayer.templateId);
					evolvedBasePlayer.AddXp(levels, pack, player.evolutionSnapshot.xp);

					newLevel = evolvedBasePlayer.GetLevel(levels);
					Fusion.ApplyLevelDeltaToSkills(evolvedBasePlayer, newLevel, pack);
					Evolution.Evolve(apiParams, opponentGameState, basePlayer, evolvedBasePlayer);
					basePlayer.AddXp(levels, pack, player.xp);
					newLevel = basePlayer.GetLevel(levels);
					Fusion.ApplyLevelDeltaToSkills(basePlayer, newLevel, pack);
				}
			}

			_GenerateTeamRecordFromRating(apiParams, opponentGameState);

			return opponentTeam;
		}

		public static TeamData CreateOpponentTeam(ApiParams apiParams, GameStateData opponentGameState, GameStateProxy userContext, RandomTeamDists randomTeam)
		{
			TeamData opponentTeam = null;

			// A null randomTeam falls back to a parity team, which builds its own record.
			if (randomTeam != null) 
			{
				var createTeam = new CreateNewTeamParams();
				var players = new ItemRanksPDFPool();

				createTeam.players = players;
				createTeam.doGiveCurrency = false;

				var overrides = randomTeam.PlayerOverrides;
				// Both player types, values 0 and 1, use the same rank chance distribution.
				for (int i = 0; i < 2; ++i)
				{
					players.AddDist((PlayerType)i, randomTeam.RankChance);
				}

				var paletteList = apiParams.tuning.texturedb.getPaletteIdListExcludingWithinTolerance (userContext.userTeam.paletteId, 220).ToList ();
				var paletteId = paletteList[apiParams.r.Next(paletteList.Count)];
				var textureList = new List<string>(apiParams.tuning.texturedb.textureIdList);
				textureList.Remove(userContext.userTeam.textureId);
				var textureId = textureList[apiParams.r.Next(textureList.Count)];

				createTeam.optionalTeamTextureId = textureId;
				createTeam.optionalTeamPaletteId = paletteId;
				createTeam.overrides = overrides;
				CreateNewTeam(apiParams, opponentGameState, createTeam);

				opponentTeam = opponentGameState.GetDocument<TeamData>();
			
				// update player xp to for the opponent based on random chances
				foreach (var playerId in opponentTeam.lineup.players)
				{
					var player = opponentGameState.players[playerId];
					RandomTeamOverride playerOverride = null; // check for player overrides
					// The override for this player's slot, if one exists.
					if (overrides != null && overrides.ContainsKey (player.teamSlot)) 
					{
						playerOverride = overrides [player.teamSlot];
					}

					// A negative override Xp means random XP; a non-negative one is applied later
					// as an exact value through SetXpToPlayer.
					if (playerOverride == null || playerOverride.Xp < 0.0)
					{
						AddRandomXpToPlayer(apiParams, player, randomTeam);
					}
					// The chance is looked up by the current rank and rolled for every player,
					// even when an override then decides shouldEvo and replaces the rank.
					float evoChance = randomTeam.EvoChance[player.rank];

					bool shouldEvo = apiParams.r.NextFloat() < evoChance;
					if (playerOverride != null) 
					{
						player.rank = playerOverride.Rank;
						shouldEvo = playerOverride.Evo;
					}

					// do evo, grab player from inventory db and possibly add xp.
					if (shouldEvo)
					{
						// The evolution copy of the same template goes to the opponent inventory
						// with its own random XP before Evolution.Evolve joins it to the player.
						var evoPlayer = PlayerInfo.CreatePlayerFromDBForInventory(apiParams, opponentGameState, player.templateId);
						AddRandomXpToPlayer(apiParams, evoPlayer, randomTeam);

						Evolution.Evolve(apiParams, opponentGameState, player, evoPlayer);

						if (playerOverride == null || playerOverride.Xp < 0.0)
						{
							// The flag makes the player's extra XP use the evo distribution when
							// one is set.
							AddRandomXpToPlayer(apiParams, player, randomTeam, true);
						}
					}

					if (playerOverride != null) 
					{
						if (playerOverride.Xp >= 0.0) 
						{
							SetXpToPlayer (apiParams, player, playerOverride.Xp);
						}
					}
				}

				// Skill scaling runs after all XP and evolutions, and the team is then validated.
				ScaleTeamSkills (new GameStateProxy(opponentGameState, null), randomTeam.RatingScale);
				opponentTeam.ValidateTeam(opponentGameState, true);
			} 
			else 
			{
				return CreateParityTeam (apiParams, opponentGameState, userContext);
			}

			_GenerateTeamRecordFromRating (apiParams, opponentGameState);

			return opponentTeam;
		}
		private static void AddRandomXpToPlayer(ApiParams apiParams, PlayerData basePlayer, RandomTeamDists randomTeam, bool evod = false)
		{
			var levels = apiParams.tuning.playerlevels;
			var pack = apiParams.tuning.cardpacks.Cards.Player [basePlayer.rank];
			// The XP needed for max level depends on the player's rank pack.
			double maxXp = basePlayer.GetXpRequiredForMaxLevel(levels, pack);
			double playerXp = 0.0;
			// Evolved players use the evo distribution when it exists, otherwise the regular one.
			if (!evod || randomTeam.RankPercentOfEvoMaxXp == null) 
			{
				playerXp = SportsData.RandomExtensions.RandomExtensions.Gaussian(apiParams.r, randomTeam.RankPercentOfMaxXp[basePlayer.rank]);
			} 
			else 
			{
				playerXp = SportsData.RandomExtensions.RandomExtensions.Gaussian(apiParams.r, randomTeam.RankPercentOfEvoMaxXp[basePlayer.rank]);
			}
			// The Gaussian draw is a fraction of the max-level XP; 0.5 with a max of 2000 adds
			// 1000 XP.
			var xp = playerXp * maxXp;

			basePlayer.AddXp (levels, pack, xp);
			var newLevel = basePlayer.GetLevel(levels);
			Fusion.ApplyLevelDeltaToSkills(basePlayer, newLevel, pack);
		}

		private static void SetXpToPlayer(ApiParams apiParams, PlayerData basePlayer, double xpGiven)
		{
			var levels = apiParams.tuning.playerlevels;
			var pack = apiParams.tuning.cardpacks.Cards.Player [basePlayer.rank];
			double maxXp = basePlayer.GetXpRequiredForMaxLevel(levels, pack);
			// XP is capped at the max-level requirement.
			basePlayer.SetXp(levels, pack, Math.Min(xpGiven, maxXp));
			int level = basePlayer.GetLevel (levels);
			// Applies a one-level skill delta once per level reached, so level 3 applies it three
			// times.
			for (int i = 0; i < level; ++i) 
			{
				Fusion.ApplyLevelDeltaToSkills(basePlayer, 1, pack);
			}
		}

		private static List<PlayerData> SortLineupBySkill(TeamData team, GameStateProxy.PlayerDataDictProxy playersDict)
		{
			List<PlayerData> players = new List<PlayerData> ();
			team.lineup.players.ForEach (id => players.Add(playersDict[id]));

			// Highest skill first: with skills 5 and 8, b minus a is 3 when a is the 5, which puts
			// the 8 first.
			players.Sort ((a, b) => 
				{
					return b.GetSkillValue() - a.GetSkillValue ();
				}
			);
			return players;
		}

		/// <summary>
		/// Same ordering as the overload above, for a plain dictionary of players.
		/// </summary>
		private static List<PlayerData> SortLineupBySkill(TeamData team, IDictionary<string, PlayerData> playersDict)
		{
			List<PlayerData> players = new List<PlayerData> ();
			team.lineup.players.ForEach (id => players.Add(playersDict[id]));

			players.Sort ((a, b) => 
				{
					return b.GetSkillValue() - a.GetSkillValue ();
				}
			);
			return players;
		}

		public static IList<TeamSlotType> GetValidSlots(PlayerRole role)
		{
			// Returns the mapped list itself, with no copy made here.
			return PlayerDefs.Mappings.PlayerRoleToTeamSlot [role];
		}

		public static bool CanSwapPlayers(TeamData team, PlayerData playerOut, InventoryItemData itemIn)
		{
			// True only when itemIn is a player, playerOut is given, exactly one of the two is in
			// the lineup, and both share a role.
			bool retVal = false;
			if (itemIn is PlayerData && playerOut != null) 
			{
				retVal = team.IsPlayerInLineup (playerOut._id) != team.IsPlayerInLineup (itemIn._id);
                retVal &= playerOut.role == ((PlayerData)itemIn).role;            
			}
			return retVal;
		}
	}
}
