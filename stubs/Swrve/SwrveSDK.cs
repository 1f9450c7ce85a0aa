// Stand-in for the Swrve SDK (analytics events, user properties, campaigns and in-app messages).
// The service is idle: events and user properties are kept in memory, there are no campaigns and
// no messages to show.
using System.Collections.Generic;
using Swrve.Messaging;

namespace Swrve
{
	public class SwrveSDK
	{
		public class NamedEventRecord
		{
			public string Name;
			public Dictionary<string, string> Payload;
		}

		public ISwrveCustomButtonListener GlobalCustomButtonListener;
		public ISwrveMessageListener GlobalMessageListener;

		public bool Initialised { get; private set; }
		public int AppId { get; private set; }
		public string UserId { get; private set; }

		/// <summary>
		/// Events sent so far, oldest first.
		/// </summary>
		public readonly List<NamedEventRecord> Events = new List<NamedEventRecord>();
		public readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		public int CampaignRefreshCount { get; private set; }

		internal void Init(int appId, string apiKey, SwrveConfig config)
		{
			AppId = appId;
			UserId = config != null ? config.UserId : null;
			Initialised = true;
		}

		public void NamedEvent(string name, Dictionary<string, string> payload = null)
		{
			Events.Add(new NamedEventRecord { Name = name, Payload = payload != null ? new Dictionary<string, string>(payload) : new Dictionary<string, string>() });
		}

		public void UserUpdate(Dictionary<string, string> attributes)
		{
			foreach (var kv in attributes)
				UserProperties[kv.Key] = kv.Value;
		}

		/// <summary>
		/// Asks the service for new campaigns and resources; there are none.
		/// </summary>
		public void RefreshUserResourcesAndCampaigns()
		{
			CampaignRefreshCount++;
		}
	}
}
