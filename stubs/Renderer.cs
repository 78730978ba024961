// Stand-in for the Unity engine: something drawn; nothing is drawn here.
namespace UnityEngine
{
	public class Renderer : Behaviour
	{
	}
}
