// The start: plays the Unity engine's part for the game's code in a plain console process.
// For now it sets up logging, steps a few frames of the engine stand-in and logs a line at each
// level, so the output shows the formatted lines.
using PelveVio;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Debug.Initialize(Debug.Platform.Editor, new BasicFormatter(), new BasicFilter(), new BasicFormatter(), "Example", true);
        if (args.Length > 0 && args[0] == "sportsdata")
        {
            SportsDataExample.Run();
            Debug.Dispose();
            return;
        }

        for (int frame = 0; frame < 3; frame++)
        {
            Host.Step();
        }

        Debug.Log("stepped " + Time.frameCount + " frames, game time " + Time.time.ToString("F3") + "s");
        Debug.LogWarning("a warning line", "Net");
        Debug.LogError("an error line");
        Debug.Dispose();
    }
}
