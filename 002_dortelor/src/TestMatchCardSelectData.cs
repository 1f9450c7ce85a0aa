using SportsData;
using System.Collections;
using UnityEngine;

/// <summary>
/// Interface with data source for test scene MatchCardSelect
/// </summary>
public class TestMatchCardSelectData : IMatchCardSelectData
{
    static readonly string ClientPath = "../../../../../Sky/dev/dalnevex3d/dev/games/bbfootball/tuning/";

    private LazyTuningData lazyTuning;

    /// <summary>
    /// Loads separately from TestGameStateManager's tuning but from the same relative path, and is
    /// cached after the first read.
    /// </summary>
    private LazyTuningData LazyTuning {
        get {
            if (lazyTuning == null) {
                lazyTuning = new LazyTuningData ();
                lazyTuning.Load (ClientPath);
            }
            return lazyTuning;
        }
    }

    public InteractivityTutorials GetTutorialData()
    {
        return LazyTuning.interactivitytutorials;
    }

    public MatchFlowData GetMatchFlowData()
    {
        return LazyTuning.matchflow;
    }

    public GameStateProxy GetTeam(TeamType t)
    {
        return TestGameStateManager.CreateGameStateProxy(t, LazyTuning);
    }

    public void UpdateMatchInputData(TransformApi.MatchInputUpdateParams inParams)
    {
        // Match input is only logged here, so nothing reaches any game state.
        Debug.LogWarning ("Update Match Input Data", "DebugText");
    }

    private MonoBehaviour coroutineRunner;

    private class CoroutineRunner : MonoBehaviour
    {
    }

    /// <summary>
    /// A cube is created on first use to host coroutines and is reused afterwards; it carries a
    /// small runner behaviour that this mock expects.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (coroutineRunner == null) {
            var go = GameObject.CreatePrimitive (PrimitiveType.Cube);
            coroutineRunner = go.AddComponent<CoroutineRunner> ();
        }
        return coroutineRunner.StartCoroutine (routine);
    }
}
