/// <summary>
/// Drives a camera post-process chain of bloom, depth of field and a final composite. OnPreRender
/// sends tunables to shader globals and to a lazily built material, grabs a screen-sized temporary
/// texture Src, and points rendering at it. OnPostRender runs fixed sequences of material passes on
/// Src through temporary textures, chosen by PostProcessQualtiySetting, then composites to the
/// screen and releases Src. Src is the state the two callbacks share, so each OnPostRender relies
/// on the OnPreRender of the same frame. SaveState and RestoreState keep a single snapshot of most
/// tunables so callers can change them and put them back.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.Camera))]
[UnityEngine.ExecuteInEditMode]
public class BloomAndDOF : UnityEngine.MonoBehaviour {
    /// <summary>
    /// When true and focus is set, the DOF distances come from the camera-to-focus distance plus
    /// the offsets below, and DofStart and NearDofEnd are ignored.
    /// </summary>
    public bool AutomaticFocus;
    public UnityEngine.Transform focus;
    /// <summary>
    /// Added to the focus distance to give _DofStart; at distance 20 and farOffset 5 the far blur
    /// starts at 25.
    /// </summary>
    public float farOffset;
    /// <summary>
    /// Subtracted from the focus distance to give _NearDofEnd; at distance 20 and nearOffset 3 the
    /// near blur ends at 17.
    /// </summary>
    public float nearOffset;

    /// <summary>
    /// Divides the screen size for the intermediate textures, and OnPostRender raises values below
    /// 1 to 1; 1920x1080 at factor 2 gives 960x540.
    /// </summary>
    public int downsampleFactor = 2;
    /// <summary>
    /// Only takes effect at High or Highest quality, and only when the platform supports DefaultHDR
    /// render textures.
    /// </summary>
    public bool useHDR = true;

    /// <summary>
    /// Selects which pass chain OnPostRender runs and which render texture format OnPreRender uses
    /// for Src.
    /// </summary>
    public BloomAndDOF.PostProcessQuality PostProcessQualtiySetting = BloomAndDOF.PostProcessQuality.Highest;

    /// <summary>
    /// Fixed far DOF start, sent to shaders only while automatic focus is not in effect.
    /// </summary>
    public float DofStart = 300f;
    public float DofFalloff = 1f;

    public float NearDofEnd;
    public float NearDofFalloff = 1f;

    /// <summary>
    /// Bound as the bloom texture at Medium and Low, and as both the bloom and scene textures at
    /// Off.
    /// </summary>
    public UnityEngine.Texture2D BlackTex;

    public UnityEngine.Texture2D LUT;

    /// <summary>
    /// Sent to shaders clamped to 0.15..1, so slider values below 0.15 act as 0.15.
    /// </summary>
    [UnityEngine.RangeAttribute(0f, 1f)]
    public float GreyAmount;

    public float BloomThreshold = 1.5f;
    public float BloomIntensity = 1.25f;
    /// <summary>
    /// Halved for the frame at High quality.
    /// </summary>
    public float CompositeBloomIntesnity = 2.5f;
    public float BloomWidth = 2f;
    public float FlareIntesnsity = 0.075f;
    public float GhostDispersal = 0.35f;
    public float HaloWidth = 0.45f;
    public float Distortion = -6f;
    public float SharpenIntensity = 0.3f;
    public float ExposureAdjustment = 1.8f;

    /// <summary>
    /// When set, its forward direction overwrites AtmosphericLightVec every frame; otherwise the
    /// stored vector is sent as is.
    /// </summary>
    public UnityEngine.GameObject AtmosphericLight;
    public UnityEngine.Vector4 AtmosphericLightVec;
    public UnityEngine.Cubemap AmbientCubeMap;
    public UnityEngine.Texture2D BRDFTex;

    /// <summary>
    /// Allocated in OnPreRender and released at the end of every OnPostRender branch.
    /// </summary>
    public UnityEngine.RenderTexture Src;

    public UnityEngine.Texture2D VignetteTex;

    /// <summary>
    /// Awake resets both shader and material to null, so OnPreRender finds the shader and rebuilds
    /// the material on the first frame.
    /// </summary>
    public UnityEngine.Shader shader;
    public UnityEngine.Material material;

    /// <summary>
    /// Clamped again in OnPreRender because code can assign it outside the inspector range.
    /// </summary>
    [UnityEngine.RangeAttribute(0f, 1f)]
    public float FadeToBlack = 1f;

    public enum PostProcessQuality {
        Off,
        Low,
        Medium,
        High,
        Highest
    }

