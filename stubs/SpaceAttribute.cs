// Stand-in for the Unity engine: a gap in the inspector.
namespace UnityEngine
{
	public class SpaceAttribute : System.Attribute
	{
		public SpaceAttribute(float height) { }
	}
}
