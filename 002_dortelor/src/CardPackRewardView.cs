using SportsData;
using UnityEngine;

/// <summary>
/// A card pack reward: shows the picture of its bundle type (one of the view's pack pictures by
/// the bundle's ImageIndex). While Enabled it takes the player's swipe that opens it.
/// </summary>
public class CardPackRewardView : GeneralRewardView
{
	[SerializeField] private GameObject[] packImages = new GameObject[0];

	public bool Enabled { get; set; }

	public void SetPackType(RewardBundleTypes bundleType)
	{
		int index = bundleType != null ? bundleType.ImageIndex : -1;
		for (int i = 0; i < packImages.Length; i++)
		{
			packImages[i].SetActive(i == index);
		}
	}

	public override void Reset()
	{
		base.Reset();
		Enabled = false;
		SetPackType(null);
	}
}
