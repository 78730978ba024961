// Stand-in for the Unity engine: a sound by name; there is no sound data.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}
}
