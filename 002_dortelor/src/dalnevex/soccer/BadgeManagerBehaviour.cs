using UnityEngine;

namespace dalnevex.soccer
{
	/// <summary>
	/// The badges the UI puts on things that are new or waiting for the player.
	/// </summary>
	public class BadgeManagerBehaviour : MonoBehaviour
	{
		public enum BadgeType
		{
			None,
			CupModeRegion,
		}
	}
}
