// The pack opening scene ("MultiPurchase"): Root_MultiPurchase holds UIScreen_MultiPurchase (with
// its Animation, and the InvokeEvent that readies the pack for the swipe when the screen comes in),
// the pack, the swipe area and the swipe tutorial, the card pile (ten places, each an animator with
// the card states the reveal waits for, a card back with one material a rank and a card proxy), the
// rank summary panel and its row prefab, the review scroller, the sell button prefab (which sells
// the selected card) and the Done and Review buttons.
// Beside it the scene holds the stadium fireworks (StadiumFireworksManager) with its two shows.
using System.Collections.Generic;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MultiPurchaseScene
{
    public static void Build()
    {
        StadiumFireworksManager fireworks = SceneBuild.Child<StadiumFireworksManager>(null, "StadiumFireworks");
        fireworks.Shows = new[] { SceneBuild.Child(fireworks.gameObject, "GameWin"), SceneBuild.Child(fireworks.gameObject, "GameTie") };

        GameObject root = SceneBuild.UI(null, "Root_MultiPurchase");
        root.SetActive(false);
        root.AddComponent<Animation>();
        UIScreen_MultiPurchase screen = root.AddComponent<UIScreen_MultiPurchase>();

        CardPackRewardView pack = GeneralRewardsScene.CardPackView(root);
        pack.gameObject.SetActive(true);
        SceneBuild.Set(screen, "CardPackView", pack);
        InvokeEvent ready = root.AddComponent<InvokeEvent>();
        UnityEvent readyEvent = new UnityEvent();
        readyEvent.AddListener(() => pack.Enabled = true);
        SceneBuild.Set(ready, "onInvoke", readyEvent);
        ready.enabled = false;

        GameObject swipe = SceneBuild.UI(root, "SwipeArea");
        swipe.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 300f);
        SceneBuild.Set(screen, "packSwipeArea", swipe);
        SceneBuild.Set(screen, "packOpeningTutorial", SceneBuild.UI<CanvasGroup>(root, "SwipeTutorial").gameObject);

        GameObject pile = SceneBuild.UI(root, "CardPile");
        List<Material> gradients = new List<Material>();
        for (ItemRank rank = ItemRank.Bronze; rank <= ItemRank.Legend; rank++)
        {
            gradients.Add(new Material((Shader)null) { name = rank.ToString() });
        }
        CardProxy[] proxies = new CardProxy[10];
        for (int i = 0; i < proxies.Length; i++)
        {
            GameObject place = SceneBuild.UI(pile, "Card" + i);
            Animator animator = place.AddComponent<Animator>();
            Host.AddAnimatorTransition(animator, null, "reset", "cardIdle");
            Host.AddAnimatorTransition(animator, null, "packOpened", "cardIn_Wait");
            Host.AddAnimatorTransition(animator, "cardIn_Wait", "showPlayer", "card_PresentCard");
            Host.AddAnimatorTransition(animator, "card_PresentCard", "fadeCard", "cardIn_Wait");
            CardBack back = SceneBuild.UI<CardBack>(place, "CardBack");
            back.gameObject.AddComponent<Image>();
            SceneBuild.Set(back, "_RankGradients", new List<Material>(gradients));
            proxies[i] = SceneBuild.UI<CardProxy>(place, "Proxy");
        }
        SceneBuild.Set(screen, "_CardPile", pile);
        SceneBuild.Set(screen, "CardProxies", proxies);

        SceneBuild.Set(screen, "_SummaryPanel", SceneBuild.UI(root, "Summary"));
        SceneBuild.Set(screen, "_SummaryItem", CardRankSummaryItemPrefab.Build());

        CardScroller scroller = SceneBuild.UI<CardScroller>(root, "CardScroller");
        scroller.vertical = false;
        scroller.OnHighlightItem = new UnityEvent();
        scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 400f);
        SceneBuild.Set(scroller, "cardProxyPrefab", CardProxyPrefab.Build());
        SceneBuild.Set(screen, "_CardScroller", scroller);
        GameObject sell = SceneBuild.UIPrefab("UI/ConfirmSellButton");
        SceneBuild.UI<TextMeshProUGUI>(sell, "TMPro_SellValue");
        Button sellButton = sell.AddComponent<Button>();
        sellButton.onClick.AddPersistentListener(screen.SellSelectedCard);
        SceneBuild.Set(screen, "_ConfirmSellButtonPrefab", sellButton);

        Button review = SceneBuild.UI<Button>(root, "Review");
        review.onClick.AddPersistentListener(screen.Button_Review);
        SceneBuild.Set(screen, "_ReviewButton", review);
        SceneBuild.UI<Button>(root, "Done").onClick.AddPersistentListener(screen.Button_Done);
        root.SetActive(true);
    }
}
