// Stand-in for the Swrve SDK's log switch: keeps whether verbose logging is on; the idle SDK logs nothing.
public static class SwrveLog
{
	public static bool Verbose;
}
