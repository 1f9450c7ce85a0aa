/*
 * Binds the generic reward scroll item behaviour to GeneralRewardBase and adds no members of its
 * own.
 */
using SportsData;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class GeneralRewardsScrollItemBehavior : GeneralRewardScrollItemBehavior<GeneralRewardBase>
{}
