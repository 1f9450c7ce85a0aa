/*
 * Shows a mystery card's rank label and recolors three groups of gradient effects. Set reads the
 * rank's colors from the game state tuning data, using one ColorData object to turn each raw byte
 * list into a Unity color; Reset blanks and hides the label.
 */
using I2.Loc;
using UnityEngine;
using TMPro;
using dortelor.tech;
using System.Collections.Generic;
using SportsData;
using dalnevex.soccer;
using ClientDisplay = SportsData.ClientDisplay;

public class MysteryCardRewardView : GeneralRewardView
{
    [SerializeField] TextMeshProUGUI _rankText;
    [SerializeField] GradientImageVertexEffect[] _fgGradient;
    [SerializeField] GradientImageVertexEffect[] _fgTopGradient;
    [SerializeField] GradientImageVertexEffect[] _bgGradient;

    public MysteryCardRewardView()
    {
    }

    public void Set(ItemRank rank)
    {
        // The assert only logs. When the rank is None, the isValid check below still hides the
        // label and skips all coloring.
        Debug.Assert(rank != ItemRank.None);
        bool isValid = rank != ItemRank.None;
        _rankText.gameObject.SetActive(isValid);
        if(isValid)
        {
            Debug.Assert(Manager<GameStateManager>.Initialized);
            GameStateManager stateManager = Manager<GameStateManager>.Instance;
            
            ColorData colorData = new ColorData();
            
            _rankText.text = rank.ToLocString();
            // This lookup assumes the tuning data holds colors for the Card type and for this
            // rank.
            ClientDisplay.CardColors cardColors = stateManager.tuning.clientdisplay.CardsDict[InventoryItemType.Card].Colors[rank];
            colorData.setFromArray(cardColors.RankColor);
            _rankText.color = colorData.ToUnityColor();
            
            SetColors(colorData, _fgGradient, cardColors.ForegroundStart, cardColors.ForegroundEnd);
            SetColors(colorData, _fgTopGradient, cardColors.ForegroundTopStart, cardColors.ForegroundTopEnd);
            SetColors(colorData, _bgGradient, cardColors.BackgroundStart, cardColors.BackgroundEnd);
        }
    }

    /// <summary>
    /// Null arrays and null entries are skipped. colorData is shared and overwritten, so the start
    /// color is copied into a Color32 before the end bytes are loaded, and both are reconverted for
    /// each entry.
    /// </summary>
    static void SetColors(ColorData colorData, GradientImageVertexEffect[] gradients, List<byte> rawStartColor, List<byte> rawEndColor)
    {
        if(gradients != null)
        {
            for(int i = 0;i<gradients.Length;++i)
            {
                if(gradients[i] != null)
                {
                    colorData.setFromArray(rawStartColor);
                    Color32 startColor = (Color32) colorData.ToUnityColor();
                    colorData.setFromArray(rawEndColor);
                    Color32 endColor = (Color32) colorData.ToUnityColor();
                    
                    gradients[i].SetColours(startColor, endColor);
                }
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        _rankText.text = string.Empty;
        // Hiding the label matches how Set treats an invalid rank, so a reset view shows no rank
        // until Set runs again.
        _rankText.gameObject.SetActive(false);
    }
}
