namespace ScreenEvent
{
	/// <summary>
	/// Raised by ScreenManager when a screen is shown and starts its transition in.
	/// </summary>
	public class TransitionInStart : ScreenEvent
	{
	}
}
