namespace SponsorPay
{
	/// <summary>Log Level of SponsorPay log outputs.</summary>
	public enum SPLogLevel
	{
		/// <summary>
		/// Levels are declared from most to least verbose, with Off last.
		/// </summary>
		Verbose,
		Debug,	
		Info,	
		Warn,	
		Error,
		Fatal,
		Off
	}
}
