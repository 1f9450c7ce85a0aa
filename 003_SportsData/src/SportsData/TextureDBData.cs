/*
 * Keeps country, team texture and palette records as raw JObjects loaded from JSON and wraps each
 * in a LazyJObjectText<TeamTextureData> on first access; all lookups go through those wrappers.
 * GetTeamTexture combines a team texture with a palette and falls back to the country table. The
 * id lists are sorted key lists built once and cached, and FlushCachedData calls Flush on all
 * three wrappers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

using dortelor.tech;
using Newtonsoft.Json;
using SportsData;

namespace SportsData
{
[JsonObject(MemberSerialization.OptIn)]
public class TextureDBData
{
    [JsonProperty]
    private JObject countries = new JObject();
    
    [JsonProperty]
    private JObject textures = new JObject();
    
    [JsonProperty]
    private JObject palettes = new JObject();
	
	private IList<string> _textureIdList;
	
	private IList<string> _paletteIdList;
	
	private LazyJObjectText<TeamTextureData> _Countries;
	private LazyJObjectText<TeamTextureData> _Textures;
	private LazyJObjectText<TeamTextureData> _Palettes;
	
	public TextureDBData() {}

	/// <summary>
	/// A non-null list here serves as both the texture and the palette id list, so those getters
	/// return it instead of reading the JObjects.
	/// </summary>
	public TextureDBData(List<string> debugList)
	{
		_textureIdList = debugList;
		_paletteIdList = debugList;
	}
	
	/// <summary>
	/// Goes through the properties, so a wrapper that does not exist yet is created first.
	/// </summary>
	public void FlushCachedData()
	{
		Countries.Flush();
		Textures.Flush();
		Palettes.Flush();
	}
	
	public TeamTextureData GetCountryTexture(string textureId)
	{
		return Countries[textureId];
	}
	
	/// <summary>
	/// A texture is recolored only when both ids resolve. If textureId is null, either lookup
	/// returns null, or paletteId is null, the result is Countries[textureId] instead, even when a
	/// team texture was found.
	/// </summary>
	public TeamTextureData GetTeamTexture(string textureId, string paletteId)
	{		
		TeamTextureData retval = null;
		bool hasTexture = false;
		if( textureId != null )
		{
			retval = Textures.get(textureId, null);
			if( retval != null && paletteId != null )
			{
				TeamTextureData palette = Palettes.get(paletteId, null);
				if(palette != null)
				{
					retval.ApplyPalette(palette);
					hasTexture = true;
				}
			}
		}
		
		if( !hasTexture )
		{
			retval = GetCountryTexture(textureId);
		}	
		
		return retval;
	}
	
	public IList<string> textureIdList
	{
		get
		{
			if (_textureIdList == null)
			{
				// JObject implements IDictionary<string, JToken>, so its keys are the texture ids;
				// sorting with the default string comparer makes the order independent of the JSON
				// order.
				IDictionary< string, JToken > d = textures;
				
				List<string> l = d.Keys.ToList();
				l.Sort();

				_textureIdList = l;
			}
			return _textureIdList;
		}
	}
	
	public IList<string> paletteIdList
	{
		get
		{
			if (_paletteIdList == null)
			{
				IDictionary< string, JToken > d = palettes;
				List<string> l = d.Keys.ToList();
				l.Sort();
				_paletteIdList = l;
			}
			return _paletteIdList;
		}
	}
	
	/// <summary>
	/// Compares each palette's jerseys_0 back color with the one for excludeID and keeps those
	/// whose Distance is strictly greater than tolerance. Example: with tolerance 0.2, a distance
	/// of 0.2 is dropped and 0.25 is kept. Every palette needs a jerseys_0 texture with a back
	/// color.
	/// </summary>
	public IList<string> getPaletteIdListExcludingWithinTolerance(string excludeID, float tolerance)
	{
		List<string> paletteList = new List<string>();
		ColorData excludePaletteColor = Palettes[excludeID].textures["jerseys_0"].back.color;
		
		foreach( string paletteId in paletteIdList )
		{
			ColorData tempPaletteColor = Palettes[paletteId].textures["jerseys_0"].back.color;
			double distance = excludePaletteColor.Distance(tempPaletteColor);
			if( distance > tolerance )
			{
				paletteList.Add(paletteId);
			}
		}
		
		SportsData.Util.Debug.Assert(paletteList.Any(), "TextureDB: Can't find any palettes different enough from " + excludeID);

		return paletteList;
	}

	/// <summary>
	/// Created once from the countries JObject on first access and reused after that.
	/// </summary>
	public LazyJObjectText<TeamTextureData> Countries
	{
		get
		{
			if( _Countries == null )
				_Countries = new LazyJObjectText<TeamTextureData>(countries);
			return _Countries;
		}
	}

	public LazyJObjectText<TeamTextureData> Textures
	{
		get
		{
			if( _Textures == null )
				_Textures = new LazyJObjectText<TeamTextureData>(textures);
			return _Textures;
		}
	}

	public LazyJObjectText<TeamTextureData> Palettes
	{
		get
		{
			if( _Palettes == null )
				_Palettes = new LazyJObjectText<TeamTextureData>(palettes);
			return _Palettes;
		}
	}
}
}
