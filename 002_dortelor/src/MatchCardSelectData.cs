/*
 * Feeds the match card select scene from the live game: tutorial and match flow settings are read
 * from the game state manager's tuning, teams come from the current match flow instance, and
 * coroutines run on a shared coroutine manager.
 */
using SportsData;
using System.Collections;
using UnityEngine;
using dalnevex.soccer;

/// <summary>
/// Interface with data source for scene MatchCardSelect
/// </summary>
public class MatchCardSelectData : IMatchCardSelectData
{
    public InteractivityTutorials GetTutorialData()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        return Manager<GameStateManager>.Instance.tuning.interactivitytutorials;
    }

    public MatchFlowData GetMatchFlowData()
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        return Manager<GameStateManager>.Instance.tuning.matchflow;
    }

    public GameStateProxy GetTeam(TeamType t)
    {
        MatchFlowBehaviour matchFlow = MatchFlowBehaviour.Instance;
        return matchFlow.GetTeam(t);
    }

    public void UpdateMatchInputData(TransformApi.MatchInputUpdateParams inParams)
    {
        GameStateManager gamestate = Manager<GameStateManager>.Instance;
        // Input changes are applied as a transform on the game state instead of by writing the
        // data directly.
        gamestate.DoTransform<TransformApi.MatchInputUpdateParams>(TransformApi.UpdateMatchInputData, inParams);
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return CoroutineManager.StartCoroutine(routine);
    }
}
