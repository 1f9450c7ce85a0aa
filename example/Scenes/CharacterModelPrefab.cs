// The player model prefab of the one skeleton ("Characters/Skeleton0"): a CharacterModel with the
// model's skeleton; the model manager loads it for every player template without a model of its own.
using UnityEngine;

public static class CharacterModelPrefab
{
    public static GameObject Build()
    {
        GameObject root = SceneBuild.Prefab("Characters/Skeleton0");
        root.AddComponent<CharacterModel>();
        SceneBuild.Child(SceneBuild.Child(root, "SoccerPlayer_model_combined"), "skeleton");
        return root;
    }
}
