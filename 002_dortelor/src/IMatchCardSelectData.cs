/*
 * Gives match card selection its tutorial, match-flow and team data, a call to update match input,
 * and a way to start coroutines on the implementer.
 */
using System.Collections;
using UnityEngine;

public interface IMatchCardSelectData
{
	SportsData.InteractivityTutorials GetTutorialData();
	SportsData.MatchFlowData GetMatchFlowData();
	SportsData.GameStateProxy GetTeam(SportsData.TeamType t);
	void UpdateMatchInputData(SportsData.TransformApi.MatchInputUpdateParams inParams);
	Coroutine StartCoroutine(IEnumerator routine);
}
