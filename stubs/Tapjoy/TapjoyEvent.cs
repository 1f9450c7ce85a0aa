// Stand-in for a Tapjoy event (a placement that may have content, e.g. a video): sending it always
// succeeds and reports that no content is available.
public class TapjoyEvent
{
	private readonly string _name;
	private readonly ITapjoyEvent _callback;

	public TapjoyEvent(string eventName, ITapjoyEvent callback)
	{
		_name = eventName;
		_callback = callback;
	}

	public string GetName()
	{
		return _name;
	}

	public void Send()
	{
		if (_callback != null)
			_callback.SendEventSucceeded(this, false);
	}

	/// <summary>
	/// Shows the event's content; there is none, so nothing appears.
	/// </summary>
	public void Show()
	{
	}
}
