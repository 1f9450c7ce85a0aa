/*
 * Draws scene-view gizmos for every transform under this object: three colored lines from each
 * bone and a yellow line back to its parent.
 */
using UnityEngine;

public class VisualizeBones : MonoBehaviour {
    public bool Scale_by_bone_length = false;
    public bool ColorAxis = true;
    public float scale = 0.1f;

    void OnDrawGizmos()
    {
        Transform[] BoneList = transform.GetComponentsInChildren<Transform>();
        foreach (Transform current in BoneList)
        {
            if (current != null)
            {
                DrawBone(current, scale);
            }
        }

    }

    /// <summary>
    /// scale is a local copy, so the bone-length factor applies to this bone only; with
    /// Scale_by_bone_length on, a bone without a parent gets length zero and its three lines shrink
    /// to points.
    /// </summary>
    void DrawBone(Transform Bone, float scale)
    {
        float arrowX = Bone.up.x;
        float arrowY = Bone.up.y;
        float arrowZ = Bone.up.z;
        Vector3 BonePos = Bone != null ? Bone.position : Vector3.zero;
        Vector3 ParentBonePos = BonePos;

        if (Bone.parent != null)
        {
            ParentBonePos = Bone.parent.position;
        }

        if (Scale_by_bone_length)
        {
            float BoneLength = Vector3.Distance(BonePos, ParentBonePos);
            scale *= BoneLength;
        }

        Vector3 BoneScale = Bone.lossyScale * scale;

        // Default, draws the same color for each axis
        Gizmos.color = Color.white;

        //Axis colorized
        if (ColorAxis) Gizmos.color = Color.red;
        // All three lines use the bone's up vector with its components rotated: for up (0,1,0),
        // red points along (0,1,0), green along (0,0,1) and blue along (1,0,0).
        Gizmos.DrawLine(BonePos, BonePos + (new Vector3(arrowX, arrowY, arrowZ) * BoneScale.y));

        //Axis colorized
        if (ColorAxis) Gizmos.color = Color.green;
        Gizmos.DrawLine(BonePos, BonePos + (new Vector3(arrowZ, arrowX, arrowY) * BoneScale.z));

        //Axis colorized
        if (ColorAxis) Gizmos.color = Color.blue;
        Gizmos.DrawLine(BonePos, BonePos + (new Vector3(arrowY, arrowZ, arrowX) * BoneScale.x));

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(BonePos, ParentBonePos);
    }
}
