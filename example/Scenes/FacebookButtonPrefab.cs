// The Facebook button widget prefab (FacebookButtonWidget): its label, the login reward's amount in
// its container with the premium and standard currency icons; its button calls OnClickButton.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class FacebookButtonPrefab
{
    public static FacebookButtonWidget Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/FacebookButton");
        Button button = root.AddComponent<Button>();
        FacebookButtonWidget widget = root.AddComponent<FacebookButtonWidget>();
        button.onClick.AddPersistentListener(widget.OnClickButton);
        SceneBuild.Set(widget, "Text", SceneBuild.UI<TextMeshProUGUI>(root, "Label"));
        GameObject incentive = SceneBuild.UI(root, "Incentive");
        SceneBuild.Set(widget, "IncentiveAmountContainer", incentive);
        SceneBuild.Set(widget, "IncentiveAmount", SceneBuild.UI<TextMeshProUGUI>(incentive, "Amount"));
        SceneBuild.Set(widget, "PremiumCurrencyImage", SceneBuild.UI(incentive, "Premium"));
        SceneBuild.Set(widget, "StandardCurrencyImage", SceneBuild.UI(incentive, "Standard"));
        return widget;
    }
}
