/*
 * Plays every child ParticleSystem once a timer, started from 0 by playEmittersAtTime, passes
 * firePoint.
 */
using UnityEngine;
using System.Collections;

public class PlayEmittersAtTime : MonoBehaviour
{
	private float lerper;
	public float speed = 2f;
	public float firePoint = 0.85f;
	private float playDirection = -1f;
	
	
	IEnumerator playEffect()
	{
		// Runs until lerper leaves 0 to 1.02; with speed 2 that takes about 0.51 seconds.
		while (lerper <= 1.02f && lerper >=0f)
		{
			// The match tolerance is this frame's deltaTime less 0.001.
			if (lerper.AlmostEquals(firePoint, Time.deltaTime - 0.001f))
			{
				ParticleSystem[] pSyss = GetComponentsInChildren<ParticleSystem>();
				
				foreach (ParticleSystem pSys in pSyss)
				{
					pSys.Play();			
				}
			}
			lerper += Time.deltaTime * speed * playDirection;
			yield return 0;
		}
	}
	
	public void playEmittersAtTime()
	{
		playDirection = 1f;
		lerper = 0f;
		StartCoroutine(playEffect());
	}
}
