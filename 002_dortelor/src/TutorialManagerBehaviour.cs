using System.Collections.Generic;
using dalnevex.soccer;
using Newtonsoft.Json.Linq;
using SportsData;
using UnityEngine;

/// <summary>
/// The player's tutorial progress, kept in the game state's TutorialState document: a tutorial
/// is complete once its name is set there. The first-play flow (the interactive match tutorial)
/// runs until its tutorial is complete; while it runs the game follows a fixed course (no store
/// offers, set card packs). Also picks the lineup players the card tutorials point at.
/// </summary>
public class TutorialManagerBehaviour : MonoBehaviour
{
	/// <summary>
	/// The tutorial whose completion ends the first-play flow.
	/// </summary>
	public const string FIRST_PLAY_TUTORIAL = "Interactivity";

	private static TutorialState GetState()
	{
		if (!Manager<GameStateManager>.Initialized)
		{
			return null;
		}
		GameStateProxy user = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User);
		return user != null ? user.tutorialState : null;
	}

	public static bool IsTutorialComplete(string tutorialName)
	{
		TutorialState state = GetState();
		JToken done;
		return state != null && state.state != null && state.state.TryGetValue(tutorialName, out done) && done.Type == JTokenType.Boolean && (bool)done;
	}

	/// <summary>
	/// Marks the tutorial complete through the UpdateTutorialState transform and tells the game.
	/// </summary>
	public static void CompleteTutorial(string tutorialName)
	{
		TutorialState state = GetState();
		if (state == null)
		{
			return;
		}

		JObject newState = state.state != null ? (JObject)state.state.DeepClone() : new JObject();
		newState[tutorialName] = true;

		TransformApi.UpdateTutorialStateParams p = new TransformApi.UpdateTutorialStateParams();
		p.state = newState;
		Manager<GameStateManager>.Instance.DoTransform(TransformApi.UpdateTutorialState, p);

		EventManager.Raise(new TutorialCompleteEvent() { TutorialName = tutorialName });
	}

	/// <summary>
	/// True while the first-play tutorial flow runs.
	/// </summary>
	public static bool IsTutorialSequenceFlowActive()
	{
		return GetState() != null && !IsTutorialComplete(FIRST_PLAY_TUTORIAL);
	}

	/// <summary>
	/// True while the game follows the tutorial's fixed course, so nothing may lead the player off
	/// it.
	/// </summary>
	public static bool IsDeterministicFlow()
	{
		return IsTutorialSequenceFlowActive();
	}

	/// <summary>
	/// The first lineup player that another card of the team can evolve; null when none.
	/// </summary>
	public static PlayerData TutorialGetLineupEvolvablePlayer()
	{
		GameStateProxy user = GetUser();
		if (user == null)
		{
			return null;
		}

		List<string> lineup = user.userTeam.lineup.players;
		IList<PlayerData> allPlayers = user.players.All;
		foreach (PlayerData lineupPlayer in user.players[lineup])
		{
			foreach (PlayerData other in allPlayers)
			{
				if (Evolution.CanEvolvePlayer(lineupPlayer, other, lineup))
				{
					return lineupPlayer;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The first lineup player when the team holds a boost card to train it with; null otherwise.
	/// </summary>
	public static PlayerData TutorialGetLineupBoostablePlayer()
	{
		GameStateProxy user = GetUser();
		if (user == null || user.boosts.All.Count == 0)
		{
			return null;
		}

		List<PlayerData> lineup = user.players[user.userTeam.lineup.players];
		return lineup.Count > 0 ? lineup[0] : null;
	}

	private static GameStateProxy GetUser()
	{
		return Manager<GameStateManager>.Initialized ? Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User) : null;
	}
}
