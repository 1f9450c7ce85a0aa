// Stand-in for the SponsorPay plugin: answer of a virtual currency request.
namespace SponsorPay
{
	public class SuccessfulCurrencyResponse
	{
		public double DeltaOfCoins;
		public string LatestTransactionId;
		public string CurrencyId;
		public string CurrencyName;
	}
}
