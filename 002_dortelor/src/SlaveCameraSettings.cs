/*
 * Each frame copies the master camera's field of view and pins this object to its parent's origin
 * and rotation.
 */
using UnityEngine;

public class SlaveCameraSettings : MonoBehaviour {
	
	public Camera camera_master;
	
	// Update is called once per frame
	void Update () {
		if(camera_master != null){
			camera.fieldOfView = camera_master.fieldOfView;
			transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
		}
	}
}
