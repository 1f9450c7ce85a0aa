/// <summary>
/// Two ways to handle a card proxy's image: destroy it on initialize, or toggle it on card dock.
/// </summary>
public enum CardProxyHandleImage
{
	DESTROY_ON_INITIALIZE = 0,
	TOGGLE_ON_CARD_DOCK = 1,
}
