/// <summary>
/// One step of a loading sequence: the scene ScreenManager loads next.
/// </summary>
public class LoadingSequenceData
{
	public Scenes Scene;

	public LoadingSequenceData(Scenes scene)
	{
		Scene = scene;
	}
}
