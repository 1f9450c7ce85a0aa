/*
 * Fills a reward view's count label from a translated term whose [count] placeholder is replaced
 * by the number; Reset clears the label after the base reset.
 */
using System;
using UnityEngine;
using TMPro;
using I2.Loc;
using dalnevex.soccer;

public class DuplicateCountRewardView : GeneralRewardView
{
    [SerializeField] TextMeshProUGUI _countText;
    
    public DuplicateCountRewardView()
    {
    }

    public void Set(int count)
    {
        string locString = LocalizationManager.GetTermTranslation("Rewards/REWARDS_MULTIPLE_COUNTER");
        locString = locString.Replace("[count]", count.ToString());
        _countText.text = locString;
    }

    public override void Reset()
    {
        base.Reset();
        _countText.text = string.Empty;
    }
}
