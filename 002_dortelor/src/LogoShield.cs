using System.Collections.Generic;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team's shield: shows the team's texture in the team's palette (TeamTextureWrangler). The
/// player's shields use the player's texture, the others the temporary one; UpdateShields redraws
/// every shield of the player and of the opponent from the current game state.
/// </summary>
public class LogoShield : MonoBehaviour
{
	private static readonly List<LogoShield> _shields = new List<LogoShield>();

	[SerializeField] private LogoShieldType shieldType = LogoShieldType.PLAYER;
	[SerializeField] private Graphic shieldGraphic;

	void OnEnable()
	{
		_shields.Add(this);
	}

	void OnDisable()
	{
		_shields.Remove(this);
	}

	/// <summary>
	/// Redraws the shown shields of the player (the user's team) and of the opponent.
	/// </summary>
	public static void UpdateShields()
	{
		if (!Manager<GameStateManager>.Initialized)
		{
			return;
		}

		GameStateManager game = Manager<GameStateManager>.Instance;
		foreach (LogoShield shield in _shields.ToArray())
		{
			GameStateProxy proxy = null;
			if (shield.shieldType == LogoShieldType.PLAYER)
			{
				proxy = game.GetGameStateProxy(TeamType.User);
			}
			else if (shield.shieldType == LogoShieldType.ENEMY)
			{
				proxy = game.GetGameStateProxy(TeamType.Opponent);
			}

			if (proxy != null)
			{
				shield.AssignColorSet(proxy.userTeam);
			}
		}
	}

	public void AssignColorSet(TeamData team)
	{
		if (team == null || shieldGraphic == null || shieldGraphic.material == null)
		{
			return;
		}

		TextureDBData textures = GameStateManager.Instance.tuning.texturedb;
		Texture2D texture = shieldType == LogoShieldType.PLAYER
			? TeamTextureWrangler.getLocalTeamTexture(team.textureId, team.paletteId, textures)
			: TeamTextureWrangler.getTemporaryTeamTexture(team.textureId, team.paletteId, textures);
		shieldGraphic.material.SetTexture("_MainTex", texture);
	}
}
