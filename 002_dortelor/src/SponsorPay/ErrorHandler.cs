namespace SponsorPay
{
	///<summary>This delegate will be called whenever a request has failed</summary>
	///<param name="error">Error object that explains the error, why the request has failed</param>
	public delegate void ErrorHandler(RequestError error);
}
