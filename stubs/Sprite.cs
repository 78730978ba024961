// Stand-in for the Unity engine: an image by name and size in world units; there are no pixels.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Bounds bounds;

		public Sprite(string name, Vector2 size)
		{
			this.name = name;
			bounds.extents = new Vector3(size.x / 2, size.y / 2);
		}
	}
}
