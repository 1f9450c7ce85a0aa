// The Facebook like dialog prefab (ModalDialog_FacebookLike): the like button (OnClickLikeButton).
using UnityEngine;
using UnityEngine.UI;

public static class FacebookLikeDialogPrefab
{
    public static ModalDialog_FacebookLike Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/ModalDialog_FacebookLike");
        ModalDialog_FacebookLike dialog = root.AddComponent<ModalDialog_FacebookLike>();
        SceneBuild.UI<Button>(root, "Like").onClick.AddPersistentListener(dialog.OnClickLikeButton);
        return dialog;
    }
}
