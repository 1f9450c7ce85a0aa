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
    }
}
