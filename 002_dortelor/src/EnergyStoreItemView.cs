/*
 * Fills an energy store item view from an EnergyStoreItem in one Initialize call. Each serialized
 * field is null-checked, so a prefab may omit any of them. The price text and the gold or cash
 * icon come from the item's Price entries. The reward text is either a fixed energy amount with a
 * localized plus sign or the largest amount among the weighted amounts. Title and description are
 * localized under the store term, and the notice under the special-offers term, with its container
 * hidden when there is no notice.
 */
using SportsData;
using UnityEngine;
using System.Collections.Generic;

    public class EnergyStoreItemView : MonoBehaviour
    {
        /// <summary>
        /// These are the term names passed to LocalizationHelper.Localize alongside each key.
        /// </summary>
        private const string storeTerm = "Store Items";
        private const string specialTerm = "Special Offers";

        [SerializeField]
                private TMPro.TextMeshProUGUI amountGiven;
        [SerializeField]
                private TMPro.TextMeshProUGUI cost ;
        [SerializeField]
                private GameObject cashIcon;
        [SerializeField]
                private GameObject goldIcon;
        [SerializeField]
                private TMPro.TextMeshProUGUI description;
        [SerializeField]
                private TMPro.TextMeshProUGUI title;
        [SerializeField]
                private TMPro.TextMeshProUGUI NoticeText;

        public void Initialize(EnergyStoreItem energyItem)
        {
            if (cost != null)
            {
                // Each entry overwrites the text and the icons, so when several currencies are
                // listed, the last one enumerated is shown.
                foreach (var itemPair in energyItem.Price)
                {
                    cost.text = itemPair.Value.ToString();
                    // Any currency other than Gold shows the cash icon.
                    if (itemPair.Key == CurrencyType.Gold)
                    {
                        goldIcon.SetActive(true);
                        cashIcon.SetActive(false);
                    }
                    else
                    {
                        goldIcon.SetActive(false);
                        cashIcon.SetActive(true);
                    }
                }
            }
            if (amountGiven != null)
            {
                // The reward type picks which entry is read from Energy or from
                // EnergyWeightedAmounts.
                EnergyType type = energyItem.EnergyReward.GetEnergyRewardType();
                if (energyItem.EnergyReward.Energy != null)
                {
                    // "+[x]" is the default text passed to Localize. The placeholder is then
                    // replaced with the amount, so 25 shows as "+25" under that default.
                    amountGiven.text = LocalizationHelper.Localize("plus_amount", storeTerm, "+[x]").Replace("[x]", energyItem.EnergyReward.Energy[type].ToString());
                }
                else
                {
                    // The keys are amounts stored as strings, and the largest one is shown without
                    // a plus sign. Keys "5", "10" and "20" give "20". Because the scan starts at
                    // 0, an empty set gives "0", and a non-numeric key makes int.Parse throw.
                    int maximum=0;
                    foreach (KeyValuePair<string, int> pair in energyItem.EnergyReward.EnergyWeightedAmounts[type])
                    {
                        if (int.Parse(pair.Key) > maximum)
                            maximum = int.Parse(pair.Key);
                    }
                    amountGiven.text = maximum.ToString();
                }
            }
            if (title != null)
            {
                title.text = LocalizationHelper.Localize(energyItem.Title, storeTerm);
            }
            if (description != null)
            {
                description.text = LocalizationHelper.Localize(energyItem.Description, storeTerm);
            }
            if (NoticeText != null)
            {
                // The parent object is hidden so the whole notice container disappears, not just
                // the text.
                if (string.IsNullOrEmpty(energyItem.Notice))
                    NoticeText.transform.parent.gameObject.SetActive(false);
                else
                {
                    NoticeText.transform.parent.gameObject.SetActive(true);
                    NoticeText.text = LocalizationHelper.Localize(energyItem.Notice, specialTerm); 
                }
            }
            
        }



    }
