/*
 * Public enums for skybox colour encoding, dynamic-range labels, screen corners, quality presets
 * and texture sizes.
 */
namespace mset
{
	public enum ColorMode
	{
		RGB8,
		RGBM8,
		RGBE8
	}

	public enum ColorModeLabel
	{
		LDR,
		HDR
	}

	public enum Corner
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
	
	public enum Quality
	{
		ultra,
		high,
		medium,
		low,
		custom
	}

	/// <summary>
	/// Each value is the base-2 exponent of its size, for example _256 = 8 because 2^8 = 256 and
	/// _1024 = 10.
	/// </summary>
	public enum TexSize
	{
		_16 = 4,
		_32 = 5,
		_64 = 6,
		_128 = 7,
		_256 = 8,
		_512 = 9,
		_1024 = 10
	}
}
