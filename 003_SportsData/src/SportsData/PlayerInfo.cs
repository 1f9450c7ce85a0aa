/*
 * Builds player records from the tuning player database. Each path gets a template ID, either
 * chosen at random with apiParams.r from a pool, a rank-and-role list or a country-and-rank list,
 * or passed in. It then hands the ID to CreatePlayerFromDB, where the database makes the instance.
 * Pool overloads check the pool first and throw InvalidTransformationException when the rank or
 * template is absent. The ForInventory and ForLineup variants also add the new player to the given
 * game state before returning it.
 */
using System;
using dortelor.tech;

namespace SportsData
{
	public static class PlayerInfo
	{
		/// <summary>
		/// Chooses from every template in the pool regardless of rank, so the pick follows the
		/// current state of apiParams.r.
		/// </summary>
		public static PlayerData GetPlayerFromDBFromPool(ApiParams apiParams, string poolId, PlayerCreationType creationType)
		{
			var templates = apiParams.tuning.playerdb.GetPoolById (poolId);
			var template = apiParams.r.Choice(templates);
			var playerData = CreatePlayerFromDB(apiParams, template);
			playerData.creationType = creationType;
			return playerData;
		}

		public static PlayerData GetPlayerFromDBFromPool(ApiParams apiParams, string poolId, ItemRank rank, PlayerCreationType creationType)
		{
			// Checked up front so a missing rank is reported with both the pool id and the rank.
			if (!apiParams.tuning.playerdb.GetPoolByIdRank(poolId).ContainsKey(rank))
			{
				throw new InvalidTransformationException("Pool id " + poolId + " Does not contain rank: " + rank);
			}

			var templates = apiParams.tuning.playerdb.GetPoolByIdRank(poolId)[rank];
			var template = apiParams.r.Choice(templates);
			var playerData = CreatePlayerFromDB(apiParams, template);
			playerData.creationType = creationType;
			return playerData;
		}

		public static PlayerData GetPlayerFromDBFromPool(ApiParams apiParams, string templateId, string poolId, PlayerCreationType creationType)
		{
			// No random choice happens here: the template must already belong to the pool, and the
			// result depends only on templateId.
			if (!apiParams.tuning.playerdb.GetPoolById (poolId).Contains(templateId))
			{
				throw new InvalidTransformationException("Pool '" + poolId + "' doesn't contain template ID " + templateId);
			}

			var playerData = CreatePlayerFromDB (apiParams, templateId);
			playerData.creationType = creationType;
			return playerData;
		}

		/// <summary>
		/// Same check and creation as the overload above, but the player is also added to the
		/// state's inventory before being returned.
		/// </summary>
		public static PlayerData GetPlayerFromDBFromPoolForInventory(ApiParams apiParams, GameStateData state, string templateId, string poolId, PlayerCreationType creationType)
		{
			if (!apiParams.tuning.playerdb.GetPoolById (poolId).Contains(templateId))
			{
				throw new InvalidTransformationException("Pool '" + poolId + "' doesn't contain template ID " + templateId);
			}

			var playerData = CreatePlayerFromDB (apiParams, templateId);
			playerData.creationType = creationType;
			state.AddTransformPlayerDataToInventory (apiParams, playerData);
			return playerData;
		}

		/// <summary>
		/// Creates a player taken from the database -- should be random, so use this without a seed to get completely different players.
		/// </summary>
		public static PlayerData GetPlayerFromDB(ApiParams apiParams, PlayerRole role, ItemRank rank)
		{
			// ByRank is indexed by rank first, then role.
			var templates = apiParams.tuning.playerdb.ByRank[rank][role];
			var template = apiParams.r.Choice(templates);
			return CreatePlayerFromDB (apiParams, template);
		}

		public static PlayerData GetPlayerFromDB(ApiParams apiParams, Country country, ItemRank rank)
		{
			var templates = apiParams.tuning.playerdb.GetCountryByRank(country, rank);
			var template = apiParams.r.Choice(templates);
			return CreatePlayerFromDB (apiParams, template);
		}

		/// <summary>
		/// Every ApiParams-based builder in this class ends here, and the database turns the
		/// template ID into a new PlayerData.
		/// </summary>
		public static PlayerData CreatePlayerFromDB(ApiParams apiParams, string templateId)
		{
			var result = apiParams.tuning.playerdb.CreatePlayerInstance (templateId, apiParams);
			return result;
		}

		/// <summary>
		/// Passes null instead of ApiParams, for callers that only hold the database, such as team
		/// creation in TeamInfo.
		/// </summary>
		public static PlayerData CreatePlayerFromDB(PlayerDBData playerdb, string templateId)
		{
			var result = playerdb.CreatePlayerInstance (templateId, null);
			return result;
		}

		public static PlayerData GetPlayerFromDB(PlayerDBData playerdb, string templateId, PlayerCreationType creationType)
		{
			var result = playerdb.CreatePlayerInstance (templateId, null);
			result.creationType = creationType;
			return result;
		}

		/// <summary>
		/// Unlike the pool overloads, creationType is not set here.
		/// </summary>
		public static PlayerData CreatePlayerFromDBForInventory(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			var result = PlayerInfo.GetPlayerFromDB(apiParams, role, rank);
			state.AddTransformPlayerDataToInventory(apiParams, result);
			return result;
		}

		public static PlayerData CreatePlayerFromDBForInventory(ApiParams apiParams, GameStateData state, string poolId, ItemRank rank, PlayerCreationType creationType)
		{
			var result = PlayerInfo.GetPlayerFromDBFromPool(apiParams, poolId, rank, creationType);
			state.AddTransformPlayerDataToInventory(apiParams, result);
			return result;
		}

		public static PlayerData CreatePlayerFromDBForInventory(ApiParams apiParams, GameStateData state, string id)
		{
			var result = PlayerInfo.CreatePlayerFromDB(apiParams, id);
			state.AddTransformPlayerDataToInventory(apiParams, result);
			return result;
		}

		/// <summary>
		/// Adds the new player to the lineup rather than the inventory.
		/// </summary>
		public static PlayerData CreatePlayerFromDBForLineup(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			var result = PlayerInfo.GetPlayerFromDB(apiParams, role, rank);
			state.AddTransformPlayerDataToLineup(apiParams, result);
			return result;
		}

		/// <summary>
		/// Creates the player from db, using only the given api params.
		/// </summary>
		public static PlayerData CreatePlayerFromDB(ApiParams apiParams, GameStateData state, PlayerRole role, ItemRank rank)
		{
			// state is not used and nothing is added to it, so the result matches GetPlayerFromDB
			// with the same role and rank.
			var result = PlayerInfo.GetPlayerFromDB(apiParams, role, rank);
			return result;
		}

		public static PlayerData CreatePlayerFromDB(ApiParams apiParams, GameStateData state, Country country, ItemRank rank)
		{
			// As above, state is ignored and the player is only drawn from the country-and-rank
			// list.
			var result = PlayerInfo.GetPlayerFromDB(apiParams, country, rank);
			return result;
		}
	}
}
