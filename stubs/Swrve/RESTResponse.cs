// Stand-in for the Swrve SDK's answer to one REST call; the idle service makes none.
namespace Swrve.REST
{
	public class RESTResponse
	{
	}
}
