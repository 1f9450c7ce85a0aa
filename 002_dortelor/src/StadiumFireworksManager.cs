using UnityEngine;

/// <summary>
/// The fireworks of the stadium. Each show is an object whose particle systems make it; playing a
/// show turns it on and starts them, stopping it stops them and turns it off.
/// </summary>
public class StadiumFireworksManager : MonoBehaviour
{
	public enum FireworksShow
	{
		GameWinFireworks,
		GameTieFireworks,
	}

	public static StadiumFireworksManager Instance { get; private set; }

	/// <summary>
	/// One object per show, in FireworksShow order.
	/// </summary>
	public GameObject[] Shows = new GameObject[2];

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void PlayFireworks(FireworksShow show)
	{
		GameObject showObject = Shows[(int)show];
		showObject.SetActive(true);
		foreach (ParticleSystem ps in showObject.GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.Play();
		}
	}

	public void StopFireworks(FireworksShow show)
	{
		GameObject showObject = Shows[(int)show];
		foreach (ParticleSystem ps in showObject.GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.Stop();
		}
		showObject.SetActive(false);
	}

	public void StopAllFireworks()
	{
		for (int i = 0; i < Shows.Length; ++i)
		{
			StopFireworks((FireworksShow)i);
		}
	}
}
