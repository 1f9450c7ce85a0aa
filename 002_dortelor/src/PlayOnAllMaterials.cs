/*
 * Gives every child renderer its own material copy. On request it animates _uvOffset.w between
 * range.x and range.y and _Color1 between a scaled fromColor and toColor, across all of them,
 * forwards or backwards. playMaterial sets the direction and start value, and playEffect steps a
 * shared lerper each frame until it leaves 0 to 1.02. OnEnable resets the materials to their start
 * values.
 */
using UnityEngine;
using System.Collections;

public class PlayOnAllMaterials : MonoBehaviour
{
	public enum PlayOnAllMaterialsDirection : sbyte
	{
		forwards = 1,
		backwards = -1,
	}

	/// <summary>
	/// This vector is shared by all renderers. Its x, y and z come from the last _uvOffset read in
	/// OnEnable, and playing changes only w.
	/// </summary>
	private Vector4 matVecTemp;
	
	public Color fromColor = new Color(0,0,0,0);
	public Color toColor = new Color(1,1,1,0);
	public float fromColorMultiplier = 1;
	
	public Vector2 range = new Vector2(5.01f,2.5f);
	
	private float lerper;
	public float speed = 2f;
	
	private float playDirection = -1f;
	
	private Renderer[] rendrs;
	
	void Awake()
	{
		rendrs = GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in rendrs)
		{
			// Assigning a new Material built from the shared one gives each renderer its own
			// instance. The later sharedMaterial writes then affect only these renderers.
			rend.material = new Material(rend.sharedMaterial);
		}
	}
	
	public void Reset()
	{
	}
	
	IEnumerator playEffect()
	{
		rendrs = GetComponentsInChildren<Renderer>();
		while (lerper <= 1.02f && lerper >=0f)
		{
			foreach(Renderer rend in rendrs)
			{
				if(rend == null)
					continue;

				matVecTemp.w = Mathf.Lerp(range.x, range.y, lerper);

				if(rend.sharedMaterial.HasProperty("_uvOffset"))
				{
					rend.sharedMaterial.SetVector("_uvOffset", matVecTemp);
				}
				if(rend.sharedMaterial.HasProperty("_Color1"))
				{
					rend.sharedMaterial.SetColor("_Color1", Color.Lerp(fromColor * fromColorMultiplier, toColor, lerper));
				}
			}
			// Forwards at speed 2, lerper goes from 0 past 1.02 in about 0.51 seconds. Backwards,
			// the loop stops once lerper drops below 0.
			lerper += Time.deltaTime * speed * playDirection;
			yield return 0;
		}
		// The loop exits with lerper just past its end, and Mathf.Lerp clamps it, so this pass
		// sets w to exactly range.y or range.x. The colour uses the exact end: 1 forwards, 0
		// backwards.
		foreach(Renderer rend in rendrs)
		{
			if(rend == null)
				continue;
			
			matVecTemp.w = Mathf.Lerp(range.x, range.y, lerper);
			
			if(rend.sharedMaterial.HasProperty("_uvOffset"))
			{
				rend.sharedMaterial.SetVector("_uvOffset", matVecTemp);
			}
			if(rend.sharedMaterial.HasProperty("_Color1"))
			{
				rend.sharedMaterial.SetColor("_Color1", Color.Lerp(fromColor * fromColorMultiplier, toColor, playDirection == -1f ? 0f : 1f));
			}
		}
		
		yield return 0;
	}
	
	public void playMaterial(bool reversable)
	{
		if(reversable)
		{
			// With reversable set, each call flips direction, so a forwards run is followed by a
			// backwards one. playDirection starts at -1, so the first call plays forwards.
			playMaterial( playDirection == 1 ? PlayOnAllMaterialsDirection.backwards : PlayOnAllMaterialsDirection.forwards);
		}
		else
		{
			playMaterial( PlayOnAllMaterialsDirection.forwards );
		}
	}
	
	public void playMaterial(PlayOnAllMaterialsDirection dir)
	{
		playDirection = (sbyte)dir;
		
		if(playDirection == 1f)
		{
			lerper = 0f;
		}
		else
		{
			lerper = 1f;
		}
		
		// On an inactive object no coroutine starts, but direction and lerper are still set.
		if(gameObject.activeSelf)
		{
			StartCoroutine(playEffect());
		}
	}
	
	void OnEnable()
	{
		// rendrs is filled in Awake, which runs before this component's first OnEnable. _Color1 is
		// reset only on materials that have _uvOffset.
		foreach(Renderer rend in rendrs)
		{
			if(rend.sharedMaterial.HasProperty("_uvOffset"))
			{
				matVecTemp = rend.sharedMaterial.GetVector("_uvOffset");
				matVecTemp.w = range.x;
				rend.sharedMaterial.SetVector("_uvOffset", matVecTemp);
				rend.sharedMaterial.SetColor("_Color1", fromColor * fromColorMultiplier);
			}
		}
	}
}
