using UnityEngine;
using SportsData;

/// <summary>
/// Builds team textures (uniforms, logos) from layered parts: each part is a greyscale texture
/// from Resources tinted with its colour and drawn over the layers below it.
/// </summary>
public static class ImageCombiner
{
	public static Color ToUnityColor(ColorData color)
	{
		return new Color(color.percentR(), color.percentG(), color.percentB(), color.percentA());
	}

	/// <summary>
	/// Draws each texture's parts in order (back first) at its x, y and scale onto a new
	/// width x height texture, transparent where nothing is drawn. depth is bits per pixel (32
	/// keeps alpha). With useBackAlpha the result keeps the back part's alpha.
	/// </summary>
	public static Texture2D CombineTextures(TeamMergeableTexture[] textures, int width, int height, int depth, bool mipmap)
	{
		Texture2D target = new Texture2D(width, height, depth >= 32 ? TextureFormat.RGBA32 : TextureFormat.RGB24, mipmap);
		Color[] pixels = new Color[width * height];

		foreach (TeamMergeableTexture texture in textures)
		{
			float scale = texture.scale > 0f ? texture.scale : 1f;
			float[] backAlpha = null;
			for (int part = 0; part < texture.parts.Length; part++)
			{
				ColoredTexture layer = texture.parts[part];
				Texture2D source = layer.hasTexture() ? Resources.Load<Texture2D>(layer.texture) : null;
				if (source == null)
				{
					continue;
				}
				Color tint = ToUnityColor(layer.color);
				int drawWidth = Mathf.Min(Mathf.RoundToInt(source.width * scale), width - texture.x);
				int drawHeight = Mathf.Min(Mathf.RoundToInt(source.height * scale), height - texture.y);
				if (part == 0 && texture.useBackAlpha)
				{
					backAlpha = new float[width * height];
					for (int i = 0; i < backAlpha.Length; i++)
					{
						backAlpha[i] = -1f;
					}
				}
				for (int y = Mathf.Max(0, -texture.y); y < drawHeight; y++)
				{
					for (int x = Mathf.Max(0, -texture.x); x < drawWidth; x++)
					{
						Color c = source.GetPixel((int)(x / scale), (int)(y / scale)) * tint;
						int index = (texture.y + y) * width + texture.x + x;
						Color under = pixels[index];
						Color over = c * c.a + under * (1f - c.a);
						over.a = c.a + under.a * (1f - c.a);
						pixels[index] = over;
						if (backAlpha != null && part == 0)
						{
							backAlpha[index] = c.a;
						}
					}
				}
			}
			if (backAlpha != null)
			{
				for (int i = 0; i < pixels.Length; i++)
				{
					if (backAlpha[i] >= 0f)
					{
						pixels[i].a = backAlpha[i];
					}
				}
			}
		}

		if (depth < 32)
		{
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i].a = 1f;
			}
		}
		target.SetPixels(pixels);
		target.Apply(mipmap);
		return target;
	}
}
