namespace SportsData
{
	/// <summary>
	/// Kind of evolution card drop that has a value. No caller names a member.
	/// </summary>
	public enum EvoDropTypes
	{
	}
}
