using System.Collections;
using dalnevex.soccer;
using UnityEngine;

/// <summary>
/// The splash shown while the game starts over, as after the player logs in to Facebook (the
/// game state may now be another account's): once it is up, after a short hold, the game reboots
/// and loads the state again.
/// </summary>
public class UIScreen_Splash : UIScreen
{
	[SerializeField] private float holdSeconds = 0.5f;

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
		StartCoroutine(RebootAfterHold());
	}

	/// <summary>
	/// What was changed before (a login reward, say) goes to the server first, so the state loaded
	/// again has it.
	/// </summary>
	private IEnumerator RebootAfterHold()
	{
		bool sent = !Manager<GameStateManager>.Instance.SendCurrentTransactionToServer("Reboot", true, (error, valid, id) => sent = true);
		yield return new WaitForSeconds(holdSeconds);
		while (!sent)
		{
			yield return null;
		}
		EventManager.Raise(new RebootEvent());
	}

	/// <summary>
	/// Nothing to go back to while the game starts over.
	/// </summary>
	public override void BackButtonSelected()
	{
	}
}
