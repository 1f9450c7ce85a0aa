namespace SportsData
{
	/// <summary>
	/// Kind of identity used to recover an account. No caller names a member.
	/// </summary>
	public enum UserIdentityType
	{
	}
}
