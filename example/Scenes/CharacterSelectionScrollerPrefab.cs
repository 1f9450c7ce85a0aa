// The character selection scroller prefab (GeneralScroller): a horizontal strip 500 wide showing
// the chosen item with two on each side; and its item prefab (CharacterSelectionScrollItemBehavior).
using UnityEngine;
using UnityEngine.Events;

public static class CharacterSelectionScrollerPrefab
{
    public static GeneralScroller Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/CharacterSelectionScroller");
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 200f);
        GeneralScroller scroller = root.AddComponent<GeneralScroller>();
        SceneBuild.Set(scroller, "backgroundItemCount", 2);
        SceneBuild.Set(scroller, "showPreceeding", true);
        scroller.OnItemHighlighted = new UnityEvent();
        return scroller;
    }

    public static CharacterSelectionScrollItemBehavior BuildItem()
    {
        GameObject root = SceneBuild.UIPrefab("UI/CharacterSelectionItem");
        return root.AddComponent<CharacterSelectionScrollItemBehavior>();
    }
}
