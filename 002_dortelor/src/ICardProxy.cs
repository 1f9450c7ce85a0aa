/*
 * Declares how a player card is docked into a proxy, fetched as a GameObject or view, and then
 * returned or released.
 */
using UnityEngine;

public interface ICardProxy
{
	PlayerCardView DockCard(SportsData.PlayerData p, CardTypes.CardInitParams initParams);
	void ReturnDockedCardToManager();
	GameObject GetDockedCard();
	PlayerCardView GetDockedPlayerCardView();
	void ReleaseDockedCard();
}
