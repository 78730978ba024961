// Stand-in for the Unity engine: the screen size in pixels, set by the host.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
	}
}
