using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TeamInfoWidgetBehaviour : MonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI RecordText;

    [SerializeField]
    public GameObject RecordContainerGO;

    [SerializeField]
    TeamRatingWidgetBehaviour TeamRating = default;

    [SerializeField]
    LogoShield Logo = default;

    [SerializeField]
    TextMeshProUGUI TeamName = default;

    [SerializeField]
    TeamType TeamType = default;

    [SerializeField]
    Button CustomizeButton = default;

    /// <summary>
    /// Initializes this TeamInfoWidgetBehaviour
    /// </summary>
    /// <param name="customizeCB">callback for the customize button, if any</param>
    /// <param name="showRecord">whether or not to show team record. Defaults to true.</param>
    /// <param name="setRatingLabelValue">whether or not to set the rating value label</param>
    /// <param name="animate">whether or not to animate the rating value label</param>
    public void OnInitialize(UnityAction customizeCB = null, bool showRecord = true, bool setRatingLabelValue = true, bool animate = true)
    {
        // Game state is looked up for this widget's TeamType, so one prefab can show either side.
        IGameStateManager gsm = dalnevex.soccer.GameStateManager.SafeInstance;
        GameStateProxy proxy = gsm.GetGameStateProxy(this.TeamType);

        if (this.TeamRating != null)
        {
            this.TeamRating.gameObject.SetActive(true);
            if (setRatingLabelValue)
            {
                this.TeamRating.SetRatingLabelValue(proxy, animate, TeamType);
            }
        }

        if (this.RecordContainerGO != null)
        {
            this.RecordContainerGO.SetActive(showRecord);
        }

        if (this.RecordText != null)
        {
            TeamData userTeamData = proxy.userTeam;
            this.RecordText.text = userTeamData.record.ToString();
        }

        if (CustomizeButton != null && customizeCB != null)
        {
            // Removing first keeps repeated initialization from stacking duplicate listeners for
            // the same callback.
            CustomizeButton.onClick.RemoveListener(customizeCB);
            CustomizeButton.onClick.AddListener(customizeCB);
        }
    }

    // Slot transition in complete
    public void OnTransitionInComplete()
    {
        IGameStateManager gsm = dalnevex.soccer.GameStateManager.SafeInstance;
        GameStateProxy proxy = gsm.GetGameStateProxy(this.TeamType);

        if (this.Logo != null)
        {
            this.Logo.AssignColorSet(proxy.userTeam);
        }

        if (this.TeamName != null)
        {
            TeamName.text = proxy.userTeam.name;
        }
    }
}
