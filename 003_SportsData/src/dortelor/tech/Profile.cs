using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// Named timing sections. StartProfile opens a section; EndProfile(name) closes the latest open
	/// section of that name and EndProfile() the latest one opened. Each closed section is logged
	/// with its time under the "Profile" tag. Ending a section that is not open does nothing.
	/// </summary>
	public static class Profile
	{
		private class Section
		{
			public string name;
			public long startTimestamp;
		}

		private static readonly List<Section> open = new List<Section>();
		private static readonly object padlock = new object();

		public static void StartProfile(string name)
		{
			lock (padlock)
			{
				open.Add(new Section { name = name, startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp() });
			}
		}

		public static void EndProfile(string name)
		{
			Section section = null;
			lock (padlock)
			{
				int i = open.FindLastIndex(s => s.name == name);
				if (i >= 0)
				{
					section = open[i];
					open.RemoveAt(i);
				}
			}
			Report(section);
		}

		public static void EndProfile()
		{
			Section section = null;
			lock (padlock)
			{
				if (open.Count > 0)
				{
					section = open[open.Count - 1];
					open.RemoveAt(open.Count - 1);
				}
			}
			Report(section);
		}

		private static void Report(Section section)
		{
			if (section == null)
			{
				return;
			}
			long ticks = System.Diagnostics.Stopwatch.GetTimestamp() - section.startTimestamp;
			double ms = ticks * 1000.0 / System.Diagnostics.Stopwatch.Frequency;
			Debug.Log(string.Format("{0}: {1:0.00} ms", section.name, ms), "Profile");
		}
	}
}
