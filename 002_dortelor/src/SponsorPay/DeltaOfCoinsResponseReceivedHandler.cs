using System;

namespace SponsorPay
{
	/// <summary>This EventHandler is triggered upon changes of coins balance</summary>
	/// <param name="deltaOfCoins">The change of coins balance</param>
	/// <param name="transactionId">the transaction ID where the coins were credit, already for users</param>
	public delegate void DeltaOfCoinsResponseReceivedHandler (double deltaOfCoins, string transactionId);
}
