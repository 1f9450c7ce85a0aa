/*
 * Declares two enums and LongLivedEvent, a plain value struct that holds string identifiers, a
 * LongLivedEventData payload and a double Time.
 */
using UnityEngine;

namespace Sky {
	public enum RequestState
	{
		Unsent,
		Sent,
		Complete,
		Stale
	}

	public enum LongLivedEventType
	{
		/// <summary>
		/// None is pinned to 0, so a default-initialised LongLivedEventType is None.
		/// </summary>
		None = 0,
		ThirdPartyReward,
		ThirdPartyVideoValidation
	}

	public struct LongLivedEvent
	{
		public string _id;
		public string _rev;
		public string GameID;
		public LongLivedEventData Data;
		public double Time;
		public string Owner;
	}
}
