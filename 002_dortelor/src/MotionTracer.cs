/*
 * Draws the object's path as debug line segments each frame, each lasting TrailTime seconds.
 */
using UnityEngine;

public class MotionTracer : MonoBehaviour {
	Vector3 v3PrevPosition;
	
	public float TrailTime = 3;
	public float VelocityScaleMax = 10;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v3Velocity = (transform.position - v3PrevPosition) / Time.deltaTime;
		float fSpeed = v3Velocity.magnitude;
		
		// Speed 0 is green and VelocityScaleMax or more is red; with a max of 10, speed 5 is
		// halfway.
		float fR = (VelocityScaleMax - fSpeed) / VelocityScaleMax;
		Color kTrailColor = Color.Lerp(Color.red, Color.green, fR);
		
		Debug.DrawLine(v3PrevPosition, transform.position, kTrailColor, TrailTime);
		v3PrevPosition = transform.position;
	}
}
