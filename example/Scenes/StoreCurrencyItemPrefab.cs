// A currency pack tile of the store (PurchaseStoreItem; the premium and the secondary tab each have
// one): amount, price, notice, icon, the energy bonus badge "BG_EnergyTab" and the tile's button.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StoreCurrencyItemPrefab
{
    public static GameObject Build(string path)
    {
        GameObject root = SceneBuild.UIPrefab(path);
        root.AddComponent<Button>();
        PurchaseStoreItem item = root.AddComponent<PurchaseStoreItem>();
        SceneBuild.Set(item, "amountLabel", SceneBuild.UI<TextMeshProUGUI>(root, "Amount"));
        SceneBuild.Set(item, "priceLabel", SceneBuild.UI<TextMeshProUGUI>(root, "Price"));
        GameObject notice = SceneBuild.UI(root, "Notice");
        SceneBuild.Set(item, "noticeContainer", notice);
        SceneBuild.Set(item, "noticeLabel", SceneBuild.UI<TextMeshProUGUI>(notice, "Text"));
        SceneBuild.Set(item, "icon", SceneBuild.UI<Image>(root, "Icon"));
        SceneBuild.UI<TextMeshProUGUI>(SceneBuild.UI(root, "BG_EnergyTab"), "Value");
        return root;
    }
}
