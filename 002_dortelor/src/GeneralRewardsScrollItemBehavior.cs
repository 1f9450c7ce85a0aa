using ArabicSupport;
using CommonCache;
using CommonObject;
using SportsData;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SportsData.Backend;
using I2.Loc;
using SerializationTypes = DG.Tweening.Core.Enums.SerializationTypes;

/// <summary>
/// Closes the generic scroll item over GeneralRewardBase so a concrete component exists to attach
/// to prefabs.
/// </summary>
public class GeneralRewardsScrollItemBehavior : GeneralRewardScrollItemBehavior<GeneralRewardBase>
{}
