/*
 * Turns this object toward the target after each update, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectLookAt : MonoBehaviour {
	
	public GameObject target;
	
	void LateUpdate(){
	    if (target != null){
	       transform.LookAt(target.transform.position);
	    }
	}
}
