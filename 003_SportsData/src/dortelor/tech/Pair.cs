namespace dortelor.tech
{
	/// <summary>
	/// Two values kept together; Json.NET writes it as {"First": ..., "Second": ...}.
	/// </summary>
	public class Pair<A, B>
	{
		public A First;
		public B Second;

		public Pair(A first, B second)
		{
			First = first;
			Second = second;
		}
	}
}
