/*
 * Each frame, also in the editor, writes one local scale axis into _Scale on the shared material,
 * or 1 when no flag is set.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class InputNonUniformScale : MonoBehaviour
{
    public bool inputX = false;
    public bool inputY = false;
    public bool inputZ = false;

	void Update ()
    {
        float scale = 1;
        // If several flags are set, X wins over Y and Y over Z.
        if (inputX)
        {
            scale = transform.localScale.x;
        }
        else if (inputY)
        {
            scale = transform.localScale.y;
        }
        else if (inputZ)
        {
            scale = transform.localScale.z;
        }
        renderer.sharedMaterial.SetFloat("_Scale", scale);
    }
}
