/*
 * Energy reward; the constructor creates Reward, so it starts non-null.
 */
namespace SportsData
{
	public class EnergyAmount
	{
		public int EnergyIncrement;
		public EnergyType EnergyType;
	}

	public class EnergyRewardData : RewardData 
	{
		public EnergyAmount Reward;
		
		public EnergyRewardData()
		{
			Reward = new EnergyAmount();
		}
	}
}
