namespace SponsorPay
{
	/// <summary>Represents a function, that will be called whenever a native exception occurs.</summary>
	/// <param name="message">The error message</param>
	public delegate void NativeExceptionHandler(string message);
}
