// Stand-in for the Unity engine: a rotation.
namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}
}
