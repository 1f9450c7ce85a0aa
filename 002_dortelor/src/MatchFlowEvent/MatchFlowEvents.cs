/*
 * Match flow events subclass the event manager's base event; only the card-selection wait carries
 * data, its accepted cards.
 */
using System.Collections.Generic;

namespace MatchFlowEvent
{
	public class MatchFlowEvent : EventManager.BaseEvent
	{ }

	public class EndMatch : MatchFlowEvent
	{ }

	public class WaitForCardSelection : MatchFlowEvent
	{
		public List<CardProxy> validCards { get; private set; }

		public WaitForCardSelection(List<CardProxy> validCards)
		{
			// Keeps the caller's list reference itself, so later changes to that list show here.
			this.validCards = validCards;
		}
	}
}
