using System;
using Newtonsoft.Json;

namespace SportsData
{
	using dortelor.tech;

	// This represents any state persisted between moments for the match flow.
	// For instance, event boosts need to be removed after the match flow, and we need
	// to know which event and when. This means we mimic the flipping state of the isActive flag
	// to know when we need to remove/add any state that does it's own timing (event boosts).
	[JsonObject(MemberSerialization.OptIn)]
	public class MatchFlowContext : Document
	{
		[JsonProperty]
		public SportsTimeTicks MatchFlowStartTime;

		[JsonProperty]
		public string TournamentId;

		[JsonProperty] 
		public bool IsActive;

		public MatchFlowContext()
		{
		}

		/// <summary>
		/// IsActive must be set before boosts are applied so the first call builds the add
		/// transformer.
		/// </summary>
		public void StartMatchFlow(ApiParams apiParams, GameStateData gs, TransformApi.StartMatchFlowParams p)
		{
			IsActive = true;
			skillTransformer = null;
			MatchFlowStartTime = p.currentTime;
			TournamentId = p.tournamentId;
			foreach (var kvp in gs.players)
			{
				ApplyEventBoosts(apiParams, kvp.Value);
			}
		}

		/// <summary>
		/// IsActive is cleared and the transformer cached at start is dropped before boosts are
		/// applied, so the remove transformer is built here.
		/// </summary>
		public void EndMatchFlow(ApiParams apiParams, GameStateData gs)
		{
			IsActive = false;
			skillTransformer = null;
			foreach (var kvp in gs.players)
			{
				ApplyEventBoosts(apiParams, kvp.Value);
			}
		}

		private IPlayerDataTransformer skillTransformer; // context, do not serialize

		internal void ApplyEventBoosts(ApiParams apiParams, PlayerData player)
		{
			// The transformer is chosen once from IsActive and then cached; it is not serialized,
			// so a deserialized context picks it again.
			if (skillTransformer == null)
			{
				if (IsActive)
				{
					skillTransformer = new AddEventBoostsTransformer(MatchFlowStartTime.DateTime, apiParams.tuning, TournamentId, true);
				}
				else
				{
					skillTransformer = new RemoveEventBoostsTransformer();
				}
			}
			bool isDirty = skillTransformer.ApplyEventBoosts(player);
			if (isDirty)
			{
				// Needed for this document to be sent via the batch methods like 
				// SaveGameState (head, show P1 round intro, playonline...)
				apiParams.AddDirtyDoc(player);
			}
		}
	}
}
