using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// A random generator whose position can be saved and restored, so a sequence of draws can be
	/// replayed (for example on the server, from the state the client sent).
	/// </summary>
	public interface IRandom
	{
		/// <summary>
		/// A saved generator position; each generator has its own concrete state type.
		/// </summary>
		public abstract class State
		{
		}

		/// <summary>
		/// Draws n keys, each with probability weight / sum of weights (with replacement).
		/// </summary>
		IList<T> DiscretePDF<T>(IDictionary<T, int> pdf, int n = 1);

		/// <summary>
		/// n different items of the list in random order; the list is left as it is.
		/// </summary>
		IList<T> ChooseN<T>(IList<T> items, int n);

		/// <summary>
		/// Puts the list into random order in place.
		/// </summary>
		void Shuffle<T>(IList<T> items);

		State GetState();

		void SetState(State state);
	}
}
