// Stand-in for the Kochava install-attribution plugin: keeps its settings and reports nothing.
using UnityEngine;

public class Kochava : MonoBehaviour
{
	public static string kochavaAppId;

	public bool debugMode;

	public static bool SessionStarted { get; private set; }

	void Start()
	{
		SessionStarted = true;
	}

	void OnDestroy()
	{
		SessionStarted = false;
	}
}
