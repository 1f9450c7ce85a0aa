/*
 * Spins its object about the local z axis at speed degrees per second.
 */
using UnityEngine;

public class RotationBehaviour : MonoBehaviour 
{
	public float speed;

	void Update () 
	{
		transform.Rotate( Vector3.forward * Time.deltaTime * speed );
	}
}
