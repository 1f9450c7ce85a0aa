public class setHSV : UnityEngine.MonoBehaviour {
    public bool EnableUpdate;

    /// <summary>
    /// x is a hue angle in degrees, y saturation and z value; the default of hue 0 with saturation
    /// and value 1 makes the adjustment matrix the identity.
    /// </summary>
    public UnityEngine.Vector3 HSV = new UnityEngine.Vector3(0, 1, 1);

    private UnityEngine.Matrix4x4 YIQin = UnityEngine.Matrix4x4.identity;
    private UnityEngine.Matrix4x4 YIQout = UnityEngine.Matrix4x4.identity;

    void Start() {
        YIQout.SetRow(0, new UnityEngine.Vector4(1, 0.956f, 0.621f, 0));
        YIQout.SetRow(1, new UnityEngine.Vector4(1, -0.272f, -0.647f, 0));
        YIQout.SetRow(2, new UnityEngine.Vector4(1, -1.107f, 1.705f, 0));

        YIQin.SetRow(0, new UnityEngine.Vector4(0.299f, 0.596f, 0.114f, 0));
        YIQin.SetRow(1, new UnityEngine.Vector4(0.596f, -0.274f, -0.321f, 0));
        YIQin.SetRow(2, new UnityEngine.Vector4(0.211f, -0.523f, 0.311f, 0));
    }

    public void updateHSVcolorOnMaterial() {
        float num = this.HSV.z*this.HSV.y*UnityEngine.Mathf.Cos(this.HSV.x*UnityEngine.Mathf.PI/180f);
        float num2 = this.HSV.z*this.HSV.y*UnityEngine.Mathf.Sin(this.HSV.x*UnityEngine.Mathf.PI/180f);
        UnityEngine.Matrix4x4 identity = UnityEngine.Matrix4x4.identity;
        identity.SetRow(0, new UnityEngine.Vector4(this.HSV.z, 0f, 0f, 0f));
        identity.SetRow(1, new UnityEngine.Vector4(0f, num, -num2, 0f));
        identity.SetRow(2, new UnityEngine.Vector4(0f, num2, num, 0f));
        // YIQin is the rightmost factor, so it is applied to a colour first and YIQout last;
        // swapping the order would give a different colour transform.
        identity = this.YIQout*identity*this.YIQin;
        base.renderer.sharedMaterial.SetMatrix("_HSV", identity);
    }

    // Update is called once per frame
    void Update() {
        if (this.EnableUpdate) {
            this.updateHSVcolorOnMaterial();
        }
    }
}
