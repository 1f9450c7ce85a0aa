/*
 * Checks that a client-reported SportsTimeTicks value in JSON lies close enough to the server's,
 * using the tuning's energy time tolerance in seconds; two missing values also pass.
 */
using System;

using Newtonsoft.Json.Linq;
using SportsData;
using SportsData.Util;

namespace SportsData
{
	public static class SportsTimeTicksComparator
	{
		public static bool Compare(ApiParams apiParams, JObject clientObj, JObject serverObj, TransformApi.CompareResult results)
		{
			Debug.Log("start matchstartticks");
			
			if (clientObj == null && serverObj == null)
			{
				return true;
			}

			if (clientObj == null || serverObj == null)
			{
				results.failDescription = "Client time or server time was missing.";
				return false;
			}

			var clientTime = clientObj.ToObject<SportsTimeTicks>();
			var serverTime = serverObj.ToObject<SportsTimeTicks>();
			// The delta is server minus client, so only a client time more than the tolerance
			// behind the server fails. With tolerance 60, a server 90 seconds later fails, while a
			// client 90 seconds later passes.
			var tickDelta = TimeSpan.FromTicks(serverTime - clientTime);
			Debug.Log("testing matchstartticks:" + tickDelta.TotalSeconds);

			if (tickDelta.TotalSeconds > apiParams.tuning.prices.EnergyBaseTimeTolerance)
			{
				results.failDescription = string.Format("Client time was not close enough to server time.  Diff: {0} secs", tickDelta.TotalSeconds);
				Debug.Log("failed because secs diff more than tuning.prices.EnergyBaseTimeTolerance=" + apiParams.tuning.prices.EnergyBaseTimeTolerance);
				return false;
			}

			return true;
		}
	}
}
