// Stand-in for the SponsorPay plugin: callback of a successful virtual currency request.
namespace SponsorPay
{
	public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);
}
