// Stand-in for a Tapjoy event request: an action Tapjoy asks the game to take (e.g. grant a reward).
public class TapjoyEventRequest
{
	public int type;
	public string identifier;
	public int quantity;

	public bool Completed { get; private set; }

	public void EventRequestCompleted()
	{
		Completed = true;
	}
}
