// Stand-in for the Unity engine: a text file loaded as a resource.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;

		public TextAsset(string text) { this.text = text; }
	}
}
