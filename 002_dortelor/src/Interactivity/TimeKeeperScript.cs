using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Keeper of the game's time scale: sets it at once or blends it to a new value over real time,
	/// and gives the real (unscaled) time of the last frame for things that must move while the
	/// game is slowed or paused. The first use makes the keeper if the scene holds none.
	/// </summary>
	public class TimeKeeperScript : MonoBehaviour
	{
		static TimeKeeperScript sInstance;

		float mStartScale = 1.0f;
		float mTargetScale = 1.0f;
		float mBlendTime;
		float mBlendElapsed;
		bool mBlending;

		public static TimeKeeperScript Instance
		{
			get
			{
				if (sInstance == null)
				{
					GameObject keeper = new GameObject("TimeKeeper");
					DontDestroyOnLoad(keeper);
					sInstance = keeper.AddComponent<TimeKeeperScript>();
				}
				return sInstance;
			}
		}

		/// <summary>
		/// Real seconds of the last frame, whatever the time scale.
		/// </summary>
		public float realDeltaTime
		{
			get { return Time.unscaledDeltaTime; }
		}

		void Awake()
		{
			sInstance = this;
		}

		void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		/// <summary>
		/// A blend time of zero or less sets the scale at once.
		/// </summary>
		public void SetTimeScale(float scale, float blendTime = 0.25f)
		{
			mTargetScale = scale;
			if (blendTime <= 0.0f)
			{
				mBlending = false;
				Time.timeScale = scale;
				return;
			}
			mStartScale = Time.timeScale;
			mBlendTime = blendTime;
			mBlendElapsed = 0.0f;
			mBlending = true;
		}

		void Update()
		{
			if (!mBlending)
			{
				return;
			}
			mBlendElapsed += realDeltaTime;
			Time.timeScale = Mathf.Lerp(mStartScale, mTargetScale, mBlendElapsed / mBlendTime);
			if (mBlendElapsed >= mBlendTime)
			{
				mBlending = false;
			}
		}
	}
}
