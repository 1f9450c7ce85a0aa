/*
 * Shows one child ring per difficulty: Awake collects every child in order, and SetupPog hides
 * them all, then activates the one for the level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactivity
{
	public class PogScript : MonoBehaviour 
	{
		List<GameObject> rings = new List<GameObject>();

		void Awake()
		{
		    for (int i = 0; i < transform.childCount; ++i)
			{
				rings.Add(transform.GetChild(i).gameObject);
			}
		}

		public void SetupPog(SportsData.DifficultyLevel level)
		{
			for (int i = 0; i < rings.Count; ++i)
			{
				rings[i].SetActive(false);
			}

			// Easy through Hard map to children 0 to 4, so Hard needs five; unmatched levels stay
			// at 0.
			int iPogIndex = 0;
			if(level == SportsData.DifficultyLevel.Hard)
				iPogIndex = 4;
			else if(level == SportsData.DifficultyLevel.MedHard)
				iPogIndex = 3;
			else if(level == SportsData.DifficultyLevel.Medium)
				iPogIndex = 2;
			else if(level == SportsData.DifficultyLevel.MedEasy)
				iPogIndex = 1;
			else if(level == SportsData.DifficultyLevel.Easy)
				iPogIndex = 0;

			rings[iPogIndex].SetActive(true);
		}
    }
} // namespace interact		
