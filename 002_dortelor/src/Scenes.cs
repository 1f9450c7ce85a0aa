/// <summary>
/// Screens of the game. A screen's root object is named "Root_" plus its member name.
/// </summary>
public enum Scenes
{
	None = 0,
	Boot,
	PlayMode,
	Store,
	Upgrade,
	KnockOut,
	GeneralRewards,
	PreMatchFlow,
	MatchFlow,
	MatchFlowCardSelect,
}
