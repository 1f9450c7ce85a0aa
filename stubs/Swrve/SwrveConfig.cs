// Stand-in for the Swrve SDK's configuration: keeps the values the game sets.
using UnityEngine;

namespace Swrve
{
	public class SwrveConfig
	{
		public string UserId;
		public Color DefaultBackgroundColor;
		public bool PushNotificationEnabled;
		public string GCMSenderId;
		public string GCMPushNotificationTitle;
		public bool AutoDownloadCampaignsAndResources = true;
	}
}
