namespace dortelor.tech
{
	/// <summary>
	/// An hhRandom for streams of their own (a cup's match simulation, a debug opponent): seeded
	/// from the clock, or from a seed so the same seed replays the same stream.
	/// </summary>
	public class cyteZo : hhRandom
	{
		public cyteZo()
		{
		}

		public cyteZo(int seed)
			: base(seed)
		{
		}
	}
}
