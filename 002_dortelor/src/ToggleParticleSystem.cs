using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a group of particle systems (the object's and its children's) under a name, so that
/// code can stop every group of that name, e.g. the stadium's "AmbientDust".
/// </summary>
public class ToggleParticleSystem : MonoBehaviour
{
	public string SystemName;

	static List<ToggleParticleSystem> sGroups = new List<ToggleParticleSystem>();

	void Awake()
	{
		if (string.IsNullOrEmpty(SystemName))
		{
			SystemName = gameObject.name;
		}
		sGroups.Add(this);
	}

	void OnDestroy()
	{
		sGroups.Remove(this);
	}

	public static void Stop(string systemName)
	{
		foreach (ToggleParticleSystem group in sGroups)
		{
			if (group.SystemName == systemName)
			{
				foreach (ParticleSystem ps in group.GetComponentsInChildren<ParticleSystem>(true))
				{
					ps.Stop();
				}
			}
		}
	}
}
