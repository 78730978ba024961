// Stand-in for the Unity engine: the base of game scripts; PlayerLoop calls their Start and Update.
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}
}
