/*
 * Stores two public float fields, x and y, with no behaviour.
 */
using UnityEngine;

public class SimpleUVOffset : MonoBehaviour {
	public float x;
	public float y;
}
