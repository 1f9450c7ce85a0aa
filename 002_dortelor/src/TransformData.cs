/*
 * Snapshot of a Transform's world and local position, rotation and scale, plus its parent.
 */
using UnityEngine;

public struct TransformData
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localPosition;
	public Vector3 localScale;
	public Quaternion localRotation;
	public Transform parent;
}
