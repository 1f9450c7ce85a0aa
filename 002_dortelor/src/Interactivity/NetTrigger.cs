using System.Collections;
using UnityEngine;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// A probability target disc of an interactive moment. It keeps its target type and chance of
	/// success, shows the chance as a pie (percent filled, 0..100) and tells whether a screen point
	/// falls on it. GetInstance gives the target last made visible.
	/// </summary>
	public class NetTrigger : MonoBehaviour
	{
		/// <summary>
		/// The pie mesh; its material's "_FillAmount" (0..100) shows the chance.
		/// </summary>
		public Renderer PieRenderer;

		static NetTrigger sShown;

		TargetTypes mType = TargetTypes.Nil;
		float mProbability;
		float mPiePercent;
		bool mHidden = true;

		public static GameObject GetInstance()
		{
			return sShown != null ? sShown.gameObject : null;
		}

		public TargetTypes TargetType
		{
			get { return mType; }
		}

		/// <summary>
		/// Chance of success in percent.
		/// </summary>
		public float Probability
		{
			get { return mProbability; }
		}

		public bool IsHidden
		{
			get { return mHidden; }
		}

		public void TargetSetup(ProbabilityTargetManager.TargetParams targetParams)
		{
			mType = targetParams.Type;
			mProbability = targetParams.TargetProbability;
			transform.localScale = Vector3.one * targetParams.MomentScale;
			SetPie(targetParams.TargetProbability, false);
		}

		public void SetTargetHiddenState(bool hidden)
		{
			mHidden = hidden;
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = !hidden;
			}

			if (!hidden)
			{
				sShown = this;
			}
			else if (sShown == this)
			{
				sShown = null;
			}
		}

		/// <summary>
		/// Animated fills take half a second of game time.
		/// </summary>
		public void SetPie(float percent, bool animate)
		{
			if (animate && gameObject.activeInHierarchy)
			{
				StartCoroutine(AnimatePie(percent, 0.5f, false));
			}
			else
			{
				ApplyPie(percent);
			}
		}

		/// <summary>
		/// Fills the pie from its current percent to toPercent over time seconds, of real time when
		/// realTime is set (so it runs while the game is paused), else of game time.
		/// </summary>
		public IEnumerator AnimatePie(float toPercent, float time, bool realTime)
		{
			float fromPercent = mPiePercent;
			float elapsed = 0.0f;
			while (elapsed < time)
			{
				elapsed += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
				ApplyPie(Mathf.Lerp(fromPercent, toPercent, elapsed / time));
				yield return null;
			}
			ApplyPie(toPercent);
		}

		/// <summary>
		/// A hidden target is never hit. The disc's collider bounds, as the camera sees them, make
		/// the area that counts.
		/// </summary>
		public bool ContainsScreenPoint(Vector3 screenPos, Camera camera)
		{
			if (mHidden)
			{
				return false;
			}
			Bounds bounds = GetComponent<Collider>().bounds;
			return Util.ObjectBoundsAsScreenRect(bounds, camera).Contains(screenPos);
		}

		void ApplyPie(float percent)
		{
			mPiePercent = Mathf.Clamp(percent, 0.0f, 100.0f);
			if (PieRenderer != null)
			{
				PieRenderer.material.SetFloat("_FillAmount", mPiePercent);
			}
		}
	}
}
