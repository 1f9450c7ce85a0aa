using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SportsData;

public class PlayWithOverChargeButton : MonoBehaviour
{

    [SerializeField] GameObject batteryGame; // The icon of the battery mini game energy
    [SerializeField] GameObject batteryEvent; //The energy icon for events
    [SerializeField] TextMeshProUGUI energyRequirement; //Overchange energy number
    [SerializeField] GameObject eventEnergyBackground; //The background of the event Energy.
    [SerializeField] UIScreen_Main parentScreen;

    public static bool ShouldDisplay(MatchCostData matchInfo)
    {
        // Shown only when an overcharge cost is set (-1 means none) and it differs from the normal
        // cost, so an identical option is hidden.
        return matchInfo!=null && matchInfo.energyOverChargeCost != -1 && matchInfo.energyCost != matchInfo.energyOverChargeCost;
    }

    public void SetupPlayButton(MatchCostData matchInfo)
    {
        if(ShouldDisplay(matchInfo))
        {
            //should display
            gameObject.SetActive(true);
            gameObject.GetComponent<Button>().enabled = true;
            // A zero or negative overcharge cost hides every cost icon and the number.
            var needsEnergy = (matchInfo != null && matchInfo.energyOverChargeCost>0);
            batteryGame.SetActive(needsEnergy && matchInfo.energyType == EnergyType.BatteryChargeMultiplier);
            batteryEvent.SetActive(needsEnergy && matchInfo.energyType == EnergyType.EventCurrency);
            eventEnergyBackground.SetActive(needsEnergy && matchInfo.energyType == EnergyType.EventCurrency);
            energyRequirement.gameObject.SetActive(needsEnergy);
            energyRequirement.text = matchInfo.energyOverChargeCost.ToString();
        }else
        {
            //Don't display
            gameObject.SetActive(false);
        }
    }

    public void BtnClicked()
    {
        // Disabled until the next SetupPlayButton, so repeated taps cannot advance the screen
        // twice.
        gameObject.GetComponent<Button>().enabled = false;

        parentScreen.NextScreen(true);
    }
}
