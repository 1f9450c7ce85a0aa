/*
 * A component holding one environment preset: fog, bloom and flare values, textures, ambient
 * color, a sun light name and a rain flag. EnvironmentSetter copies these fields into the camera's
 * DistanceFog and BloomAndDOF and uses Raining to choose rain and the rain BRDF texture.
 */
using UnityEngine;
	
public class EnvironmentSettings : MonoBehaviour {
	
    public Color AmbientLightColor;

	public float Density = 1.0f;
	public float FogStart = 1.0f;
	public float FogFalloff = 1.0f;
	public float HeightFogStart = 1.0f;
	public float HeightFogFalloff = 1.0f;
	[Range(0.0f, 1.0f)]
	public float minFog = 0.0f;
	[Range(0.0f, 1.0f)]
	public float maxFog = 1.0f;
	public Color fogColor = new Color(1.0f,1.0f,1.0f,1.0f);
	public Color inscatteringCol = new Color(1.0f,1.0f,1.0f,1.0f);
	public float inscatteringRadius = 10f;
	[Range(0.0f, 1.0f)]
	public float SkyBoxFogContribution = 1.0f;

	
	public float ExposureAdjustment = 1.0f;	
	public float BloomThreshold = 1.5f;
	public float BloomIntensity = 5.0f;
	public float CompositeBloomIntesnity = 2.5f;
	public float FlareIntesnsity = 0.075f;
	public float GhostDispersal = 0.35f;
	public float HaloWidth = 0.45f;
	public float Distortion = -6.0f;
	
    public GameObject AtmosphericLight;
    public Vector4 AtmosphericLightVec;

    public string LUT;
	public string AmbientCubeMap;
	public Texture2D BRDFTex;
	public Texture2D BRDFTex_Rain;
	
	public string LightMap;

    /// <summary>
    /// An empty name makes EnvironmentSetter use the sunshine object's Default child light.
    /// </summary>
    public string SunshineLightName = string.Empty;
    public bool Raining;

	public EnvironmentSettings(){
		
	}
}
