// Stand-in for the Unity engine: the namespace of UI events; the game uses nothing in it.
namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
	}
}
