/// <summary>
/// Upgrade screen modes: train, combine or swap, with None as the default zero.
/// </summary>
public enum UpgradeScreenType
{
	None = 0,
	Train = 1,
	Combine = 2,
	Swap = 3,
}
