/*
 * Sets the card back image's material to the gradient chosen for the assigned rank.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardBack : MonoBehaviour
{
	[SerializeField]	SportsData.ItemRank		_rank = SportsData.ItemRank.Common;
	[SerializeField]	List<Material>			_RankGradients = null;
	public void setRank(SportsData.ItemRank Rank)
	{
		_rank = Rank;
		UpdateGradient();
	}

	private void UpdateGradient()
	{
		// A rank past the list's end falls back to the first material; for example, rank index 4
		// with three materials uses index 0.
		Material mat = _RankGradients[0];
		if((int)_rank < _RankGradients.Count)
		{
			mat = _RankGradients[(int)_rank];
		}
		gameObject.GetComponent<UnityEngine.UI.Image>().material = mat;
	}
}
