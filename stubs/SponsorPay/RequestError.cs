// Stand-in for the SponsorPay plugin: why a request failed.
namespace SponsorPay
{
	public class RequestError
	{
		public string Type;
		public string Code;
		public string Message;
	}
}
