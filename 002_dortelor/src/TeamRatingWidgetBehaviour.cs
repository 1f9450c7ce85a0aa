/*
 * Computes the rating of the proxy's team lineup and rounds it. It either writes the value
 * directly or counts the label up from 0 over countUpSeconds.
 */
using System.Collections;
using SportsData;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a team's rating: the rating of its lineup, rounded; animated, the label counts up to it.
/// </summary>
public class TeamRatingWidgetBehaviour : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI ratingLabel;
	[SerializeField] private float countUpSeconds = 0.5f;

	public void SetRatingLabelValue(GameStateProxy proxy, bool animate, TeamType teamType)
	{
		TeamData team = proxy.userTeam;
		// Rounding example: 78.6 shows as 79.
		int rating = Mathf.RoundToInt(team.CalculateTeamRating(proxy.players[team.lineup.players]));

		// Stopping an earlier count-up keeps two coroutines from writing the label.
		StopAllCoroutines();
		// An inactive object cannot run a coroutine, so in that case the final value is written at
		// once.
		if (animate && isActiveAndEnabled)
		{
			StartCoroutine(CountUp(rating));
		}
		else
		{
			ratingLabel.text = rating.ToString();
		}
	}

	private IEnumerator CountUp(int rating)
	{
		float elapsed = 0f;
		while (elapsed < countUpSeconds)
		{
			// For example, rating 80 halfway through shows 40. The line after the loop sets the
			// exact value, because the last frame ends short of it.
			ratingLabel.text = Mathf.RoundToInt(Mathf.Lerp(0f, rating, elapsed / countUpSeconds)).ToString();
			yield return null;
			elapsed += Time.deltaTime;
		}
		ratingLabel.text = rating.ToString();
	}
}
