/*
 * A per-user document holding team ID, code, items, currency, session counters, time zone flags,
 * and energy per EnergyType in a private sorted dictionary serialized through opt-in. Most setters
 * are internal, so outside the assembly these values come from JSON or from CreateEmpty. The
 * energy accessors create a missing entry when it is read.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using dortelor.tech;

namespace SportsData
{
	public class UserDataDict : Dictionary<string,UserData> {}

	[JsonObject(MemberSerialization.OptIn)]
	public class UserData : Document
	{
		#region Members

		/// <summary>
		/// Serialized even though it is private, because of JsonProperty. It is reached only
		/// through GetEnergyByType and energy.
		/// </summary>
		[JsonProperty]
		SortedDictionary<EnergyType,EnergyData> _energy = new SortedDictionary<EnergyType, EnergyData>();

		#endregion Members

        #region Constructors

        public UserData() : base () { }

        #endregion Constructors

		#region Properties
		
		[JsonProperty]
		public string teamid { get; internal set; }						// teamid: team
		
		[JsonProperty]
		public string privateCode { get; set; }							// private: 7-digit 'unique' code
		
		[JsonProperty]
		public List<string> items { get; internal set; }				// items: ['item_9','item_10',...]
		
		[JsonProperty]
		public CurrencyData currency { get; internal set; }				// currency: {reference: 1250
		
		/// <summary>
		/// Fetches or creates the entry through getOrCreate, then sets its type to the requested
		/// key, so the returned object carries its key even if it was loaded without one.
		/// </summary>
		public EnergyData GetEnergyByType(EnergyType type)
		{
			var ed = _energy.getOrCreate(type);
			ed.type = type;
			return ed;
		}
		
		/// <summary>
		/// Shortcut for the GameEnergy entry. Reading it may add that entry, and setting it
		/// replaces the entry outright.
		/// </summary>
		public EnergyData energy {
			get { return _energy.getOrCreate(EnergyType.GameEnergy); }
			internal set { _energy [EnergyType.GameEnergy] = value; }
		}
		
		[JsonProperty]
		public int sessionNumber { get; internal set; }					// session: 201
		
		[JsonProperty]
		public long InstallDate { get; internal set; }					// login: 43290654
		
		[JsonProperty]
		public string lastVersionSeen { get; internal set; }
		
		[JsonProperty]
		public int gamesStarted { get; internal set; }
		
		[JsonProperty]
		public bool showSimulateDialog { get; internal set; }			// simulate: true
		
		[JsonProperty]
		public bool timeZoneSet { get; internal set; }
		
		[JsonProperty]
		public TimeSpan timeZone { get; internal set; }					// TZ offset in TimeSpan
		
		[JsonProperty]
		public bool isFBLoginRewardReceived { get; internal set; }
		
		#endregion Properties

		#region Constructors
		
        /// <summary>
        /// Gives a user with non-null items and currency and a simulate dialog turned on. teamid
        /// and privateCode stay null, and InstallDate stays 0.
        /// </summary>
        public static UserData CreateEmpty(bool useTest = false)
		{
			var user = new UserData
			{
				items               = new List<string>(),
				currency            = new CurrencyData(),
				sessionNumber       = 0,
				gamesStarted        = 0,
				showSimulateDialog  = true,
				timeZoneSet         = false
			};			
			return user;
		}

		#endregion Constructors
	}
}