    /// <summary>
    /// Snapshot of the tunables; SharpenIntensity, CompositeBloomIntesnity, FadeToBlack, focus,
    /// downsampling and quality are not part of it, and valid marks whether a snapshot is held.
    /// </summary>
    private struct BloomDOFSaveState {
        public bool AutomaticFocus;
        public float farOffset;
        public float nearOffset;

        public float DofStart;
        public float DofFalloff;
        public float NearDofEnd;
        public float NearDofFalloff;

        public float BloomThreshold;
        public float BloomIntensity;
        public float BloomWidth;
        public float FlareIntesnsity;
        public float GhostDispersal;
        public float HaloWidth;
        public float Distortion;
        public float ExposureAdjustment;
        public float GreyAmount;
        public bool valid;
    }
 
    private BloomAndDOF.BloomDOFSaveState savestate = default(BloomAndDOF.BloomDOFSaveState);

    /// <summary>
    /// Copies the current tunables into the snapshot; if one is already held it logs an error but
    /// still overwrites it.
    /// </summary>
    public void SaveState() {
        if (savestate.valid)
        {
            UnityEngine.Debug.LogError("Overwritting BLOOM and DOF state!");
        }
        savestate.AutomaticFocus = AutomaticFocus;
        savestate.farOffset = farOffset;
        savestate.nearOffset = nearOffset;
        savestate.DofStart = DofStart;
        savestate.DofFalloff = DofFalloff;
        savestate.NearDofEnd = NearDofEnd;
        savestate.NearDofFalloff = NearDofFalloff;
        savestate.BloomThreshold = BloomThreshold;
        savestate.BloomIntensity = BloomIntensity;
        savestate.BloomWidth = BloomWidth;
        savestate.FlareIntesnsity = FlareIntesnsity;
        savestate.GhostDispersal = GhostDispersal;
        savestate.HaloWidth = HaloWidth;
        savestate.Distortion = Distortion;
        savestate.ExposureAdjustment = ExposureAdjustment;
        savestate.GreyAmount = GreyAmount;

        savestate.valid = true;
    }

    /// <summary>
    /// Does nothing without a snapshot, and clears valid after restoring, so a second restore is a
    /// no-op and the next SaveState logs nothing.
    /// </summary>
    public void RestoreState() {
        if (!savestate.valid) return;
        AutomaticFocus = savestate.AutomaticFocus;
        farOffset = savestate.farOffset;
        nearOffset = savestate.nearOffset;
        DofStart = savestate.DofStart;
        DofFalloff = savestate.DofFalloff;
        NearDofEnd = savestate.NearDofEnd;
        NearDofFalloff = savestate.NearDofFalloff;
        BloomThreshold = savestate.BloomThreshold;
        BloomIntensity = savestate.BloomIntensity;
        BloomWidth = savestate.BloomWidth;
        FlareIntesnsity = savestate.FlareIntesnsity;
        GhostDispersal = savestate.GhostDispersal;
        HaloWidth = savestate.HaloWidth;
        Distortion = savestate.Distortion;
        ExposureAdjustment = savestate.ExposureAdjustment;
        GreyAmount = savestate.GreyAmount;

        savestate.valid = false;
    }

    /// <summary>
    /// Draws one full-target quad with the given shader pass, reading src as _MainTex and writing
    /// into dest; OnPostRender passes a null dest for the final draw to the screen.
    /// </summary>
    private void hhBlit(UnityEngine.RenderTexture src, UnityEngine.RenderTexture dest, UnityEngine.Material mat, int Pass) {
        // The target is bound before the pass is set up, so the quad lands in dest.
        UnityEngine.Graphics.SetRenderTarget(dest);
        mat.SetTexture("_MainTex", src);

        // LoadOrtho maps 0..1 to the whole target so the unit quad covers it; PopMatrix at the end
        // restores the caller's matrices.
        UnityEngine.GL.PushMatrix();
        UnityEngine.GL.LoadOrtho();
        mat.SetPass(Pass);

        UnityEngine.GL.Begin(UnityEngine.GL.QUADS);
        UnityEngine.GL.Vertex3(0f, 0f, 0f);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(1f, 0f, 0f));

