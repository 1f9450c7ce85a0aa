/*
 * When enabled, sets global shader keywords and values for underwater depth fog, also in the
 * editor. One of two keywords is turned on and the other off, so shaders choose between the
 * pixel-shader depth fog variant and the other one. The values are sent only in OnEnable, so field
 * edits take effect on the next enable.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class UnderwaterDepthFog : MonoBehaviour
{
    public bool usePixelShaderDepthFog = false;
    /// <summary>
    /// By default the heights go downward: sea level -1, shallow end -2, mid end -3.
    /// </summary>
    public float SeaLevel = -1.0f;
    public float ShallowWaterEnd = -2.0f;
    public float ShallowWaterFalloff = 1.0f;
    public float MidWaterEnd = -3.0f;
    public float MidWaterFalloff = 1.0f;
    public Color ShallowWaterColor = new Color(1.0f, 0.0f, 0.0f, 0.0f); //a is unused
    public Color MidWaterColor = new Color(0.0f, 1.0f, 0.0f, 0.0f); //a is unused
    public Color DeepWaterColor = new Color(0.0f, 0.0f, 1.0f, 0.0f); //a is unused
    
    private void OnEnable()
    {
        if (usePixelShaderDepthFog)
        {
            Shader.EnableKeyword("USE_PS_DEPTHFOG_ON");
            Shader.DisableKeyword("USE_PS_DEPTHFOG_OFF");
        }
        else
        {
            Shader.DisableKeyword("USE_PS_DEPTHFOG_ON");
            Shader.EnableKeyword("USE_PS_DEPTHFOG_OFF");
        }

        Shader.SetGlobalFloat("_SeaLevel", SeaLevel);
        Shader.SetGlobalFloat("_ShallowWaterEnd", ShallowWaterEnd);
        Shader.SetGlobalFloat("_ShallowWaterFalloff", ShallowWaterFalloff);
        Shader.SetGlobalFloat("_MidWaterEnd", MidWaterEnd);
        Shader.SetGlobalFloat("_MidWaterFalloff", MidWaterFalloff);
        Shader.SetGlobalColor("_ShallowWaterColor", ShallowWaterColor);
        Shader.SetGlobalColor("_MidWaterColor", MidWaterColor);
        Shader.SetGlobalColor("_DeepWaterColor", DeepWaterColor);
    }
    
}
