/*
 * Each late update, places this object at the root parent's x and z, or at the origin, at height
 * offset and unrotated.
 */
using UnityEngine;

public class lockYtozero : MonoBehaviour {
	public GameObject rootParent;
	public float offset = 0.01f;
	
	// Update is called once per frame
	void LateUpdate () {
		
		Vector3 pos = (rootParent != null) ? rootParent.transform.position : Vector3.zero;
		
		pos.y = offset;
		transform.position = pos;
		transform.rotation = Quaternion.identity;
		
	}
}
