using UnityEngine;

namespace dortelor.tech
{
	/// <summary>
	/// Tell Swrve to refresh resources.
	/// </summary>
	public class ForceSwrveRefreshUserResourcesAndCampaigns : EventManager.BaseEvent { }
}
