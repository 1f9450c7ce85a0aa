using System.IO;

namespace dortelor.tech
{
	public static class FileUtil
	{
		/// <summary>
		/// The character that separates folders in a path on this platform.
		/// </summary>
		public static string GetPathSeparator()
		{
			return Path.DirectorySeparatorChar.ToString();
		}
	}
}
