/*
 * Each frame, also in the editor and unless active is off, builds a 2D rotation by rotation_amount
 * radians about a UV center and passes it as _rotation_m to the shared materials of this object
 * and its children.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class InputShaderRotation : MonoBehaviour
{
    public float rotation_amount;
    public Vector2 uv_rotation_center = new Vector2(0.5f, 0.5f);
    public bool active = true;

    public void updateRotation(float amt)
    {
        //rotation matrix construction
    
        Vector2 v = new Vector2(Mathf.Cos(amt), Mathf.Sin(amt));
        // Translation equal to center minus the rotated center, so the center maps to itself; at
        // angle 0 the handle is (0, 0).
        Vector2 handle = uv_rotation_center - v * uv_rotation_center.x - new Vector2(-v.y, v.x) * uv_rotation_center.y;
        Matrix4x4 rotationMatrix = Matrix4x4.identity;
        rotationMatrix.SetRow(0, new Vector4(v.x, -v.y, handle.x, 0));
        rotationMatrix.SetRow(1, new Vector4(v.y, v.x, handle.y, 0));
        var rends = GetComponentsInChildren<Renderer>();
        foreach (var rend in rends)
        {
            rend.sharedMaterial.SetMatrix("_rotation_m", rotationMatrix);
        }
    }
    
    void Update()
    {
        if(active)
        {
            updateRotation(rotation_amount);
        }
    }
}
