// Stand-in for a Swrve in-app message format (one layout of a message); no messages are shown.
namespace Swrve.Messaging
{
	public class SwrveMessageFormat
	{
		public string Name;
	}
}
