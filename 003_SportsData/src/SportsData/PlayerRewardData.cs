/*
 * Reward that names a player by its TemplateId string.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
	public class PlayerRewardData : RewardData
	{
		public string TemplateId;
	}
}
