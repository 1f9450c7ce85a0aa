/*
 * A per-tournament document. Instance data, stats, achievement state, points and the finalize time
 * are serialized, while the snapshot data is not, because the class opts in member by member.
 * GetActiveState works out the tournament phase by comparing a time against the start, end and
 * finalize times, and for limited formats it also checks games played from the stat tracker.
 * Points grow by each match's tournament points through PostMatchUpdate.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using dortelor.tech;

namespace SportsData
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TournamentState : Document
	{
		/// <summary>
		/// Has no JsonProperty, so it is not saved or loaded. It must be assigned before
		/// GetActiveState or GetPointsForResult, which dereference it.
		/// </summary>
		public TournamentSnapshotData TournamentSnapshotData;

		[JsonProperty]
		public TournamentStartData TournamentInstanceData;		// INSTANCE DATA
		[JsonProperty]
		public AchievementStatTracker StatTracker;				// STAT DATA
		[JsonProperty]
		public AchievementState AchievementState; 				// ACHIEVEMENT DATA
		[JsonProperty]
		public SportsTimeTicks FinalizeSpanTicks;				// EXPOSED STATE DATA

		private AchievementTrackerBackedRecord _record;			// LAZY ASS PROXY
		/// <summary>
		/// Created on first access from the current StatTracker. If StatTracker is replaced after
		/// that, the record still wraps the old tracker.
		/// </summary>
		public ISeasonRecord record {
			get {
				if (_record == null) {
					_record = new AchievementTrackerBackedRecord (this.StatTracker);
				}
				return _record;
			}
		}

		[JsonProperty]
		public string UID {
			get {
				return this.TournamentInstanceData.UID;
			}
		}

		[JsonProperty]
		public int Points { get; set;}

		[JsonProperty]
		public TuningSignature tuningSignature { get; set; }

		[JsonProperty]
		public int GameCount 
		{ 
			get { return this.TournamentInstanceData.GameCount; }
		}

		/// <summary>
		/// Starts with an empty tracker and achievement state, so a fresh document never has them
		/// null. Deserialized values overwrite both.
		/// </summary>
		public TournamentState() : base() 
		{	
			StatTracker = new AchievementStatTracker();
			this.AchievementState = new AchievementState ();
		}
		internal void PostMatchUpdate(
			ApiParams apiParams, 
			GameStateData gs, 
			AchievementStatTracker stats, 
			TransformApi.WriteMatchResultsOutParams outParams)
		{
			// Adds the match's tournament points to the running total.
			Points += outParams.TournamentPoints;
		}

		public int GetGamesPlayed()
		{
			// Games played is the GP stat under the "Record" category.
			return this.StatTracker.GetValue(AchievementStat.GP, new string[] { "Record" } );
		}

		public int CalculateGamesRemaining()
		{
			// For example, GameCount 10 with 3 played gives 7. The result goes negative if more
			// games were recorded than GameCount.
			return this.TournamentInstanceData.GameCount - GetGamesPlayed();
		}

		/// <summary>
		/// The checks run in time order: before StartTime gives NotStarted; before EndTime depends
		/// on the format; before the finalize time gives Finalizing; otherwise Completed. In a
		/// Limited tournament with GameCount 5 and 5 played, the result is Waiting until EndTime.
		/// An unrecognized format gives None.
		/// </summary>
		public ActiveTournamentState GetActiveState(DateTime now)
		{
			if (now < TournamentInstanceData.StartTime) {
				return ActiveTournamentState.NotStarted;
			} else if (now < TournamentInstanceData.EndTime) {
				switch (TournamentSnapshotData.Format) {
					case TournamentFormatType.Unlimited:
						return ActiveTournamentState.Started;
					case TournamentFormatType.Limited: {
						var played = GetGamesPlayed();
						if (played < TournamentInstanceData.GameCount) {
							return ActiveTournamentState.Started;
						} else {
							return ActiveTournamentState.Waiting;
						}
					}
					default:
						return ActiveTournamentState.None;
				}			
			} else if (now < FinalizeSpanTicks.DateTime) {
				return ActiveTournamentState.Finalizing;

			} else {
				return ActiveTournamentState.Completed;
			}
		}

		internal int GetPointsForResult (ApiParams apiParams, TransformApi.WriteMatchResultsOutParams outParams)
		{
			var snapshot = this.TournamentSnapshotData;
			// Picks the point system named by the snapshot's PointMap and totals the match outcome
			// with it.
			var pointsMap = apiParams.tuning.tournament.PointSystems [snapshot.PointMap];
			return pointsMap.GetTotalPoints(outParams);
		}
	}
}
