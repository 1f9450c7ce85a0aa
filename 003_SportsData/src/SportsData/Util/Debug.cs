namespace SportsData.Util
{
	/// <summary>
	/// Logging of the game rules with format arguments; passes the text to the game's log
	/// (the global Debug).
	/// </summary>
	public static class Debug
	{
		public static void Log(string message)
		{
			global::Debug.Log(message);
		}

		public static void Log(string format, params object[] args)
		{
			global::Debug.Log(string.Format(format, args));
		}

		public static void Assert(bool condition, string message)
		{
			global::Debug.Assert(condition, message);
		}
	}
}
