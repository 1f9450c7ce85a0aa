/*
 * Maps a cup structure type to a new simulation state built from the opponents: Table gives
 * RoundRobinState, Knockout gives KnockoutState, and any other value gives null.
 */
using System.Collections.Generic;
using SportsData;
using SportsData.Util;
using dortelor.tech;

namespace SportsData
{
	public static class SportsExtensions 
	{
		public static CupModeSimState GetCupModeSimState(this CupModeTuningData.StructureType type, List<CupModeTeam> opponents)
		{
			switch (type)
			{
			case CupModeTuningData.StructureType.Table:
				return new RoundRobinState(opponents);
			case CupModeTuningData.StructureType.Knockout:
				return new KnockoutState(opponents);
			default:
				return null;
			}
		}
	}
}
