// Stand-in for the Unity engine: an animation player's speed.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1;
	}
}
