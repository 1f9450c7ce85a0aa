/// <summary>
/// Setting enums for shadow cascades, resolutions, debug views, scatter quality, shader sets,
/// filters, formats and update timing.
/// </summary>
public enum SunshineCascadeCounts
{
	NoCascades = 0,
	TwoCascades = 1,
	FourCascades = 2,
}

public enum SunshineCascadeResolutions
{
	Square128 = 0,
	Square256 = 1,
	Square512 = 2,
	Square1024 = 3,
}

public enum SunshineDebugViews
{
	None = 0,
	Status = 1,
	Cascades = 2,
	Scatter = 3,
}

public enum SunshineLightResolutions
{
	LowResolution = 0,
	MediumResolution = 1,
	HighResolution = 2,
	VeryHighResolution = 3,
	Custom = 4,
}

public enum SunshineRelativeResolutions
{
	Full = 0,
	/// <summary>
	/// Members name a fraction of full resolution, from half down to an eighth.
	/// </summary>
	Half = 1,
	Third = 2,
	Quarter = 3,
	Fifth = 4,
	Sixth = 5,
	Seventh = 6,
	Eighth = 7,
}

public enum SunshineScatterSamplingQualities
{
	Low = 0,
	Medium = 1,
	High = 2,
	VeryHigh = 3,
}

/// <summary>
/// Auto is zero, so it is the default value.
/// </summary>
public enum SunshineShaderSets
{
	Auto = 0,
	DesktopShaders = 1,
	MobileShaders = 2,
}

public enum SunshineShadowFilters
{
	Hard = 0,
	PCF2x2 = 1,
	PCF3x3 = 2,
	PCF4x4 = 3,
}

/// <summary>
/// Only one format, Linear, is defined.
/// </summary>
public enum SunshineShadowFormats
{
	Linear = 0,
}

public enum SunshineUpdateInterval
{
	EveryFrame = 0,
	AfterXFrames = 1,
	AfterXMovement = 2,
	Manual = 3,
}
