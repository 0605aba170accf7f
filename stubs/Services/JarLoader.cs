// Stand-in for the native device plug-in: haptic feedback prints; memory readouts (MB) are the .NET runtime's own.
using System;

public static class JarLoader
{
	const long MB = 1024 * 1024;

	public static void DoHapticFeedback(int type)
	{
		Console.WriteLine("[Haptic] feedback " + type);
	}

	/// <summary>Heap the runtime may still use: its limit minus what is allocated.</summary>
	public static long GetAvailableMemory()
	{
		return (GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false)) / MB;
	}

	/// <summary>Free space inside the heap the runtime has taken.</summary>
	public static long GetFreeMemory()
	{
		return Math.Max(0, GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false)) / MB;
	}

	/// <summary>The heap the runtime has taken.</summary>
	public static long GetTotalMemory()
	{
		return GC.GetGCMemoryInfo().HeapSizeBytes / MB;
	}

	/// <summary>What is allocated in the heap.</summary>
	public static long GetUsedMemory()
	{
		return GC.GetTotalMemory(false) / MB;
	}
}
