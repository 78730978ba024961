// Stand-in for the Unity engine: a UI image; its object is made with a RectTransform.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}
}
