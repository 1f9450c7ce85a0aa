/*
 * Shakes a camera by jittering its x and y position around where it stood, for a set time, and
 * then putting it back. Play starts the coroutine, first ending any shake in progress and
 * restoring the saved resting position, so the offsets never stack.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {
	public Camera cam;
	public float duration = 0.3f;
	public float magnitude = 1.0f;
	private bool shaking;
	private Vector3 restPos;

	IEnumerator Shake() 
	{
        // Falls back to a Camera on this object when none is assigned.
        if (!cam)
        {
            cam = this.camera;
            if (!cam)
                yield break;  // something went wrong, give up and wait for next shake
        }
        float elapsed = 0.0f;
		
		Vector3 originalCamPos = cam.transform.position;
		restPos = originalCamPos;
		shaking = true;
		
		// Stops while paused, when timeScale is 0, then snaps the camera back to where it
		// started.
		while (elapsed < duration && Time.timeScale != 0f) {
			
			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / duration;         
			// Full strength for the first three quarters of the time, then a linear fade to zero;
			// at 87.5% complete, 4*0.875-3 = 0.5, so damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-1, 1]
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			
			cam.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
			
			yield return null;          
		}
		
		cam.transform.position = originalCamPos;
		shaking = false;
	}
	
	public void Play() 
	{
		if (shaking)
		{
			StopAllCoroutines();
			cam.transform.position = restPos;
			shaking = false;
		}
		StartCoroutine(Shake());
	}
	
	/// <summary>
	/// Overwrites duration, so later Play() calls keep this time.
	/// </summary>
	public void Play(float time) 
	{
		this.duration = time;
		this.Play();
	}
	
	public void Play(float time, float size) 
	{
        this.magnitude = size;
        this.duration = time;
		this.Play();
	}
}
