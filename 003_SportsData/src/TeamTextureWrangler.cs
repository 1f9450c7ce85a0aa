/*
 * Builds team textures by combining layered parts with ImageCombiner. ClientTextureGenerator
 * expands a merge-texture pool into every primary, secondary and tertiary combination carrying the
 * given colors. TeamTextureWrangler caches one Texture2D per group, regenerating it only when the
 * texture or palette id changes, and builds one-off textures after prefixing part names.
 */
using UnityEngine;
using System.Collections.Generic;
using SportsData;

public class ClientTextureGenerator {
	public static List<SportsData.TeamMergeableTexture> generateAllPermutations(SportsData.TeamMergeTexturePool mergeTextureList, List<SportsData.ColorData> colors){

		List<SportsData.TeamMergeableTexture> result = new List<SportsData.TeamMergeableTexture> ();
		// Example: one collection with two secondaries and three tertiary pairs yields six
		// entries; with no secondaries it yields one, and with secondaries but no tertiaries it
		// yields one per secondary.
		foreach (System.Collections.Generic.KeyValuePair<string, SportsData.TeamAssociatedMergeTexturePool> kv in mergeTextureList.collections) {
			
			// A single instance is mutated across the loops; results are added through Clone, and
			// the instance itself is never added.
			SportsData.TeamMergeableTexture ptex = ApplyColors (new SportsData.TeamMergeableTexture (), colors);
			ptex.back.texture = mergeTextureList.back;
			ptex.primary.texture = kv.Key;
			
			if(kv.Value.secondary.Count == 0){result.Add(ptex.Clone());} 
			
			
			foreach(string sec in kv.Value.secondary){
				
				ptex.secondary.texture = sec;
				
				if(kv.Value.tertiary.Count == 0){result.Add(ptex.Clone());}
				foreach(SportsData.TertiaryTextureDefinition tert in kv.Value.tertiary){
					ptex.tertiaryA.texture = tert.A;
					ptex.tertiaryB.texture = tert.B;
					
					result.Add (ptex.Clone());
				}
			}
		}

		return result;
	}

	public static TeamMergeableTexture ApplyColors(SportsData.TeamMergeableTexture input, List<SportsData.ColorData> colors){

		// Colors are assigned to parts by position; the loop stops at the shorter of the two
		// lists, and a null color list leaves the input unchanged.
		for (int i = 0; colors != null && i < colors.Count && i < input.parts.Length; ++i) {
			input.parts [i].color = colors[i];
		}
		return input;
	}
}


public class TeamTextureWrangler 
{
	
	///////////////////////////////////////////
	// TEAM TEXTURE CACHING
	///////////////////////////////////////////
	
	public enum CachedTextureGroup
	{
		PLAYER_TEXTURE,
		TEMPORARY_TEXTURE
	}
	
	private class CachedTextureData
	{
		public Texture2D teamTexture;
		public string currentTextureId;
		public string currentPaletteId;
		
		public void Destroy()
		{
			UnityEngine.Object.Destroy(teamTexture);
			currentTextureId = null;
			currentPaletteId = null;
			teamTexture = null;
		}
	}
	
	/// <summary>
	/// One slot per CachedTextureGroup value, indexed by casting the enum, so the array length must
	/// match the enum's member count.
	/// </summary>
	private static CachedTextureData[] cachedTextures = new CachedTextureData[]{new CachedTextureData(), new CachedTextureData()};

	// interface for the local player's texture
	
	public static Texture2D getLocalTeamTexture(string textureId, string paletteId, SportsData.TextureDBData textures)
	{
		return getTeamTexture(CachedTextureGroup.PLAYER_TEXTURE, textureId, paletteId, textures);
	}
	
	public static Texture2D getTemporaryTeamTexture(string textureId, string paletteId, SportsData.TextureDBData textures)
	{
		return getTeamTexture(CachedTextureGroup.TEMPORARY_TEXTURE, textureId, paletteId, textures);
	}
	
	public static Texture2D getTeamTexture(CachedTextureGroup textureGroup, string textureId, string paletteId, SportsData.TextureDBData textures)
	{
		updateTeamTexture(textureGroup, textureId, paletteId, textures);
		
		return cachedTextures[(int)textureGroup].teamTexture;
	}
	
	public static void deleteTexture(CachedTextureGroup textureGroup)
	{
		// The slot is left empty, so the next get for this group regenerates the texture.
		cachedTextures[(int)textureGroup].Destroy();
	}

	private static void updateTeamTexture(CachedTextureGroup textureGroup, string textureId, string paletteId, SportsData.TextureDBData textures)
	{
		CachedTextureData cachedTexture = cachedTextures[(int)textureGroup];
		
		// only re-generate the texture if we need to
		if(cachedTexture.teamTexture == null || 
		   cachedTexture.currentTextureId != textureId ||
		   cachedTexture.currentPaletteId != paletteId)
		{
			// The old texture is destroyed before replacement, so a caller still holding the
			// previous Texture2D from an earlier get now holds a destroyed object.
			cachedTexture.Destroy();
			
			SportsData.TeamTextureData textureData = textures.GetTeamTexture(textureId, paletteId);
			cachedTexture.teamTexture = generateTeamTexture(textureData);
			// The name is the group name, an underscore, then width and height concatenated with
			// no separator.
			cachedTexture.teamTexture.name = textureGroup.ToString()+ "_" + cachedTexture.teamTexture.width.ToString() + cachedTexture.teamTexture.height.ToString();
			cachedTexture.currentTextureId = textureId;
			cachedTexture.currentPaletteId = paletteId;
		}
	}

	private const string MERGE_PREFIX = "MergedTexture";

	public static Texture2D generateTeamTexture(SportsData.TeamTextureData textureData)
	{
		Texture2D target = ImageCombiner.CombineTextures(textureData.array(), 1024, 1024, 32, false);
		return target;
	}
	
	public static Texture2D generateMergeableTexture(SportsData.TeamMergeableTexture textureData, int size, string prefix, float scale = 1.0f)
	{
		// update "/"-prefixed parts to have prefix
		for (int i = 0; i < textureData.parts.Length; i ++)
		{
			if (textureData.parts[i].hasTexture())
			{
				// Example with prefix P: x/y/z becomes x/Py/z because the prefix goes right after
				// the first slash, and c becomes Pc.
				int indexOfLeft = textureData.parts[i].texture.IndexOf ('/');
				if (indexOfLeft == -1)          // No "/" found, we need to prepend prefix
				{
					textureData.parts[i].texture = prefix + textureData.parts[i].texture;
				}
				else
				{
					textureData.parts[i].texture = textureData.parts[i].texture.Insert(indexOfLeft + 1, prefix);
				}
			}
		}
		
		// The texture is wrapped in a one-element array, placed at offset zero with the requested
		// scale, and combined into a square size by size target.
		SportsData.TeamMergeableTexture[] mergeTextures = new SportsData.TeamMergeableTexture[]{textureData};
		mergeTextures[0].x = 0;
		mergeTextures[0].y = 0;
		mergeTextures[0].scale = scale;
		
		Texture2D target = ImageCombiner.CombineTextures(mergeTextures, size, size, 32, false);
		target.name = MERGE_PREFIX + target.width.ToString() +target.height.ToString();
		
		return target;
	}
}
