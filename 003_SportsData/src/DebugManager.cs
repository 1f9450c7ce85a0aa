/// <summary>
/// State of the debug tools that the debug menu defers to. This build has no crash reporter, so
/// it is never showing and the menu is never hidden behind it.
/// </summary>
public static class DebugManager {
	public static bool CrashReporterActive() {
		return false;
	}
}
