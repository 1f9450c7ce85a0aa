using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// What a fusion did to the base player: the xp each fodder item gave (by item id) and the
    /// change in skill, xp and level.
    /// </summary>
    public class PlayerProgressionResults
    {
        public bool success;
        public hhDictionary<string, int> itemXP;
        public double skillDelta;
        public double xpDelta;
        public int levelDelta;
    }
}
