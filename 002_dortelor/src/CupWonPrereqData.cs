/// <summary>
/// One cup of a cup's prerequisites (CupPreReq.CupsWonKeys): its key and whether the player has
/// won it.
/// </summary>
public class CupWonPrereqData
{
	public string CupKey;
	public CupWonState WonState;
}
