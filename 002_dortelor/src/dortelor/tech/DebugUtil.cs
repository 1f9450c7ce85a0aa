using System.Diagnostics;

namespace dortelor.tech
{
	public static class DebugUtil
	{
		/// <summary>
		/// The calling stack as text, one frame a line, leaving out the innermost skipFrames
		/// frames (this method's caller is frame 1).
		/// </summary>
		public static string GenerateCallStack(int skipFrames)
		{
			return new StackTrace(skipFrames, true).ToString();
		}
	}
}
