// Stand-in for the Unity engine: real time since the program started.
namespace UnityEngine
{
	public static class Time
	{
		static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}
}
