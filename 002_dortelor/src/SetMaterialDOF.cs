/*
 * Feeds a focus distance into a shader vector on a set of materials, so their depth-of-field
 * setting follows a target. OnEnable saves each material's vector by index, Update pushes
 * (distance, falloff, 0, blur) only when the distance has changed and this object's camera is
 * enabled, and OnDisable writes the saved vectors back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetMaterialDOF : MonoBehaviour {
	
	public Transform    target;
	public Material[]	DOFmaterials;
	public float 		noTargetDistance 	= 50f;
	public float 		focalFalloff		= 20f;
	[Range(0f,1f)]
	public float 		blurAmount			= 1f;
	
	/// <summary>
	/// Indexed like DOFmaterials; slots for materials that lack the property stay zero and are
	/// skipped on restore.
	/// </summary>
	Vector4[] initialMatSetting;
    private float _lastDistance = 0.0f;

    const string _matPropertyName = "_CamDistance";
	void OnEnable()
	{
		initialMatSetting = new Vector4[DOFmaterials.Length];
		int j = 0;
		foreach (var mat in DOFmaterials) {
            if(mat != null && mat.HasProperty(_matPropertyName))
            {
				initialMatSetting[j] = mat.GetVector(_matPropertyName);
            }
            j++;
		}
	}
	
	void setMaterialDOF(float dist)
	{
		Vector4 matSetting = new Vector4(dist,focalFalloff,0.0f,blurAmount);
		foreach (var mat in DOFmaterials) {
            if(mat != null && mat.HasProperty(_matPropertyName))
            {
			    mat.SetVector(_matPropertyName, matSetting);
            }
		}
	}
	
	// Update is called once per frame
	void Update () {
        float dist = noTargetDistance;
		if(target)
		{
			dist = Vector3.Distance(transform.position,target.transform.position);
		}
        // Only a change in distance triggers a push, so editing focalFalloff or blurAmount alone
        // waits for the next distance change.
        if (dist != _lastDistance && this.camera && this.camera.enabled)
        {
            _lastDistance = dist;
            setMaterialDOF(dist);
        }
	}
	
	void OnDisable()
	{
		if (initialMatSetting.Length > 0) 
		{
			for(int i=0; i < Mathf.Min(initialMatSetting.Length, DOFmaterials.Length); i++)
			{
                var mat = DOFmaterials[i];
                if (mat != null && mat.HasProperty(_matPropertyName))
                {
                    mat.SetVector(_matPropertyName, initialMatSetting[i]);
                }

			}
		}
	}

}
