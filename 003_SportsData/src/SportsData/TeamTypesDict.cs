/*
 * Schedules and stores tournaments. GetTournamentFilter expands each TournamentData schedule into
 * the concrete instance for a given time, rolling recurring schedules forward by whole periods. It
 * then filters instances by a start window and a caller predicate, and builds a UID from the name,
 * type, base start, durations and cycle count. The current, upcoming and single-instance helpers
 * only supply different predicates. TournamentStates keeps live states and tuning snapshots under
 * shared keys and moves finished ones into a TournamentArchive keyed by UID.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UE = UnityEngine;
using Newtonsoft.Json.Serialization;
using JsonP = Newtonsoft.Json.JsonPropertyAttribute;
using JsonO = Newtonsoft.Json.JsonObjectAttribute;

namespace SportsData {
  public class TeamTypesDict<T> : hhDictionary<TeamType, T> { }

  [JsonO(MemberSerialization.OptIn)]
	public class TournamentStartData {
    [JsonP]
    public DateTime StartTime;

    [JsonP]
    public DateTime ForceEndTime;

    [JsonP]
    public TimeSpan Duration;

    [JsonP]
    public TimeSpan Repeat;

    [JsonP]
    public TournamentScheduleType Type;

    [JsonP]
    public int GameCount;

    [JsonP]
    public string UID;

    [JsonP]
    public string Name;

    public TournamentStartData() {
    }

    /// <summary>
    /// Copies all eight fields, including UID and Name, which GetTournamentFilter then overwrites
    /// for each instance.
    /// </summary>
    public TournamentStartData(TournamentStartData schedule) {
      this.StartTime = schedule.StartTime;
			this.ForceEndTime = schedule.ForceEndTime;
      this.Duration = schedule.Duration;
      this.Repeat = schedule.Repeat;
      this.Type = schedule.Type;
      this.UID = schedule.UID;
      this.Name = schedule.Name;
      this.GameCount = schedule.GameCount;
    }

    /// <summary>
    /// ForceEndTime, Repeat, UID and Name keep their defaults, so IsValid stays false until a UID
    /// is assigned.
    /// </summary>
    public TournamentStartData(DateTime startTime, System.TimeSpan duration, TournamentScheduleType type, int gamesCount = 0) {
      this.StartTime = startTime;
      this.Duration = duration;
      this.Type = type;
      this.GameCount = gamesCount;
    }

    /// <summary>
    /// Negative once StartTime has passed.
    /// </summary>
    public TimeSpan GetTimeToStart (DateTime time){
      return StartTime - time;
    }

    public TimeSpan GetTimeRemaining (DateTime time){
      return StartTime + Duration - time;
    }

    public DateTime EndTime {
      get { return StartTime + Duration; }
    }

    /// <summary>
    /// True at any time strictly before StartTime + Duration, including before the start.
    /// </summary>
    public bool IsCurrent (DateTime time){
      return GetTimeRemaining(time) > TimeSpan.FromTicks(0);
    }

		public bool IsValid {
			get { return !string.IsNullOrEmpty(UID); }
		}

    /// <summary>
    /// activeFilterFn receives the rolled start and the schedule Duration and rejects an instance
    /// on false. breakOnTrue is checked after an instance has been added and stops the scan when it
    /// returns true.
    /// </summary>
    public static List<TournamentStartData> GetTournamentFilter ( DateTime currentTime, TimeSpan startTimeWindow, hhDictionary<string, TournamentData> tournaments,
				Func<DateTime, TimeSpan, bool> activeFilterFn, Func<DateTime, TournamentStartData, bool> breakOnTrue) {

      var result = new List<TournamentStartData>();

      foreach (var item in tournaments) {
        var schedule = item.Value.Schedule;
        var recurringCount = 0;
        var startTime = schedule.StartTime;
        var duration = schedule.Duration;
        if (schedule.Type == TournamentScheduleType.Recurring) {
					// ForceEndTime counts only when it lies after StartTime. Once it has passed,
					// the recurring tournament is skipped.
					if ( schedule.ForceEndTime > schedule.StartTime && schedule.ForceEndTime <= currentTime ) {
						continue;
          }
          // The period is Repeat, falling back to Duration when Repeat is zero.
          duration = schedule.Repeat != TimeSpan.Zero ? schedule.Repeat : schedule.Duration;
          recurringCount = SportsTime.GetTimeSpansSince(schedule.StartTime, currentTime, duration);
          // Moves the start forward by recurringCount whole periods from the base StartTime.
          startTime = schedule.StartTime + new TimeSpan(duration.Ticks * recurringCount);
          // If this cycle's active Duration has already ended, the next cycle is taken. Take a 2h
          // Duration, a 24h period, a count of 3 and a time of 05:00 on day 3: the day-3 cycle
          // ended at 02:00, so the start becomes day 4 and the count becomes 4.
          if (currentTime > (startTime + schedule.Duration)) {
            startTime += duration;
            recurringCount++;
          }
        }
        // Instances starting later than currentTime + startTimeWindow are left out.
        if (startTime > (currentTime + startTimeWindow)) {
          continue;
        } else if (activeFilterFn(startTime, schedule.Duration) == false) {
          continue;
        } else {
          var instance = new TournamentStartData(schedule);
          result.Add(instance);
          instance.Name = item.Key;
          instance.StartTime = startTime;
          // The UID keeps the base schedule StartTime rather than the rolled start, so
          // recurringCount is the part that tells cycles apart. The name comes from the dictionary
          // key.
          instance.UID = $"Tournament_{instance.Name}.{schedule.Type.ToString()}_{schedule.StartTime.ToString("yyyy-MM-ddTHH:mm")}_" + 
            $"{(int)schedule.Duration.TotalSeconds}_{(int)duration.TotalSeconds}_{recurringCount}";
          if (breakOnTrue(startTime, schedule)) {
            break;
          }
        }
      }
      return result;
    }
        
    public static string CreateTournamentUID ( string Name, TournamentData Schedule, DateTime currentTime){
      // A zero window together with the between-filter admits only an instance active at
      // currentTime. The result is null when none is active.
      var result = CreateTournamentInstance(Name, Schedule, currentTime, default(TimeSpan));

      return result != null ? result.UID : null;
    }


    internal static TournamentStartData CreateTournamentInstance(string Name, TournamentData Schedule, DateTime currentTime, TimeSpan startTimeWindow) {
      var time_now = currentTime;
      var start_time_window = startTimeWindow;
      var result = TournamentStartData.GetTournamentFilter(time_now, start_time_window,
        new hhDictionary<string, TournamentData> { { Name, Schedule } },
        (start, duration) => SportsTime.IsTimeBetween(currentTime, start, duration),
        (start, t) => true);
      return result.FirstOrDefault();
    }


    public static List<TournamentStartData> GetCurrentTournaments(hhDictionary<string, TournamentData> Schedule, DateTime currentTime, TimeSpan startTimeWindow, TournamentStates tournamentGameStates) {

      var currentTourneys = TournamentStartData.GetTournamentFilter(currentTime, startTimeWindow, Schedule,
        (start, duration) => SportsTime.IsTimeBetween(currentTime, start, duration),
        (start, t) => false);

      var harvestTourneys = new List<TournamentStartData>();

			// Stored states whose key matches no current tournament's Name are appended using
			// their saved instance data, so they can still be collected after their window ends.
			foreach( var key in tournamentGameStates.GetKeys() ) {
				bool inCurrTourneys = false;
				foreach( var tourney in currentTourneys ) {
					inCurrTourneys = key == tourney.Name;

					if( inCurrTourneys ) {
						break;
                    }
				}
				if( !inCurrTourneys ) {
					var item = tournamentGameStates[key].TournamentInstanceData;
					harvestTourneys.Add(item);
                }
            }

			currentTourneys.AddRange(harvestTourneys);

      return currentTourneys;
    }

    public static List<TournamentStartData> GetUpcomingTournaments(hhDictionary<string, TournamentData> Schedule, DateTime currentTime, TimeSpan startTimeWindow) {
      // Keeps instances that have not started yet and fall within the window.
      var state = TournamentStartData.GetTournamentFilter(currentTime, startTimeWindow, Schedule,
                (start, duration) => !SportsTime.IsTimeBetween(currentTime, start, duration) && SportsTime.IsTimeBefore(currentTime, start),
                (start, t) => false);
      return state;
    }
  }
	
    /// <summary>
    /// Responsible for storing all set tournament persistance states both past and current
    /// Key (tournament name + all timings is the key) that relates the current tournament game state.
    /// Also has a Tuning snapshot for that tournament instance.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentStates : Document {
        [JsonProperty]
        hhDictionary<string, TournamentSnapshotData> tournamentTuningSnapshots = new hhDictionary<string, TournamentSnapshotData>();

        [JsonProperty]
        hhDictionary<string, TournamentState> tournaments = new hhDictionary<string, TournamentState>();

        [JsonProperty]
        private TournamentArchive archive = new TournamentArchive();

        public TournamentStates() {
        }

        public bool ContainsKey(string key) {
            return tournaments.ContainsKey(key);
        }

        /// <summary>
        /// Both dictionaries take the same key, and the indexer depends on that pairing.
        /// </summary>
        public void Add(string key, TournamentState s, TournamentSnapshotData d) {
            tournaments.Add(key, s);
            tournamentTuningSnapshots.Add(key, d);

        }

        /// <summary>
        /// The state is read through the indexer first, which attaches its snapshot, because the
        /// TrophyData clone needs it. It is removed only after archiving.
        /// </summary>
        public void Archive(string key) {
            var state = this[key];
            archive.Add(state);

            tournaments.Remove(key);
            tournamentTuningSnapshots.Remove(key);
        }

        public TournamentState this[string tournamentKey] {
            get {
                var state = tournaments[tournamentKey];
                // Attaches the stored snapshot to a state that lacks one. A key missing from
                // either dictionary throws.
                if (state.TournamentSnapshotData == null) {
                    state.TournamentSnapshotData = tournamentTuningSnapshots[tournamentKey];
                }
                return state;
            }
        }

        public Dictionary<string, TournamentState>.KeyCollection GetKeys() {
            return tournaments.Keys;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class AchievementTrackerBackedRecord : ISeasonRecord {
        /// <summary>
        /// Has no JsonProperty, so every stat is read live from tracker under the "Record" key.
        /// </summary>
        private AchievementStatTracker tracker;

        public AchievementTrackerBackedRecord(AchievementStatTracker tracker) {
            this.tracker = tracker;
        }

        public int Wins {
            get {
                return tracker.GetValue(AchievementStat.W, "Record");
            }
        }

        public int Losses {
            get {
                return tracker.GetValue(AchievementStat.L, "Record");
            }
        }

        public int Draws {
            get {
                return tracker.GetValue(AchievementStat.D, "Record");
            }
        }

        public int GoalsConceded {
            get {
                return tracker.GetValue(AchievementStat.GA, "Record");
            }
        }

        public int GoalsScored {
            get {
                return tracker.GetValue(AchievementStat.GF, "Record");
            }
        }

        public int GamesPlayed {
            get { return tracker.GetValue(AchievementStat.GP, "Record");
            }
        }

        /// <summary>
        /// Maps the result to its AchievementStat and reads that stat from the same "Record" key.
        /// </summary>
        public int this[MatchResult result] {
            get { return tracker.GetValue(result.ToAchievementStat(), "Record");
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentArchive {
        [JsonProperty]
        private hhDictionary<string, TournamentArchiveState> tournaments = new hhDictionary<string, TournamentArchiveState>();
  
        public TournamentArchive() {
        }

        public void Add(TournamentState state) {
            // Keyed by UID, so archiving two states with the same UID throws like a duplicate Add.
            tournaments.Add(state.UID, TournamentArchiveState.Clone(state));
        }
    }

    /// <summary>
    /// Responsible for tracking a single instance of a timed tournament event.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TournamentArchiveState {
        /// <summary>
        /// Not serialized; record creates it on first use.
        /// </summary>
        private AchievementTrackerBackedRecord _record;

        [JsonProperty]
        public string UID {
            get;
            private set;
        }

        [JsonProperty]
        public SportsTimeTicks StartTimeTicks {
            get;
            private set;
        }

        [JsonProperty]
        public int Points {
            get;
            private set;
        }

        [JsonProperty]
        public AchievementStatTracker StatTracker;

        [JsonProperty]
        public TournamentTrophyData TrophyData;

        [JsonProperty]
        public TuningSignature tuningSignature {
            get;
            private set;
        }

        /// <summary>
        /// Wraps StatTracker once and caches the wrapper, so a StatTracker assigned afterwards is
        /// not seen.
        /// </summary>
        public ISeasonRecord record {
            get {
                if (_record == null) {
                    _record = new AchievementTrackerBackedRecord(StatTracker);
                }
                return _record;
            }
        }

        public TournamentArchiveState() {
        }

        /// <summary>
        /// Needs TournamentSnapshotData and TournamentInstanceData to be set on state. StatTracker
        /// is assigned, not rebuilt.
        /// </summary>
        public static TournamentArchiveState Clone(TournamentState state) {
            var clone = new TournamentArchiveState();
            clone.StatTracker = state.StatTracker;
            clone.UID = state.UID;
            clone.TrophyData = state.TournamentSnapshotData.TrophyData;
            clone.tuningSignature = state.tuningSignature;
            clone.StartTimeTicks = new SportsTimeTicks(state.TournamentInstanceData.StartTime);
            clone.Points = state.Points;

            return clone;
        }
    }
}
