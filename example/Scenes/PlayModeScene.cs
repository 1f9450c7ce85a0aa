// The home scene ("PlayMode"): Root_PlayMode holds the main screen (UIScreen_Main) with the team
// widget, the place a swapped-in card flies to, the lineup's slots, the overcharge play button and
// the lineup tutorials' highlight (off until a tutorial shows it). Beside it the scene holds the
// card manager with the card prefabs.
using System;
using System.Reflection;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PlayModeScene
{
    public static void Build()
    {
        CardManager cards = SceneBuild.Child<CardManager>(null, "CardManager");
        SceneBuild.Set(cards, "playerCardPrefab", PlayerCardPrefab.Build());
        SceneBuild.Set(cards, "boostCardPrefab", BoostCardPrefab.Build());

        GameObject root = SceneBuild.UI(null, "Root_PlayMode");
        root.SetActive(false);
        UIScreen_Main main = root.AddComponent<UIScreen_Main>();
        SceneBuild.Set(main, "teamInfo", TeamInfoWidget(root, "TeamInfo", TeamType.User));
        SceneBuild.Set(main, "swapCardTarget", SceneBuild.UI(root, "SwapCardTarget").transform);

        GameObject lineup = SceneBuild.UI(root, "Lineup");
        RectTransform[] slots = new RectTransform[7];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = SceneBuild.UI(lineup, ((TeamSlotType)i).ToString()).GetComponent<RectTransform>();
        }
        CardSelectTutorial(root, "EvolveTutorial", 0, slots);
        CardSelectTutorial(root, "BoostTutorial", 1, slots);

        GameObject play = SceneBuild.UI(root, "PlayWithOverCharge");
        Button playButton = play.AddComponent<Button>();
        PlayWithOverChargeButton overCharge = play.AddComponent<PlayWithOverChargeButton>();
        playButton.onClick.AddPersistentListener(overCharge.BtnClicked);
        SceneBuild.Set(overCharge, "batteryGame", SceneBuild.UI(play, "BatteryGame"));
        SceneBuild.Set(overCharge, "batteryEvent", SceneBuild.UI(play, "BatteryEvent"));
        SceneBuild.Set(overCharge, "energyRequirement", SceneBuild.UI<TextMeshProUGUI>(play, "EnergyRequirement"));
        SceneBuild.Set(overCharge, "eventEnergyBackground", SceneBuild.UI(play, "EventEnergyBackground"));
        SceneBuild.Set(overCharge, "parentScreen", main);
        root.SetActive(true);
    }

    /// <summary>
    /// A team's widget: record, rating, shield (its image with the material the team texture goes
    /// on), name and the customize button.
    /// </summary>
    public static TeamInfoWidgetBehaviour TeamInfoWidget(GameObject parent, string name, TeamType teamType)
    {
        GameObject go = SceneBuild.UI(parent, name);
        TeamInfoWidgetBehaviour widget = go.AddComponent<TeamInfoWidgetBehaviour>();
        GameObject record = SceneBuild.UI(go, "Record");
        widget.RecordContainerGO = record;
        widget.RecordText = SceneBuild.UI<TextMeshProUGUI>(record, "Text");
        TeamRatingWidgetBehaviour rating = SceneBuild.UI<TeamRatingWidgetBehaviour>(go, "Rating");
        SceneBuild.Set(rating, "ratingLabel", SceneBuild.UI<TextMeshProUGUI>(rating.gameObject, "Value"));
        SceneBuild.Set(widget, "TeamRating", rating);
        LogoShield logo = SceneBuild.UI<LogoShield>(go, "Logo");
        Image shield = logo.gameObject.AddComponent<Image>();
        shield.material = new Material((Shader)null) { name = "Shield" };
        SceneBuild.Set(logo, "shieldGraphic", shield);
        SceneBuild.Set(widget, "Logo", logo);
        SceneBuild.Set(widget, "TeamName", SceneBuild.UI<TextMeshProUGUI>(go, "TeamName"));
        SceneBuild.Set(widget, "TeamType", teamType);
        SceneBuild.Set(widget, "CustomizeButton", SceneBuild.UI<Button>(go, "Customize"));
        return widget;
    }

    /// <summary>
    /// The highlight of a lineup tutorial (type 0 evolve, 1 boost), off until the tutorial shows it;
    /// one container a lineup slot.
    /// </summary>
    private static void CardSelectTutorial(GameObject parent, string name, int type, RectTransform[] slots)
    {
        GameObject go = SceneBuild.UI(parent, name);
        go.SetActive(false);
        UI_MainScreen_CardSelectTutorial tutorial = go.AddComponent<UI_MainScreen_CardSelectTutorial>();
        Type tutorialType = typeof(UI_MainScreen_CardSelectTutorial);
        Type containerType = tutorialType.GetNestedType("RoleContainer", BindingFlags.NonPublic);
        Array containers = Array.CreateInstance(containerType, slots.Length);
        for (int i = 0; i < slots.Length; i++)
        {
            object container = Activator.CreateInstance(containerType);
            containerType.GetField("container").SetValue(container, slots[i]);
            containerType.GetField("slot").SetValue(container, (TeamSlotType)i);
            containers.SetValue(container, i);
        }
        SceneBuild.Set(tutorial, "PlayerContainers", containers);
        SceneBuild.Set(tutorial, "tutorialType", Enum.ToObject(tutorialType.GetNestedType("TutorialType", BindingFlags.NonPublic), type));
        SceneBuild.Set(tutorial, "highlightSlot", SceneBuild.UI(go, "Highlight").GetComponent<RectTransform>());
    }
}
