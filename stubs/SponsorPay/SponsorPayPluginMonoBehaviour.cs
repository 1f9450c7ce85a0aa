// Stand-in for the SponsorPay plugin's Unity component, which owns the plugin instance.
using UnityEngine;

namespace SponsorPay
{
	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		public static SponsorPayPlugin PluginInstance;

		void Awake()
		{
			PluginInstance = new SponsorPayPlugin();
		}
	}
}
