using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a sprite by atlas and image name: the sprite resource "atlas/image", kept once loaded.
/// </summary>
public static class SpriteAtlasResolver
{
	private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Null (with a warning) when there is no such sprite.
	/// </summary>
	public static Sprite GetSprite(string atlasName, string imageName)
	{
		string path = string.IsNullOrEmpty(atlasName) ? imageName : atlasName + "/" + imageName;
		Sprite sprite;
		if (!_sprites.TryGetValue(path, out sprite) || sprite == null)
		{
			sprite = Resources.Load<Sprite>(path);
			if (sprite == null)
			{
				Debug.LogWarning("SpriteAtlasResolver: no sprite " + path, "SpriteAtlasResolver");
				return null;
			}
			_sprites[path] = sprite;
		}
		return sprite;
	}
}
