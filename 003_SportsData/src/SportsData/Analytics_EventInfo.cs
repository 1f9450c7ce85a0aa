using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// Extra data for an economy event: its kind and the string and int values sent with it.
    /// Purchase and IAP events need the keys CurrencyData checks before sending them as typed
    /// events.
    /// </summary>
    public class Analytics_EventInfo
    {
        public Analytics.AnalyticEventType eventType = Analytics.AnalyticEventType.CustomEvent;
        public hhDictionary<string, string> stringDataParams = new hhDictionary<string, string>();
        public hhDictionary<string, int> intDataParams = new hhDictionary<string, int>();

        /// <summary>
        /// Adds what a purchase event needs from the price paid: the currency and cost (the first
        /// currency with a non-zero amount) and the quantity bought (one).
        /// </summary>
        public void ConvertToPurchaseData(CurrencyDict price)
        {
            foreach (var pair in price)
            {
                if (pair.Value != 0 || !stringDataParams.ContainsKey("currency"))
                {
                    stringDataParams["currency"] = pair.Key.ToString();
                    stringDataParams["cost"] = pair.Value.ToString();
                }
                if (pair.Value != 0)
                {
                    break;
                }
            }
            intDataParams["quantity"] = 1;
        }
    }
}
