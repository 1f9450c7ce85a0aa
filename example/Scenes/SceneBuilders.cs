// The registry of the game's scenes (and the prefabs they hold): Application.LoadLevel* builds a
// scene by calling its builder. One line a scene.
using UnityEngine;

public static class SceneBuilders
{
    public static void RegisterAll()
    {
        Host.RegisterScene("Boot", BootScene.Build);
    }
}
