using dortelor.tech.ui;
using SportsData;
using TMPro;
using UnityEngine;

/// <summary>
/// The store tile that tells of the running energy purchase bonus; tapping it shows the bonus
/// text. It sells nothing.
/// </summary>
public class IAPUIEnergyPurchaseBonusInfoItem : IAPUIItem
{
	private PurchaseBonus _bonus;

	public void Configure(PurchaseBonus bonus)
	{
		_bonus = bonus;
		TextMeshProUGUI label = GetComponentInChildren<TextMeshProUGUI>(true);
		if (label != null && bonus != null && !string.IsNullOrEmpty(bonus.PopupTextLocId))
		{
			label.text = LocalizationHelper.Localize(bonus.PopupTextLocId, "Store Items");
		}
	}

	public override void PerformTransaction()
	{
		if (_bonus != null && !string.IsNullOrEmpty(_bonus.PopupTextLocId))
		{
			ModalDialogManager.Instance.ShowInformationDialog(
				LocalizationHelper.Localize("ENERGY_BONUS_TITLE", "Store Items"),
				LocalizationHelper.Localize(_bonus.PopupTextLocId, "Store Items"),
				null);
		}
		PurchaseManager.Instance.FinishTransaction();
	}
}
