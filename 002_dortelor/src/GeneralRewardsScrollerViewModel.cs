/*
 * Gives the generic scroller view model the GeneralRewardBase element type and adds no members.
 */
using UnityEngine;

public class GeneralRewardsScrollerViewModel : ScrollerViewModel<GeneralRewardBase>
{}
