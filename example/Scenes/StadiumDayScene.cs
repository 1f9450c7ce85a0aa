// The day stadium scene ("Stadium_Day", loaded beside the interactivity for a match): its root
// Root_Stadium, which the match flow shows during a match.
using UnityEngine;

public static class StadiumDayScene
{
    public static void Build()
    {
        SceneBuild.Child(null, "Root_Stadium");
    }
}
