// Stand-in for the Unity engine: holds the sprite, tint and layer a sprite would be drawn with.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public string sortingLayerName;
	}
}
