namespace SportsData
{
	/// <summary>
	/// Energy kind. GameEnergy and EventEnergy are 0 and 1 because new teams fill the first two
	/// energy types by index; Count marks "no energy type".
	/// The other names are ones callers use for the same two energies.
	/// </summary>
	public enum EnergyType
	{
		GameEnergy = 0,
		EventEnergy = 1,
		Count = 2,

		Game = GameEnergy,
		Standard = GameEnergy,
		ENERGY = GameEnergy,
		BatteryChargeMultiplier = GameEnergy,
		StamminaSecondary = GameEnergy,
		Star = GameEnergy,
		Timer = GameEnergy,

		Event = EventEnergy,
		EventCurrency = EventEnergy,
		TICKET = EventEnergy,
		Diamond = EventEnergy,
		StamminaPremium = EventEnergy,
	}
}
