using System.Collections.Generic;
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Plays the non-interactive sequences (cutscenes) of a match, such as the stadium intro. An
	/// NIS is a prefab loaded from Resources "NIS/&lt;key&gt;"; its Animation's clip gives how long
	/// it runs in game time. While it plays, each actor of the actor table whose key names a child
	/// of the NIS is carried by that child; ResetNISObjects gives the actors back and drops the
	/// instances. Preloading only queues the load, which happens one NIS a frame while the player
	/// is active (or at once when an NIS is played); GetPendingAnimationLoading counts the loads
	/// still queued.
	/// </summary>
	public class NISPlayer : MonoBehaviour
	{
		public class NISParameters
		{
			public string nisKey;
			public Dictionary<string, List<GameObject>> actorGOTable;
			public InteractivityManager externalInterface;
			/// <summary>
			/// Parent of loaded NIS instances that wait to be played.
			/// </summary>
			public GameObject tempObjects;
			/// <summary>
			/// Parent of the NIS instance while it plays.
			/// </summary>
			public GameObject tempObjectsNIS;
		}

		public event CutsceneOverEventHandler CutsceneOverEvent;

		static int sPendingLoads;

		Queue<string> mLoadQueue = new Queue<string>();
		Dictionary<string, GameObject> mLoaded = new Dictionary<string, GameObject>();
		List<KeyValuePair<Transform, Transform>> mCarriedActors = new List<KeyValuePair<Transform, Transform>>();
		GameObject mPlaying;
		float mTimeLeft;

		public static int GetPendingAnimationLoading()
		{
			return sPendingLoads;
		}

		public void PreloadExplicitNIS(string nisKey)
		{
			if (!mLoaded.ContainsKey(nisKey) && !mLoadQueue.Contains(nisKey))
			{
				mLoadQueue.Enqueue(nisKey);
				sPendingLoads++;
			}
		}

		public bool IsNISPlaying()
		{
			return mPlaying != null && mTimeLeft > 0.0f;
		}

		/// <summary>
		/// An NIS that has no prefab plays nothing; IsNISPlaying stays false.
		/// </summary>
		public void PlayNISExplicitly(string nisKey, NISParameters sceneParams)
		{
			GameObject nis = Load(nisKey, sceneParams.tempObjects != null ? sceneParams.tempObjects.transform : transform);
			if (nis == null)
			{
				Debug.LogWarning("NISPlayer: no NIS named " + nisKey);
				return;
			}

			mPlaying = nis;
			nis.transform.SetParent(sceneParams.tempObjectsNIS != null ? sceneParams.tempObjectsNIS.transform : transform, false);
			nis.SetActive(true);

			if (sceneParams.actorGOTable != null)
			{
				foreach (KeyValuePair<string, List<GameObject>> actor in sceneParams.actorGOTable)
				{
					Transform slot = Util.FindChildRecursive(nis.transform, actor.Key);
					if (slot == null || actor.Value.Count == 0)
					{
						continue;
					}
					Transform actorTransform = actor.Value[0].transform;
					mCarriedActors.Add(new KeyValuePair<Transform, Transform>(actorTransform, actorTransform.parent));
					actorTransform.SetParent(slot, false);
					actorTransform.localPosition = Vector3.zero;
					actorTransform.localRotation = Quaternion.identity;
				}
			}

			Animation anim = nis.GetComponent<Animation>();
			mTimeLeft = 0.0f;
			if (anim != null && anim.clip != null)
			{
				anim.Play(anim.clip.name);
				mTimeLeft = anim.clip.length;
			}
		}

		/// <summary>
		/// Gives the carried actors back to their parents and destroys the NIS instances.
		/// </summary>
		public void ResetNISObjects()
		{
			foreach (KeyValuePair<Transform, Transform> carried in mCarriedActors)
			{
				if (carried.Key != null)
				{
					carried.Key.SetParent(carried.Value, false);
				}
			}
			mCarriedActors.Clear();

			foreach (GameObject nis in mLoaded.Values)
			{
				Destroy(nis);
			}
			mLoaded.Clear();
			mPlaying = null;
			mTimeLeft = 0.0f;
		}

		GameObject Load(string nisKey, Transform parent)
		{
			GameObject nis;
			if (mLoaded.TryGetValue(nisKey, out nis))
			{
				return nis;
			}

			if (mLoadQueue.Contains(nisKey))
			{
				List<string> rest = new List<string>(mLoadQueue);
				rest.Remove(nisKey);
				mLoadQueue = new Queue<string>(rest);
				sPendingLoads--;
			}

			GameObject prefab = Resources.Load<GameObject>("NIS/" + nisKey);
			if (prefab == null)
			{
				return null;
			}
			nis = (GameObject)Instantiate(prefab);
			nis.name = nisKey;
			nis.SetActive(false);
			nis.transform.SetParent(parent, false);
			mLoaded[nisKey] = nis;
			return nis;
		}

		void Update()
		{
			if (mLoadQueue.Count > 0)
			{
				string nisKey = mLoadQueue.Dequeue();
				sPendingLoads--;
				Load(nisKey, transform);
			}

			if (mPlaying != null && mTimeLeft > 0.0f)
			{
				mTimeLeft -= Time.deltaTime;
				if (mTimeLeft <= 0.0f && CutsceneOverEvent != null)
				{
					CutsceneOverEvent();
				}
			}
		}

		void OnDestroy()
		{
			sPendingLoads -= mLoadQueue.Count;
			mLoadQueue.Clear();
		}
	}
}
