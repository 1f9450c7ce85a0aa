#if EVENTS
using dalnevex.soccer;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using SportsData;

public class GeneralRewardScrollerItemViewModel : ScrollerItemViewModel<GeneralRewardBase>
{
    #region Members
   
    [SerializeField] private TextMeshProUGUI Title;

    [SerializeField] private TextMeshProUGUI Points;
    [SerializeField] private Button StateButton;
    [SerializeField] private TextMeshProUGUI StateButtonText;
    [SerializeField] private Slider ProgressSlider;

    [SerializeField] private GameObject CheckMark;

    private GeneralRewardLayout _RewardLayout;

    #endregion Members

    #region ScrollerItemViewModel
    protected override void OnSetup(GeneralRewardBase model)
    {
        SetText(Title, model.Title);
       
        switch (model.State)
        {
            case GeneralRewardState.Claimable:
                {
                    SetText(StateButtonText, "Claim");
                    SetActiveState(StateButton, true);
                    SetActiveState(CheckMark, false);
                    SetActiveState(ProgressSlider, false);
                    break;
                }
            case GeneralRewardState.Claimed:
                {
                    SetActiveState(StateButton, false);
                    SetActiveState(ProgressSlider, false);
                    SetActiveState(CheckMark, true);
                    break;
                }
            case GeneralRewardState.InProgress:
                {
                    SetText(StateButtonText, "In Progress");
                    SetActiveState(StateButton, false);

                    UpdateProgressSlider(Model.CurrentPoint, model.TargetPoint);

                    SetActiveState(CheckMark, false);
                    SetActiveState(ProgressSlider, true);
                    break;
                }
            //not displayed
            case GeneralRewardState.NA:
            default:
                {
                    SetText(StateButtonText, string.Empty);
                    SetActiveState(StateButton, false);
                    SetActiveState(CheckMark, false);
                    SetActiveState(ProgressSlider, false);
                    break;
                }
        }

        var reward = model.Rewards;
        _RewardLayout = GetComponent<GeneralRewardLayout>();

        if (reward != null && _RewardLayout != null)
        {
            _RewardLayout.Setup(reward);
        }
    }

    /// <summary>
    /// Update Progress Slider
    /// </summary>
    /// <param name="currentValue">The current value</param>
    /// <param name="maxValue">The max value</param>
    private void UpdateProgressSlider(int currentValue, int maxValue)
    {
        if (ProgressSlider != null)
        {
            ProgressSlider.minValue = 1f;
            ProgressSlider.maxValue = maxValue;
            var sliderValue = currentValue < maxValue ? currentValue : maxValue;
            ProgressSlider.value = sliderValue;
            SetText(Points, string.Format("{0} {1}", maxValue, LocalizationHelper.Localize("FE_EVENTS_POINT_PLURAL", "Tournaments")));
        }
    }
    
    /// <summary>
    /// Button OnClick event handler
    /// </summary>
    public void OnClickClaimButton()
    {
        Model.Claim();

        //special case for some rewards
        var generalReward = Model.Rewards;
        if(generalReward.CardPackType != null || generalReward.TemplateCardIDs != null || generalReward.PlayerCards != null)
        {
            _RewardLayout.ShowClaimAnimation(GeneralRewardLayoutAnimationType.ShowInGeneralRewardsScreen);
        }
        else
        {
            _RewardLayout.ShowClaimAnimation(GeneralRewardLayoutAnimationType.ShowFlyToTypeMenu);
        }

        SetActiveState(StateButton, false);
        SetActiveState(CheckMark, true);
    }

    public override void Clear()
    {
        base.Clear();

        if (_RewardLayout != null)
        {
            _RewardLayout.Clear();
        }
    }

    #endregion ScrollerItemViewModel

    #region Public methods

    /// <summary>
    /// Set the title of the item.
    /// </summary>
    /// <param name="title">Title string</param>
    public void OverrideTitle(string title)
    {
        SetText(Title, title);
    }


    #endregion
}
#endif
