/// <summary>
/// Holds one public flag recording whether tuning is ready.
/// </summary>
public class WaitOnTuning
{
	public bool tuningReady;
}
