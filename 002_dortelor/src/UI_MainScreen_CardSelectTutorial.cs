/*
 * Moves a tutorial highlight onto the lineup card of one player. In Awake, the serialized tutorial
 * type chooses which tutorial query supplies the player, evolvable or boostable. If a player is
 * returned, its team slot is matched against the configured containers, and the highlight is
 * reparented into the first match and stretched to fill it.
 */
using System;
using UnityEngine;

public class UI_MainScreen_CardSelectTutorial : MonoBehaviour
{
    [Serializable]
    private struct RoleContainer
    {
        [SerializeField] public RectTransform           container;
        [SerializeField] public SportsData.TeamSlotType slot;
    }

    private enum TutorialType
    {
        EvolveTutorial,
        BoostTutorial,
    }

    [SerializeField] private RoleContainer[] PlayerContainers;
    [SerializeField] private TutorialType    tutorialType;

    [SerializeField] private RectTransform highlightSlot;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void Awake()
    {
        SportsData.PlayerData player = null;
        if (tutorialType == TutorialType.EvolveTutorial)
        {
            player = TutorialManagerBehaviour.TutorialGetLineupEvolvablePlayer();
        }
        else if (tutorialType == TutorialType.BoostTutorial)
        {
            player = TutorialManagerBehaviour.TutorialGetLineupBoostablePlayer();
        }

        // A null player, from either query or an unmatched type, leaves the highlight untouched.
        if (player != null)
        {
            SetupCardHighlight(player.teamSlot);
        }
    }


    private void SetupCardHighlight(SportsData.TeamSlotType playerSlot)
    {
        // The first container with a matching slot wins. With no match, the highlight stays where
        // it was.
        foreach (RoleContainer player in PlayerContainers)
        {
            if (player.slot == playerSlot)
            {
                // Assigning parent keeps the world position, so the lines below reset local
                // placement relative to the new container.
                highlightSlot.parent           = player.container.transform;
                highlightSlot.anchoredPosition3D     = new Vector3(0, 0, -6);
                highlightSlot.localScale       = Vector3.one;
                // Full-range anchors with a zero sizeDelta make the highlight exactly cover the
                // container's rect.
                highlightSlot.anchorMin        = Vector2.zero;
                highlightSlot.anchorMax        = Vector2.one;
                highlightSlot.sizeDelta  = Vector2.zero;
                return;
            }
        }
    }
}
