using System.Collections.Generic;
using UnityEngine;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// Lays out the probability targets of a moment from the pool of target discs the
	/// interactivity manager made. A card shows as many targets as its rank earns
	/// (NumberTargetsToUse), target i of type (TargetTypes)i, each with the chance of success the
	/// card gets on that type and scaled by RelativeTargetScales.
	/// </summary>
	public class ProbabilityTargetManager
	{
		public class TargetParams
		{
			public float MomentScale = 1.0f;
			/// <summary>
			/// Chance of success in percent.
			/// </summary>
			public float TargetProbability;
			public TargetTypes Type = TargetTypes.Nil;
		}

		List<GameObject> mPool;
		List<NetTrigger> mShown = new List<NetTrigger>();

		public ProbabilityTargetManager(List<GameObject> targetPool)
		{
			mPool = targetPool;
		}

		public List<NetTrigger> ShownTargets
		{
			get { return mShown; }
		}

		/// <summary>
		/// Places the targets side by side around center, one 'across' apart.
		/// </summary>
		public void ShowTargets(PlayerData player, int playerDifference, float momentScale, Vector3 center, Vector3 across)
		{
			HideTargets();

			TargetTunables tuning = Util.Tuning.GeneralTuning.TargetTuning;
			int count = 1;
			if (tuning.NumberTargetsToUse != null && tuning.NumberTargetsToUse.ContainsKey(player.rank))
			{
				count = tuning.NumberTargetsToUse[player.rank];
			}
			count = Mathf.Clamp(count, 1, Mathf.Min(mPool.Count, (int)TargetTypes.Nil));

			for (int i = 0; i < count; ++i)
			{
				NetTrigger target = mPool[i].GetComponent<NetTrigger>();
				TargetParams targetParams = new TargetParams();
				targetParams.Type = (TargetTypes)i;
				targetParams.TargetProbability = FootballGameScript.GetTargetProbability(targetParams.Type, player, playerDifference);
				float relativeScale = (tuning.RelativeTargetScales != null && i < tuning.RelativeTargetScales.Length) ? tuning.RelativeTargetScales[i] : 1.0f;
				targetParams.MomentScale = momentScale * relativeScale;

				target.TargetSetup(targetParams);
				target.transform.position = center + across * (i - (count - 1) * 0.5f);
				target.SetTargetHiddenState(false);
				mShown.Add(target);
			}
		}

		/// <summary>
		/// The shown target under the screen point, the last laid out first; null for none.
		/// </summary>
		public NetTrigger GetTargetAt(Vector3 screenPos, Camera camera)
		{
			for (int i = mShown.Count - 1; i >= 0; --i)
			{
				if (mShown[i].ContainsScreenPoint(screenPos, camera))
				{
					return mShown[i];
				}
			}
			return null;
		}

		public void HideTargets()
		{
			foreach (NetTrigger target in mShown)
			{
				target.SetTargetHiddenState(true);
			}
			mShown.Clear();
		}
	}
}
