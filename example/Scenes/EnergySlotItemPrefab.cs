// A reel item of the slot machine (EnergySlotRewardView): for tickets and for energy, a low (0..25,
// catching zero) and a high (30 and more) range, each a view with its amount label.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class EnergySlotItemPrefab
{
    public static EnergySlotRewardView Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/EnergySlotItem");
        EnergySlotRewardView view = root.AddComponent<EnergySlotRewardView>();
        SceneBuild.Set(view, "ticketRanges", Ranges(root, "Ticket"));
        SceneBuild.Set(view, "energyRanges", Ranges(root, "Energy"));
        return view;
    }

    private static List<EnergySlotRewardView.Ranges> Ranges(GameObject root, string name)
    {
        List<EnergySlotRewardView.Ranges> ranges = new List<EnergySlotRewardView.Ranges>();
        int[] bounds = { 0, 30, 100000 };
        for (int i = 0; i < 2; i++)
        {
            GameObject view = SceneBuild.UI(root, name + i);
            ranges.Add(new EnergySlotRewardView.Ranges
            {
                catchZero = i == 0,
                minAmount = bounds[i],
                maxAmount = bounds[i + 1],
                amountView = view,
                amountText = SceneBuild.UI<TextMeshProUGUI>(view, "Amount"),
            });
        }
        return ranges;
    }
}
