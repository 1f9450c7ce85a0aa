/*
 * Runs camera and material effect components and reads back what they leave in shader globals,
 * keywords and material properties. Two helpers build the scene pieces: Cam adds a Camera to a new
 * object, and Mat gives an object a MeshRenderer whose shared material uses the Test shader,
 * optionally zeroing named vector properties first. Most tests configure an effect, step once and
 * compare exact values. Several expected numbers are derived from the inputs, such as a focus
 * distance plus an offset, or a tripled colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Camera and material effects, run by their own messages (Update, the camera's
    /// OnPreRender/OnPostRender); what they hand the shaders and materials is checked.
    /// </summary>
    public class EffectsRenderTests : TechScene
    {
        private Camera Cam(string name = "Camera")
        {
            return Make(name).AddComponent<Camera>();
        }

        /// <summary>
        /// The returned reference is the renderer's shared material itself, and each listed
        /// property starts at Vector4.zero.
        /// </summary>
        private Material Mat(GameObject go, params string[] properties)
        {
            var mat = new Material(Shader.Find("Test"));
            foreach (string p in properties) mat.SetVector(p, Vector4.zero);
            go.AddComponent<MeshRenderer>().sharedMaterial = mat;
            return mat;
        }

        [Fact]
        public void BloomAndDofFocusesOnItsTargetAndHalvesBloomAtHighQuality()
        {
            var cam = Cam();
            var focus = Make("Focus");
            focus.transform.position = new Vector3(0, 0, 20);
            var bloom = Scripted<BloomAndDOF>(cam.gameObject, b =>
            {
                b.focus = focus.transform; b.AutomaticFocus = true; b.farOffset = 5; b.nearOffset = 3;
                b.GreyAmount = 0.05f; b.PostProcessQualtiySetting = BloomAndDOF.PostProcessQuality.High;
            });
            // SaveState and RestoreState around the threshold change must undo it: the material
            // later shows the saved threshold of 1.5, not 9.
            bloom.SaveState();
            bloom.BloomThreshold = 9f;
            bloom.RestoreState();
            // With AutomaticFocus on and the focus at z 20, farOffset 5 gives _DofStart 25 and
            // nearOffset 3 gives _NearDofEnd 17.
            Step();
            Assert.Equal(25f, Shader.GetGlobalFloat("_DofStart"));
            Assert.Equal(17f, Shader.GetGlobalFloat("_NearDofEnd"));
            // GreyAmount 0.05 is expected to reach the shader tripled, as 0.15.
            Assert.Equal(0.15f, Shader.GetGlobalFloat("_GreyAmount"));
            // With High quality selected, the ANDROID_ON keyword is expected on and the bloom
            // intensity halved to 0.625.
            Assert.True(Shader.IsKeywordEnabled("ANDROID_ON"));
            Assert.Equal("Dortelor/screenfx/PostProcessEffect", bloom.material.shader.name);
            Assert.Equal(1.5f, bloom.material.GetFloat("BloomThreshold"));
            Assert.Equal(0.625f, bloom.material.GetFloat("BloomIntensity"));
            // The depth-of-field input must be the very texture published globally as _SceneTex.
            Assert.Same(Shader.GetGlobalTexture("_SceneTex"), bloom.material.GetTexture("_Dof"));
        }

        [Fact]
        public void DistanceFogSetsTheFogGlobalsBeforeRendering()
        {
            // Density reaches _Density unchanged, while each channel of the fog colour, alpha
            // included, is expected tripled: (0.5, 0, 0, 1) becomes (1.5, 0, 0, 3).
            Scripted<DistanceFog>(Cam().gameObject, f => { f.Density = 0.4f; f.fogColor = new Color(0.5f, 0f, 0f, 1f); });
            Step();
            Assert.Equal(0.4f, Shader.GetGlobalFloat("_Density"));
            Assert.Equal(new Color(1.5f, 0f, 0f, 3f), Shader.GetGlobalColor("_FogColor"));
        }

        [Fact]
        public void UnderwaterDepthFogSwitchesItsKeywordOnEnable()
        {
            // No frame is stepped: adding the component runs its enable handler, which must switch
            // the pixel-shader fog keyword pair to ON and publish SeaLevel.
            Scripted<UnderwaterDepthFog>(Make("Water"), f => { f.usePixelShaderDepthFog = true; f.SeaLevel = -4f; });
            Assert.True(Shader.IsKeywordEnabled("USE_PS_DEPTHFOG_ON"));
            Assert.False(Shader.IsKeywordEnabled("USE_PS_DEPTHFOG_OFF"));
            Assert.Equal(-4f, Shader.GetGlobalFloat("_SeaLevel"));
        }

        [Fact]
        public void EnvironmentSetterAppliesAPresetToCameraRainAndSun()
        {
            var env = Make("Environment");
            var rainTex = new Texture2D(1, 1);
            // The preset is a child of the environment object and is looked up by the name Storm
            // given in its definition.
            var preset = Make("Storm", env).AddComponent<EnvironmentSettings>();
            preset.Raining = true; preset.Density = 2f; preset.BRDFTex_Rain = rainTex; preset.SunshineLightName = "Moon";
            // RainFXController gets ScreenSplash, Rain and GroundSplash, each as a container
            // object plus an FX object with a particle system, all children of the rain object and
            // set on it by field name.
            var rain = Scripted<RainFXController>(Make("Rain", env), r =>
            {
                foreach (string n in new[] { "ScreenSplash", "Rain", "GroundSplash" })
                {
                    SceneBuild.Set(r, n + "Container", Make(n + "Container", r.gameObject));
                    var fx = Make(n + "FX", r.gameObject);
                    fx.AddComponent<ParticleSystem>();
                    SceneBuild.Set(r, n + "FX", fx);
                }
            });
            var setter = Scripted<EnvironmentSetter>(env, s =>
            {
                SceneBuild.Set(s, "EnvironmentSettings", new[] { new EnvironmentSetter.EnvironmentSettingDef { Setting = preset, Name = "Storm" } });
                SceneBuild.Set(s, "RainFX", rain);
            });
            // Sunshine gets two child lights; the preset's SunshineLightName of Moon is expected
            // to pick the second.
            var sun = Make("Sunshine", env).AddComponent<Sunshine>();
            Make("Default", sun.gameObject).AddComponent<Light>();
            var moon = Make("Moon", sun.gameObject).AddComponent<Light>();
            var cam = Cam();
            cam.gameObject.AddComponent<DistanceFog>();
            cam.gameObject.AddComponent<BloomAndDOF>();
            // The ground splash container should follow this camera position on x and z while
            // sitting at y 0.
            cam.transform.position = new Vector3(4, 10, 6);

            // The sun controller is set up before the preset is applied and the camera after it,
            // then one frame lets the effects update.
            setter.SetupSunshineController(sun);
            setter.ApplyEnvironmentSettings("Storm");
            setter.SetupCamera(cam);
            Step();
            Assert.True(rain.transform.Find("RainFX").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(2f, cam.GetComponent<DistanceFog>().Density);
            Assert.Same(rainTex, cam.GetComponent<BloomAndDOF>().BRDFTex);
            Assert.Same(moon, sun.SunLight);
            // The screen splash container is expected to have moved under the camera.
            Assert.NotNull(cam.transform.Find("ScreenSplashContainer"));
            Assert.Equal(new Vector3(4, 0, 6), rain.transform.Find("GroundSplashContainer").position);
        }

        [Fact]
        public void SetHsvPutsTheColourMatrixOnTheMaterial()
        {
            var go = Make("Jersey");
            var mat = Mat(go);
            // With EnableUpdate on, the frame is expected to write the colour matrix for hue 120,
            // saturation 1 and value 0.5 into _HSV.
            Scripted<setHSV>(go, h => { h.EnableUpdate = true; h.HSV = new Vector3(120f, 1f, 0.5f); });
            Step();
            // Because w is 0, only the 3×3 colour part of the matrix acts on the grey.
            Vector4 grey = mat.GetMatrix("_HSV") * new Vector4(0.5f, 0.5f, 0.5f, 0f);
            Assert.InRange(grey.x, 0.24f, 0.26f);          // a hue turn keeps grey grey; value 0.5 halves it
            Assert.InRange(grey.z, 0.24f, 0.26f);
        }

        [Fact]
        public void SetMaterialDofWritesTheTargetDistanceAndRestoresOnDisable()
        {
            var cam = Cam();
            var mat = new Material(Shader.Find("Test"));
            mat.SetVector("_CamDistance", new Vector4(1, 2, 3, 4));
            var target = Make("Ball");
            target.transform.position = new Vector3(0, 0, 12);
            // The DOF material sits on no renderer, so only SetMaterialDOF writes its
            // _CamDistance.
            var dof = Scripted<SetMaterialDOF>(cam.gameObject, d => { d.DOFmaterials = new[] { mat }; d.target = target.transform; });
            Step();
            // The ball 12 units ahead of the camera at the origin shows up as the 12 in x.
            Assert.Equal(new Vector4(12, 20, 0, 1), mat.GetVector("_CamDistance"));
            // Disabling must put back the vector the material held before, (1, 2, 3, 4), without a
            // frame step.
            dof.enabled = false;
            Assert.Equal(new Vector4(1, 2, 3, 4), mat.GetVector("_CamDistance"));
        }

        [Fact]
        public void InputShaderRotationTurnsUvsAboutTheCentre()
        {
            var go = Make("Dial");
            var mat = Mat(Make("Face", go));
            // The rotation component sits on the parent, while the material is on the child Face.
            go.AddComponent<InputShaderRotation>().rotation_amount = Mathf.PI / 2;
            Step();
            // Applying the matrix's top two rows affinely to UV (1, 0.5), half a unit right of the
            // centre (0.5, 0.5), a quarter turn must land half a unit above it.
            Matrix4x4 m = mat.GetMatrix("_rotation_m");
            Assert.Equal(0.5f, m[0, 0] * 1f + m[0, 1] * 0.5f + m[0, 2], 4);     // (1, 0.5) -> (0.5, 1)
            Assert.Equal(1f, m[1, 0] * 1f + m[1, 1] * 0.5f + m[1, 2], 4);
        }

        [Fact]
        public void InputScalesGoToTheMaterial()
        {
            var path = Make("Path");
            var mat = Mat(path);
            var points = new[] { Make("A"), Make("B"), Make("C") };
            points[1].transform.position = new Vector3(3, 4, 0);
            points[2].transform.position = new Vector3(3, 4, 12);
            var byDistance = path.AddComponent<InputDistanceAsScale>();
            // The targets run A (0,0,0), B (3,4,0), C (3,4,12): segments of 5 and 12 make a
            // 17-unit path, and _Scale is expected at 170, ten times that.
            byDistance.targets = System.Array.ConvertAll(points, p => p.transform);
            Step();
            Assert.Equal(170f, mat.GetFloat("_Scale"));

            var arrow = Make("Arrow");
            var arrowMat = Mat(arrow);
            arrow.transform.localScale = new Vector3(2, 3, 4);
            // inputY picks the y of the local scale (2, 3, 4), so _Scale becomes 3.
            arrow.AddComponent<InputNonUniformScale>().inputY = true;
            Step();
            Assert.Equal(3f, arrowMat.GetFloat("_Scale"));
        }

        [Fact]
        public void GradientColoursVerticesFromBottomToTop()
        {
            var go = Make("Bar");
            go.AddComponent<Image>();
            var gradient = go.AddComponent<GradientImageVertexEffect>();
            gradient.SetColours(Color.white, Color.black);
            var verts = new List<UIVertex>();
            // Three vertices at heights 0, 25 and 100 span the set; the gradient should run from
            // the first colour at the lowest vertex to the second at the highest.
            foreach (float y in new[] { 0f, 25f, 100f }) verts.Add(new UIVertex { position = new Vector3(0, y, 0) });
            gradient.ModifyVertices(verts);
            Assert.Equal(new Color32(255, 255, 255, 255), verts[0].color);
            // 25 of 100 is a quarter of the way up, so white fades a quarter toward black: 255 ×
            // 0.75 = 191.25, stored as 191.
            Assert.Equal(new Color32(191, 191, 191, 255), verts[1].color);
            Assert.Equal(new Color32(0, 0, 0, 255), verts[2].color);
        }

        [Fact]
        public void PlayOnAllMaterialsAnimatesItsOwnMaterialCopies()
        {
            var go = Make("Glow");
            var shared = new Material(Shader.Find("Test"));
            shared.SetVector("_uvOffset", new Vector4(1, 1, 1, 0));
            shared.SetColor("_Color1", Color.black);
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = shared;
            var play = go.AddComponent<PlayOnAllMaterials>();
            // Playing forwards must put a new material on the renderer and animate that copy.
            // After 40 frames its _uvOffset w is 2.5 and _Color1 has gone from black to white with
            // zero alpha, while the shared original keeps its starting offset.
            play.playMaterial(PlayOnAllMaterials.PlayOnAllMaterialsDirection.forwards);
            Step(40);
            Assert.NotSame(shared, renderer.sharedMaterial);
            Assert.Equal(new Vector4(1, 1, 1, 2.5f), renderer.sharedMaterial.GetVector("_uvOffset"));
            Assert.Equal(new Color(1, 1, 1, 0), renderer.sharedMaterial.GetColor("_Color1"));
            Assert.Equal(new Vector4(1, 1, 1, 0), shared.GetVector("_uvOffset"));
        }

        [Fact]
        public void PlayMaterialAttributeRampsAFloatThenHidesItsObject()
        {
            var mat = new Material(Shader.Find("Test"));
            mat.SetFloat("_Glow", 0f);
            var go = Make("Flash");
            // The float ramps _Glow from 0 to 2 over 0.5 seconds, and deactivateObjectOnFinish
            // hides the object at the end.
            Scripted<PlayMaterialAttribute>(go, p => { p.affectMat = mat; p.attrName = "_Glow"; p._setFloat = true; p.playTime = 0.5f; p.floatStartToEnd = new Vector2(0, 2); p.deactivateObjectOnFinish = true; });
            // At 1/60 second a frame, 15 frames are 0.25 seconds, half the play time, so the glow
            // should be near 1.
            Step(15);
            Assert.InRange(mat.GetFloat("_Glow"), 0.9f, 1.1f);
            // Thirty more frames pass the 0.5 seconds, so the object must be off.
            Step(30);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void CharacterShadowGetsItsBonePositions()
        {
            var go = Make("Shadow");
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Test"));
            var leg = Make("LeftLeg");
            leg.transform.position = new Vector3(1, 2, 3);
            // Only LeftLeg is assigned; the unassigned head is expected to appear as (1000, 1000,
            // 1000) in the material.
            go.AddComponent<AssignCharacterShadowTransforms>().LeftLeg = leg.transform;
            Step();
            var mat = go.GetComponent<MeshRenderer>().material;
            Assert.Equal(new Vector4(1, 2, 3, 0), mat.GetVector("_LeftLeg"));
            Assert.Equal(new Vector4(1000, 1000, 1000, 0), mat.GetVector("_Head"));
        }
    }
}
