using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Base of the managers of the interactive mini-games played in a match. The manager of the
	/// match being played registers itself on Awake and leaves on OnDestroy.
	/// </summary>
	public abstract class InteractivityManager : MonoBehaviour
	{
		private static InteractivityManager _current;

		/// <summary>
		/// True while a match's interactive part is loaded.
		/// </summary>
		public static bool IsInInteractivy()
		{
			return _current != null;
		}

		protected virtual void Awake()
		{
			_current = this;
		}

		protected virtual void OnDestroy()
		{
			if (_current == this)
				_current = null;
		}
	}
}
