/*
 * Copies this component's fog settings into global shader properties just before the camera it
 * sits on renders, so every shader reading those globals shares one fog setup. ExecuteInEditMode
 * makes the same upload happen in the editor. EnvironmentSetter.SetupCamera overwrites these
 * public fields from a preset, and the next render publishes them.
 */
using UnityEngine;
using System;


[ExecuteInEditMode()]
public class DistanceFog : MonoBehaviour
{
    public bool useFog = false;
    /// <summary>
    /// The Range attributes only limit the inspector sliders; values set from code are not clamped.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float minFog = 0.0f;
    public float Density = 1.0f;
    public float FogStart = 1.0f;
    public float FogFalloff = 1.0f;
    public float HeightFogStart = 1.0f;
    public float HeightFogFalloff = 1.0f;
    [Range(0.0f, 1.0f)]
    public float maxFog = 1.0f;
    public Color fogColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color inscatteringCol = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public float inscatteringRadius = 10f;
    [Range(0.0f, 1.0f)]
    public float SkyBoxFogContribution = 1.0f;

    private void OnStart()
    {

    }

    private void OnEnable()
    {
    }

    void OnPreRender()
    {
        Shader.SetGlobalFloat("_SkyBoxFogContribution", SkyBoxFogContribution);

        Shader.SetGlobalFloat("_Density", Density);

        Shader.SetGlobalFloat("_HeightFogStart", HeightFogStart);
        Shader.SetGlobalFloat("_HeightFogFalloff", HeightFogFalloff);

        Shader.SetGlobalFloat("_FogStart", FogStart);
        Shader.SetGlobalFloat("_FogFalloff", FogFalloff);
        Shader.SetGlobalFloat("_HeightFogStart", HeightFogStart);
        Shader.SetGlobalFloat("_HeightFogFalloff", HeightFogFalloff);
        // Both colors are tripled before upload, so a white inspector color reaches the shader as
        // (3, 3, 3, 3), alpha included.
        Shader.SetGlobalColor("_FogColor", fogColor * 3.0f);
        Shader.SetGlobalFloat("_MinFog", minFog);
        Shader.SetGlobalFloat("_MaxFog", maxFog);


        Shader.SetGlobalColor("_InscatteringCol", inscatteringCol * 3.0f);
        Shader.SetGlobalFloat("_inscatteringRadius", inscatteringRadius);
    }
}
