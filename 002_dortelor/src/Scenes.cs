/// <summary>
/// The game's scenes and screens, as ScreenManager loads and shows them.
/// </summary>
public enum Scenes
{
	None,
	Boot,
	PlayMode,
	Store,
	Upgrade,
	GeneralRewards,
	KnockOut,
	PreMatchFlow,
	MatchFlow,
	MatchFlowCardSelect,
}
