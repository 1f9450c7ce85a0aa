using System.Collections.Generic;

/// <summary>
/// Which scenes the screen history leaves out: a screen in DoNoTrack is never gone back to.
/// </summary>
public static class SceneTracker
{
	public static readonly List<Scenes> DoNoTrack = new List<Scenes>();
}
