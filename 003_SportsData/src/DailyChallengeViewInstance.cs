namespace ClientInterfaces
{
    /// <summary>
    /// What the daily challenges screen shows of one challenge: its description, the value for
    /// the description's Y placeholder, the progress ("3/5") and whether it was claimed.
    /// </summary>
    public class DailyChallengeViewInstance
    {
        public bool IsSpecial;
        public string Description;
        public string YReplacementString;
        public int StatDelta;
        public string CompleteFraction;
        public bool Claimed;
    }
}