        UnityEngine.GL.Vertex3(1f, 0f, 0f);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(1f, 1f, 0f));

        UnityEngine.GL.Vertex3(1f, 1f, 0f);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(0f, 1f, 0f));

        UnityEngine.GL.Vertex3(0f, 1f, 0f);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(0f, 0f, 0f));

        UnityEngine.GL.End();
        UnityEngine.GL.PopMatrix();
    }

    /// <summary>
    /// Clears any snapshot, turns off the camera depth texture and forces the shader and material
    /// to be rebuilt.
    /// </summary>
    private void Awake() {
        savestate.valid = false;
        base.camera.depthTextureMode = UnityEngine.DepthTextureMode.None;
        shader = null;
        material = null;
    }

    private void OnPreRender() {
        // Sets these keywords globally, so every shader sees them, not just this material.
        UnityEngine.Shader.EnableKeyword("ANDROID_ON");
        UnityEngine.Shader.DisableKeyword("ANDROID_OFF");
        if (shader == null) {
            shader = UnityEngine.Shader.Find("Dortelor/screenfx/PostProcessEffect");
        }
        if (material == null) {
            material = new UnityEngine.Material(this.shader);
        }
        if (AtmosphericLight != null) {
            UnityEngine.Shader.SetGlobalVector("_AtmosphericLightDirection", AtmosphericLight.transform.forward.normalized);
            AtmosphericLightVec = AtmosphericLight.transform.forward.normalized;
        }
        else {
            UnityEngine.Shader.SetGlobalVector("_AtmosphericLightDirection", AtmosphericLightVec);
        }
        // Automatic focus: at distance 20 with farOffset 5 and nearOffset 3, _DofStart is 25 and
        // _NearDofEnd is 17.
        if (focus != null && AutomaticFocus) {
            UnityEngine.Shader.SetGlobalFloat("_DofStart", UnityEngine.Vector3.Distance(transform.position, focus.position) + farOffset);
            UnityEngine.Shader.SetGlobalFloat("_NearDofEnd", UnityEngine.Vector3.Distance(transform.position, focus.position) - nearOffset);
        }
        else {
            UnityEngine.Shader.SetGlobalFloat("_DofStart", DofStart);
            UnityEngine.Shader.SetGlobalFloat("_NearDofEnd", NearDofEnd);
        }
        FadeToBlack = UnityEngine.Mathf.Clamp01(FadeToBlack);

        UnityEngine.Shader.SetGlobalTexture("_AmbientCubeIBL", AmbientCubeMap);
        UnityEngine.Shader.SetGlobalTexture("_BRDFTex", BRDFTex);
        UnityEngine.Shader.SetGlobalFloat("_NearDofFalloff", NearDofFalloff);
        UnityEngine.Shader.SetGlobalFloat("_DofFalloff", DofFalloff);
        UnityEngine.Shader.SetGlobalFloat("_GreyAmount", UnityEngine.Mathf.Clamp(this.GreyAmount, 0.15f, 1f));
        UnityEngine.Shader.SetGlobalFloat("_FadeToBlack", FadeToBlack);

        // Material values are set every frame here; the High branch of OnPostRender overrides two
        // of them after this.
        material.SetFloat("_FadeToBlack", FadeToBlack);
        material.SetFloat("BloomThreshold", BloomThreshold);
        material.SetFloat("BloomIntensity", BloomIntensity);
        material.SetFloat("BloomWidth", BloomWidth);
        material.SetFloat("ExposureAdjustment", ExposureAdjustment);
        material.SetFloat("FlareIntesnsity", FlareIntesnsity);
        material.SetFloat("GhostDispersal", GhostDispersal);
        material.SetFloat("HaloWidth", HaloWidth);
        material.SetFloat("_Distortion", Distortion);
        material.SetFloat("_SharpenIntensity", SharpenIntensity);
        material.SetFloat("_PostCompBloomIntensity", CompositeBloomIntesnity);

        material.SetTexture("_Lut", LUT);
        material.SetTexture("_VignetteTex", VignetteTex);

        // All three conditions must hold for an HDR Src; otherwise the default format is used.
        if (useHDR && PostProcessQualtiySetting >= BloomAndDOF.PostProcessQuality.High && UnityEngine.SystemInfo.SupportsRenderTextureFormat(UnityEngine.RenderTextureFormat.DefaultHDR)) {
            // Src carries a 16-bit depth buffer because the camera renders the scene straight into
            // it.
            Src = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width, UnityEngine.Screen.height, 16, UnityEngine.RenderTextureFormat.DefaultHDR);
        } else {
            Src = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width, UnityEngine.Screen.height, 16, UnityEngine.RenderTextureFormat.Default);
        }
        Src.filterMode = UnityEngine.FilterMode.Bilinear;
        // Redirects the camera's rendering into Src, which OnPostRender then reads.
        UnityEngine.Graphics.SetRenderTarget(Src);
    }

    /// <summary>
    /// Each branch ends by drawing to the screen and releasing Src.
    /// </summary>
    private void OnPostRender() {
        // Guards against division by zero and negative sizes below.
        if (downsampleFactor < 1) {
            downsampleFactor = 1;
        }
        // At 1920x1080 and factor 2 this gives 960x540, and the Highest bloom textures at a
        // quarter of that are 240x135.
        int width = UnityEngine.Screen.width / downsampleFactor;
        int height = UnityEngine.Screen.height / downsampleFactor;
        // Highest runs two bloom chains, passes 2, 3 and 4 at the downsampled size and then 5, 3
        // and 4 at a quarter of it, plus a DOF chain of passes 1, 8 and 9, and composites with
        // pass 0.
        if (PostProcessQualtiySetting == BloomAndDOF.PostProcessQuality.Highest) {
            UnityEngine.RenderTexture renderTexture = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture, material, 2);
            UnityEngine.RenderTexture renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture, renderTexture2, material, 3);
            // Each intermediate is released as soon as the next pass has read it, and the two
            // variables take turns as source and target.
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture, material, 4);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            // Pass 5 writes into a texture a quarter of the downsampled width and height.
            renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width / 4, height / 4, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            renderTexture2.wrapMode = UnityEngine.TextureWrapMode.Repeat;
            hhBlit(renderTexture, renderTexture2, material, 5);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = UnityEngine.RenderTexture.GetTemporary(width / 4, height / 4, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture, material, 3);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width / 4, height / 4, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture, renderTexture2, material, 4);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);

            // DOF chain starts again from the full Src, independent of the bloom result.
            UnityEngine.RenderTexture renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture3, material, 1);
            renderTexture = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture3, renderTexture, material, 8);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture, renderTexture3, material, 9);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture2.wrapMode = UnityEngine.TextureWrapMode.Repeat;
            // The DOF and bloom results are set as globals as well as on the material before the
            // final composite.
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", renderTexture3);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", renderTexture2);
            material.SetTexture("_Dof", renderTexture3);
            material.SetTexture("_BloomTex", renderTexture2);
            // Final composite to the screen, reading Src as _MainTex with _Dof and _BloomTex.
            hhBlit(Src, null, material, 0);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        } else if (PostProcessQualtiySetting == BloomAndDOF.PostProcessQuality.High) {
            material.SetFloat("BloomIntensity", BloomIntensity / 2f);
            material.SetFloat("_PostCompBloomIntensity", CompositeBloomIntesnity / 2f);
            UnityEngine.RenderTexture renderTexture = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture, material, 2);
            UnityEngine.RenderTexture renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture, renderTexture2, material, 3);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture, material, 4);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);

            // Same DOF chain as Highest.
            UnityEngine.RenderTexture renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture3, material, 1);
            renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture3, renderTexture2, material, 8);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture3, material, 9);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", renderTexture3);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", renderTexture);
            material.SetTexture("_Dof", renderTexture3);
            material.SetTexture("_BloomTex", renderTexture);
            hhBlit(Src, null, material, 0);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        } else if (PostProcessQualtiySetting == BloomAndDOF.PostProcessQuality.Medium) {
            UnityEngine.RenderTexture renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture3, material, 1);
            UnityEngine.RenderTexture renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture3, renderTexture2, material, 8);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.Default);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture3, material, 9);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", renderTexture3);
            material.SetTexture("_Dof", renderTexture3);
            material.SetTexture("_BloomTex", BlackTex);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", BlackTex);
            hhBlit(Src, null, material, 10);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        } else if (PostProcessQualtiySetting == BloomAndDOF.PostProcessQuality.Low) {
            UnityEngine.RenderTexture renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.RGB565);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(Src, renderTexture3, material, 1);
            UnityEngine.RenderTexture renderTexture2 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.RGB565);
            renderTexture2.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture3, renderTexture2, material, 8);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            renderTexture3 = UnityEngine.RenderTexture.GetTemporary(width, height, 0, UnityEngine.RenderTextureFormat.RGB565);
            renderTexture3.filterMode = UnityEngine.FilterMode.Bilinear;
            hhBlit(renderTexture2, renderTexture3, material, 9);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture2);
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", renderTexture3);
            material.SetTexture("_Dof", renderTexture3);
            material.SetTexture("_BloomTex", BlackTex);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", BlackTex);
            hhBlit(Src, null, material, 10);
            UnityEngine.RenderTexture.ReleaseTemporary(renderTexture3);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        } else if (PostProcessQualtiySetting == BloomAndDOF.PostProcessQuality.Off) {
            hhBlit(Src, null, material, 11);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", BlackTex);
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", BlackTex);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        } else {
            hhBlit(Src, null, material, 11);
            UnityEngine.Shader.SetGlobalTexture("_BloomTex", BlackTex);
            UnityEngine.Shader.SetGlobalTexture("_SceneTex", BlackTex);
            UnityEngine.RenderTexture.ReleaseTemporary(Src);
        }
    }
}
