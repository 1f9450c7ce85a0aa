/*
 * Shakes a UI element by jittering its anchored position in a coroutine for a set time, then puts
 * it back. Only one shake runs at a time; Play during a shake is ignored, though the overloads
 * still overwrite duration and magnitude. Disabling mid-shake restores the start position.
 */
using UnityEngine;

using System;
using System.Collections;


[RequireComponent(typeof(RectTransform))]
public class UIShake : MonoBehaviour {
	
	bool _isShaking = false;
	Vector3 _originalPos;
	public float duration = 0.3f;
	public float magnitude = 1f;

	IEnumerator Shake() {
		_isShaking = true;

		var trans = GetComponent<RectTransform>();

		float elapsed = 0.0f;
		Vector3 originalPos = trans.anchoredPosition;
		_originalPos = originalPos;

		// Stops when time is paused, since deltaTime would not advance elapsed; a duration of 0
		// skips the loop.
		while (elapsed < duration && Time.timeScale != 0) {
			elapsed += Time.deltaTime;          

			float percentComplete = elapsed / duration;         
			// Full strength for the first 75% of the duration, then fades linearly; at 87.5%,
			// damper is 1 - (3.5 - 3) = 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

			// map value to [-1, 1]
			float x = ((UnityEngine.Random.value ) * 2.0f) - 1.0f;
			float y = ((UnityEngine.Random.value ) * 2.0f) - 1.0f;

			x *= magnitude * damper;
			y *= magnitude * damper;

			trans.anchoredPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

			yield return null;
		}
		
		trans.anchoredPosition = originalPos;
		
		_isShaking = false;
	}

	void OnDisable() {
		if (_isShaking) {
			GetComponent<RectTransform>().anchoredPosition = _originalPos;
			_isShaking = false;
		}
	}

	public void Play () {
		if (_isShaking) {
			return;
		}
			
		StartCoroutine(Shake());
	}

	public void Play(float time) {
		duration = time;
		Play();
	}

	public void Play(float time, float size) {
		magnitude = size;
		duration = time;
		Play();
	}
}
