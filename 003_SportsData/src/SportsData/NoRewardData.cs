/*
 * Reward carrying no data; its static writer hides the base one and writes nothing.
 */
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
	public class NoRewardData : RewardData 
	{
		static new public void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			
		}
	}
}
