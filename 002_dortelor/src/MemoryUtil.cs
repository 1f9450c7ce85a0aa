/*
 * Reports memory figures as unsigned byte counts; the GC heap values come from Unity's Profiler,
 * using the Mono heap size and the Mono used size.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;

public class MemoryUtil
{
	public static ulong			GetResidentMemorySize() { return 0; }
	public static ulong			GetVirtualMemorySize() { return 0; }
	public static ulong			GetMaxResidentMemorySize() { return 0; }

	public static ulong			GarbageCollectHeapDelta() { return 0; }
	public static ulong			MemoryIncreaseWarningDelta() { return 0; }

	public static ulong			GetGCHeapSize() { return Profiler.GetMonoHeapSize(); }
	/// <summary>
	/// Free bytes are the heap size minus its used part, e.g. a 64 MB heap with 48 MB in use gives
	/// 16 MB.
	/// </summary>
	public static ulong			GetGCFreeBytes()
	{
 		ulong MonoHeapSize	= Profiler.GetMonoHeapSize();
		ulong MonoUsedSize	= Profiler.GetMonoUsedSize();

		return MonoHeapSize - MonoUsedSize;
	}

	public static void			SetLibGCFreeSpaceDivisor(int divisor) { }
}
