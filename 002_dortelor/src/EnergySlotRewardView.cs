/*
 * Shows a slot reward amount, fixed or drawn from a stepped range, and turns on only the amount
 * views whose band fits the energy type and value. SetRandom stores a random source, and Shuffle
 * redraws from it until SetAmount is called with final true. The static callbacks hide pooled
 * views on create and recycle and reset them on spawn.
 */
using System.Collections.Generic;
using SportsData;
using SportsData.RandomExtensions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnergySlotRewardView : MonoBehaviour, SlotAnimationEvent.SlotItem
{
	[System.Serializable]
	public class Ranges
	{
		/// <summary>
		/// When true, this band's view also shows for zero, whatever the energy type.
		/// </summary>
		public bool catchZero;

		public int minAmount;

		/// <summary>
		/// Exclusive upper bound; minAmount is inclusive, so bounds of 10 and 20 show 10 through
		/// 19.
		/// </summary>
		public int maxAmount;

		public TextMeshProUGUI amountText;

		public GameObject amountView;
	}

	[SerializeField]
	private List<Ranges> ticketRanges;

	[SerializeField]
	private List<Ranges> energyRanges;

	private bool setAmount;

	private dortelor.tech.hhRandom random;

	private SteppedRange steppedRange;

	private EnergyType energyType;

	internal void SetAmount(int p, EnergyType energyType, bool final = true)
	{
		setAmount = final;
		this.energyType = energyType;
		UpdateView(p);
	}

	internal void SetRandom(dortelor.tech.hhRandom random, SteppedRange steppedRange, EnergyType energyType)
	{
		setAmount = false;
		this.random = random;
		this.energyType = energyType;
		this.steppedRange = steppedRange;
		UpdateView(random.Range(steppedRange));
	}

	private void UpdateView(int value)
	{
		// Uses the same index into energyRanges, so that list needs at least as many entries as
		// ticketRanges.
		for (int i = 0; i < ticketRanges.Count; i++)
		{
			if (ticketRanges[i].amountText != null)
			{
				ticketRanges[i].amountText.text = value.ToString();
			}
			if (energyRanges[i].amountText != null)
			{
				energyRanges[i].amountText.text = value.ToString();
			}
			ticketRanges[i].amountView.SetActive(energyType == EnergyType.TICKET && value >= ticketRanges[i].minAmount && value < ticketRanges[i].maxAmount || (ticketRanges[i].catchZero && value == 0));
			energyRanges[i].amountView.SetActive(energyType == EnergyType.ENERGY && value >= energyRanges[i].minAmount && value < energyRanges[i].maxAmount || (energyRanges[i].catchZero && value == 0));
		}
	}

	public void Shuffle()
	{
		// Redraws only while no final amount is set and SetRandom has supplied a source.
		if (!setAmount && random != null)
		{
			UpdateView(random.Range(steppedRange));
		}
	}

	public Transform GetTransform()
	{
		return base.transform;
	}

	public static void OnOfferRecycle(Component component)
	{
		component.gameObject.SetActive(false);
	}

	public static void OnOfferCreate(Component component)
	{
		component.gameObject.SetActive(false);
	}

	public static void OnOfferSpawn(Component component)
	{
		component.gameObject.SetActive(true);
		component.gameObject.RectTransform().localScale = Vector3.one;
		component.gameObject.RectTransform().anchoredPosition3D = Vector3.zero;
	}
}
