// Stand-in for the Unity engine: whether the mouse cursor shows.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible = true;
	}
}
