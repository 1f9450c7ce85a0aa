// The Facebook login dialog prefab (ModalDialog_FacebookLogin): the login reward's amount in its
// container with the premium and standard currency icons, and the login button (OnClickLogin).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class FacebookLoginDialogPrefab
{
    public static ModalDialog_FacebookLogin Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/ModalDialog_FacebookLogin");
        ModalDialog_FacebookLogin dialog = root.AddComponent<ModalDialog_FacebookLogin>();
        GameObject incentive = SceneBuild.UI(root, "Incentive");
        SceneBuild.Set(dialog, "IncentiveAmountContainer", incentive);
        SceneBuild.Set(dialog, "IncentiveAmount", SceneBuild.UI<TextMeshProUGUI>(incentive, "Amount"));
        SceneBuild.Set(dialog, "PremiumCurrencyImage", SceneBuild.UI(incentive, "Premium"));
        SceneBuild.Set(dialog, "StandardCurrencyImage", SceneBuild.UI(incentive, "Standard"));
        SceneBuild.UI<Button>(root, "Login").onClick.AddPersistentListener(dialog.OnClickLogin);
        return dialog;
    }
}
