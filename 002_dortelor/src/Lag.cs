/*
 * Makes this transform trail a target every frame, easing from its last position toward _parent,
 * or else toward its own parent, by a fixed fraction.
 */
using UnityEngine;
using System.Collections;

public class Lag : MonoBehaviour
{
	public GameObject _parent;
	public float _lagAmount = 0.98f;
	
	private Vector3 _oldPosition;
	
	void Start()
	{
		_oldPosition = transform.position;
	}
	
	IEnumerator DoLag()
	{
		while(enabled)
		{
			Vector3 newPos = transform.position;
			
			if(_parent)
			{
				newPos = _parent.transform.position;
			}
			else if(transform.parent)
			{
				newPos = transform.parent.position;
			}
			// Lerp runs from the target back toward the old position, so with 0.98 the object
			// covers 2% of the remaining gap each frame.
			transform.position = Vector3.Lerp(newPos, _oldPosition, _lagAmount);
			_oldPosition = transform.position;
			yield return 0;
		}
	}
	
	void OnEnable()
	{
		// Reset here so the first frame does not ease from a stale position.
		_oldPosition = transform.position;
		StartCoroutine(DoLag());
	}
}
