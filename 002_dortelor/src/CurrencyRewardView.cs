using TMPro;
using UnityEngine;

/// <summary>
/// Shows an amount of a currency reward.
/// </summary>
public class CurrencyRewardView : GeneralRewardView
{
	[SerializeField] private TextMeshProUGUI _amountText;

	public void SetAmount(int amount)
	{
		_amountText.text = amount.ToString();
	}

	public override void Reset()
	{
		base.Reset();
		_amountText.text = string.Empty;
	}
}
