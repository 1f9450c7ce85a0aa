/// <summary>
/// A card proxy that stays in its scene for good (the match overlay's two cards): its view is
/// only given back to the CardManager when asked to or when the proxy goes.
/// </summary>
public class CardProxyPermanent : CardProxyBase
{
	void OnDestroy()
	{
		if (dockedCard != null)
		{
			ReturnDockedCardToManager();
		}
	}
}
