namespace SponsorPay
{
	///<summary>Represents a function, that will be called as a response to a request. This delegate will be call whenever a request has been successful</summary>
	///<param name="response">Response object to the request. Includes all the information returned by the request</param>
	public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);
}
