// Stand-in for the Unity engine: half the size of a sprite.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 extents;
	}
}
