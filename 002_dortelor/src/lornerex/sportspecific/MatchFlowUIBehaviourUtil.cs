using UnityEngine;
using I2.Loc;


namespace lornerex.sportspecific
{
	public static class MatchFlowUIBehaviourUtil {

        /// <summary>
        /// Returns the localized quarter label for a match moment given in elapsed seconds, with
        /// 900 seconds per quarter.
        /// </summary>
        public static string GetTimeTextForMoment(int seconds)
        {
			// we ignore OT- no point in studying intervals below 0:00
			int quarter = 1 + seconds / 900;
			// Example: 0 to 899 gives quarter 1 and 2700 gives quarter 4; anything from 3600 on is
			// folded into the single term suffix 5.
			if(quarter > 4) {
				quarter = 5;
			}
            return LocalizationManager.GetTermTranslation("Card Battle/MOMENT_TIME_QTR" + quarter);
        }
	}
}
