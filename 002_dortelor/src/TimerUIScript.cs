using UnityEngine;

/// <summary>
/// The countdown of the interactivity canvas: shows the whole seconds the player has left to act.
/// </summary>
public class TimerUIScript : MonoBehaviour
{
	public TMPro.TextMeshProUGUI TimeText;

	float mTimeLeft;

	public void SetTimeLeft(float seconds)
	{
		mTimeLeft = Mathf.Max(seconds, 0.0f);
		if (TimeText != null)
		{
			TimeText.text = Mathf.CeilToInt(mTimeLeft).ToString();
		}
	}
}
