/*
 * Holds named EnvironmentSettings presets and applies one to the scene: ApplyEnvironmentSettings
 * picks the preset by name and starts or stops rain, then SetupCamera copies that preset into the
 * camera's DistanceFog and BloomAndDOF, attaches the rain effect to the camera and chooses the sun
 * light. The chosen preset lives in a field both methods share, so ApplyEnvironmentSettings must
 * run before SetupCamera for the camera to get it. SetupSunshineController must run before
 * SetupCamera for the sun light to be switched.
 */
using UnityEngine;

public class EnvironmentSetter : MonoBehaviour {

	[System.Serializable]
	public struct EnvironmentSettingDef
	{
		[SerializeField]
		public EnvironmentSettings Setting;
		[SerializeField]
		public string Name;
	}
	
	/// <summary>
	/// Presets matched by their Name in ApplyEnvironmentSettings.
	/// </summary>
	[SerializeField]
	private EnvironmentSettingDef[] EnvironmentSettings;

	[SerializeField]
	private RainFXController RainFX;
	[SerializeField]
	private bool SetCameraSettings = true;
	[SerializeField]
	private bool SetLightingSettings = false;

	private BloomAndDOF[] BloomAndDOFSetting;
	private DistanceFog[] DistanceFogSetting;

	private Texture2D LUT;
	private Texture2D BRDFTex;
	private Cubemap AmbientCubeMap;
	
	private EnvironmentSettings EnvironmentSetting;
	
	[SerializeField]
	private Camera ActiveCamera;
	
	private Sunshine SunshineController;
	
	void Start () {
	
	}
	
	/// <summary>
	/// True only when the global maximum shader LOD is 1000 or higher; rain and the rain BRDF
	/// texture are used only then.
	/// </summary>
	public bool isSupportedByGraphicsQuality()
	{
		if(Shader.globalMaximumLOD >= 1000)
		{	
			return true;
		}
		return false;
	}

    public void DefaultSunshineController()
    {
        if (SunshineController != null)
        {
            // Takes the Light on the sunshine object's child named Default as the sun.
            Transform lightTransform = SunshineController.gameObject.transform.FindChildOnlyByName("Default");
            SunshineController.SunLight = lightTransform.GetComponent<Light>();
        }
    }

	public void SetupSunshineController(Sunshine sunshine = null)
	{
		// Once a controller is set, later calls return at once, even when given a different one.
		if (SunshineController != null) 
		{
			return;
		}
		if (sunshine==null)
		{
			// With no argument, looks the controller up by scene path; if nothing is found it
			// stays null, and SetupCamera then skips the sun light step.
			GameObject sunObj = GameObject.Find("Root_Boot/Sunshine");
			if (sunObj != null) 
			{
                SunshineController = sunObj.GetComponent<Sunshine>();
			}
			else
			{
				Debug.Log("Could not find Sunshine controller!", "Rendering");
			}
		}
		else
		{
			SunshineController = sunshine;
		}
	}
	
	public void ApplyEnvironmentSettings(string settingName = "ClearSkies")
	{   
		Debug.Log("Environment Setting:" + settingName);
		
		// Scans every entry without stopping, so with duplicate names the last match wins; with no
		// match the previously chosen preset is kept.
		foreach(EnvironmentSettingDef def in EnvironmentSettings)
		{
			if(def.Name == settingName)
			{
				EnvironmentSetting = def.Setting;		
			}
		}
		
		// Below the quality threshold rain is neither started nor stopped, so rain already running
		// keeps its state.
		if(isSupportedByGraphicsQuality()) 
		{
            if (this.EnvironmentSetting.Raining)
            {
                RainFX.StartRain();
            }
            else
            {
                RainFX.StopRain();
            }

		}
	}
	
	public void SetupCamera(Camera camera)
	{
		ActiveCamera = camera;
		
		BloomAndDOF bloomAndDOF = camera.gameObject.GetComponent<BloomAndDOF>();
		DistanceFog distanceFog = camera.gameObject.GetComponent<DistanceFog>();
		
		distanceFog.Density = EnvironmentSetting.Density;
		distanceFog.FogStart = EnvironmentSetting.FogStart;
		distanceFog.FogFalloff = EnvironmentSetting.FogFalloff;
		distanceFog.HeightFogStart = EnvironmentSetting.HeightFogStart;
		distanceFog.HeightFogFalloff = EnvironmentSetting.HeightFogFalloff;
		distanceFog.minFog = EnvironmentSetting.minFog;
		distanceFog.maxFog = EnvironmentSetting.maxFog;
		distanceFog.fogColor = EnvironmentSetting.fogColor;
		distanceFog.inscatteringCol = EnvironmentSetting.inscatteringCol;
		distanceFog.inscatteringRadius = EnvironmentSetting.inscatteringRadius;
		distanceFog.SkyBoxFogContribution = EnvironmentSetting.SkyBoxFogContribution;

		bloomAndDOF.ExposureAdjustment = EnvironmentSetting.ExposureAdjustment;	
		bloomAndDOF.BloomThreshold = EnvironmentSetting.BloomThreshold;
		bloomAndDOF.BloomIntensity = EnvironmentSetting.BloomIntensity;
		bloomAndDOF.CompositeBloomIntesnity = EnvironmentSetting.CompositeBloomIntesnity;
		bloomAndDOF.FlareIntesnsity = EnvironmentSetting.FlareIntesnsity;
		bloomAndDOF.GhostDispersal = EnvironmentSetting.GhostDispersal;
		bloomAndDOF.HaloWidth = EnvironmentSetting.HaloWidth;
		bloomAndDOF.Distortion = EnvironmentSetting.Distortion;
		bloomAndDOF.AtmosphericLight = EnvironmentSetting.AtmosphericLight;
		bloomAndDOF.AtmosphericLightVec = EnvironmentSetting.AtmosphericLightVec;

		// The rain BRDF texture needs both a raining preset and the quality check; otherwise the
		// normal one is used.
		if(EnvironmentSetting.Raining && isSupportedByGraphicsQuality()) 
		{
            bloomAndDOF.BRDFTex = EnvironmentSetting.BRDFTex_Rain;
		}
		else
		{	
			bloomAndDOF.BRDFTex = EnvironmentSetting.BRDFTex;
		}

        RainFX.AttachToCamera(camera.gameObject);

        if (SetLightingSettings)
        {
            LoadLightmap();
        }
		
		// Uses the preset's named child light when found; an empty name or an unfound child both
		// fall back to the Default child.
		if (SunshineController != null)
		{
            if (!string.IsNullOrEmpty(EnvironmentSetting.SunshineLightName))
            {
                Transform lightTransform = SunshineController.gameObject.transform.FindChildOnlyByName(EnvironmentSetting.SunshineLightName);
                if (lightTransform != null)
                {
                    SunshineController.SunLight = lightTransform.GetComponent<Light>();
                }
                else
                {
                    Debug.LogError("No Sunshine Light Found!", "Rendering");
                    DefaultSunshineController();
                }
            }
            else
            {
                DefaultSunshineController();
            }
		}
	}

	/// <summary>
	/// Sets the scene's ambient light color from the preset; runs only when SetLightingSettings is
	/// on.
	/// </summary>
	private void LoadLightmap(){
        RenderSettings.ambientLight = EnvironmentSetting.AmbientLightColor;
	}
}
