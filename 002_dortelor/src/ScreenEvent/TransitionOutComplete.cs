namespace ScreenEvent
{
	/// <summary>
	/// Raised by ScreenManager when a screen has finished its transition out and is hidden.
	/// </summary>
	public class TransitionOutComplete : ScreenEvent
	{
	}
}
