// Stand-in for the Unity engine: the transform of a UI object, with its size.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
