// Stand-in for the Unity engine: plays clips by logging them.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float time;

		public void Play() { Debug.Log("music " + clip.name + (loop ? " looping" : "") + " from " + time); }
		public void PlayOneShot(AudioClip clip) { Debug.Log("sound " + clip.name); }
	}
}
