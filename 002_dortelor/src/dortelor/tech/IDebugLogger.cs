namespace dortelor.tech
{
	/// <summary>
	/// A logger that writes a debug log file, which bug reports can attach.
	/// </summary>
	public interface IDebugLogger
	{
		string GetDebugLogFilename();
		string GetDebugLogContents();
	}
}
