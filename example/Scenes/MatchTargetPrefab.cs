// The probability target disc prefab ("Interactivity/Target", FootballInteractivityManager's
// TargetPrefab): a NetTrigger with the sphere collider taps are tested against and its pie mesh.
using Interactivity;
using UnityEngine;

public static class MatchTargetPrefab
{
    public static GameObject Build()
    {
        GameObject root = SceneBuild.Prefab("Interactivity/Target");
        root.AddComponent<SphereCollider>().radius = 1f;
        NetTrigger target = root.AddComponent<NetTrigger>();
        target.PieRenderer = SceneBuild.Child<MeshRenderer>(root, "Pie");
        return root;
    }
}
