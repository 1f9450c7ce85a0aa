// The message dialog prefab (UI_Modal_Dialog): title and body labels, a row and a column for
// buttons, and the button prefab with its label.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ModalDialogPrefab
{
    public static UI_Modal_Dialog Build()
    {
        GameObject buttonRoot = SceneBuild.Prefab("UI/UI_Modal_Dialog_Button");
        Button button = buttonRoot.AddComponent<Button>();
        SceneBuild.Child<TextMeshProUGUI>(buttonRoot, "Label");

        GameObject root = SceneBuild.Prefab("UI/UI_Modal_Dialog");
        UI_Modal_Dialog dialog = root.AddComponent<UI_Modal_Dialog>();
        SceneBuild.Set(dialog, "titleLabel", SceneBuild.Child<TextMeshProUGUI>(root, "Title"));
        SceneBuild.Set(dialog, "bodyLabel", SceneBuild.Child<TextMeshProUGUI>(root, "Body"));
        SceneBuild.Set(dialog, "horizontalButtonRoot", SceneBuild.Child(root, "ButtonsHorizontal").transform);
        SceneBuild.Set(dialog, "verticalButtonRoot", SceneBuild.Child(root, "ButtonsVertical").transform);
        SceneBuild.Set(dialog, "buttonPrefab", button);
        return dialog;
    }
}
