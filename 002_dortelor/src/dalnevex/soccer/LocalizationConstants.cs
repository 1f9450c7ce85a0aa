/*
 * Static class that holds one compile-time constant path string for text updates.
 */
namespace dalnevex.soccer
{
	public static class LocalizationConstants
	{
		// Source files.
		public const string TEXT_BIBLE_UPDATE_FILE = "dortelor/textbibleupdate";
	}
}
