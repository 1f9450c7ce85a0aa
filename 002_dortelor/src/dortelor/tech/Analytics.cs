using System.Collections.Generic;
using Swrve;

namespace dortelor.tech
{
	/// <summary>
	/// The game's analytics backend, sent through Swrve. Data added with AddEventData*, AddEventLevel
	/// and AddEventValue goes with the next SendEvent and is then cleared.
	/// </summary>
	public static class Analytics
	{
		/// <summary>
		/// Same values as SportsData.Analytics.AnalyticEventType, which arrives here as an int.
		/// </summary>
		public enum AnalyticEventType
		{
			CustomEvent = 0,
			PurchaseEvent,
			IAPEvent,
		}

		private static Dictionary<string, string> _payload = new Dictionary<string, string>();

		public static void AddEventDataString(string key, string value)
		{
			_payload[key] = value;
		}

		public static void AddEventDataInt(string key, int value)
		{
			_payload[key] = value.ToString();
		}

		public static void AddEventValue(int value)
		{
			_payload["value"] = value.ToString();
		}

		public static void AddEventLevel(byte level)
		{
			_payload["level"] = level.ToString();
		}

		public static void SendEvent(string name, byte level, int value, AnalyticEventType type)
		{
			if (level != 0)
				AddEventLevel(level);
			if (value != 0)
				AddEventValue(value);
			if (type != AnalyticEventType.CustomEvent)
				_payload["type"] = type.ToString();

			var payload = _payload;
			_payload = new Dictionary<string, string>();
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		}

		public static void UpdateUserProperties(Dictionary<string, string> attributes)
		{
			SwrveComponent.Instance.SDK.UserUpdate(attributes);
		}

		/// <summary>
		/// Push notifications need no permission prompt on Android, the platform of this build.
		/// </summary>
		public static void RequestPushPermissions()
		{
		}
	}
}
