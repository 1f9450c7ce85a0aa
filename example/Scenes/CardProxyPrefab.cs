// The card proxy prefab: one entry of a card scroller, the card of its item docked in it; the size
// of the entry is the space a small card takes.
using UnityEngine;

public static class CardProxyPrefab
{
    public static CardProxy Build()
    {
        GameObject root = SceneBuild.UIPrefab("Cards/CardProxy");
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(180f, 260f);
        return root.AddComponent<CardProxy>();
    }
}
