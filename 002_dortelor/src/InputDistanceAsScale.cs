/*
 * Each frame, also in the editor, writes the summed length of the target chain times scaleSize
 * into _Scale on the shared material.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class InputDistanceAsScale : MonoBehaviour
{
    public Transform[] targets = null;
    public float scaleSize = 10f;

	void Update ()
    {
        float dist = 0.0f;
        if(targets.Length > 1)
        {
            for (int i = 1; i < targets.Length; ++i)
            {
                // A null target drops both segments touching it; targets A, null, B give 0.
                if(targets[i] && targets[i-1])
                {
                    dist += Vector3.Distance(targets[i].position,
                        targets[i-1].position);
                }
            }
        }

        renderer.sharedMaterial.SetFloat("_Scale", dist * scaleSize);
    }
}
