// Stand-in for a Swrve in-app message (a campaign's message, shown in one of its formats); the idle
// service triggers none.
namespace Swrve.Messaging
{
	public class SwrveMessage
	{
	}
}
