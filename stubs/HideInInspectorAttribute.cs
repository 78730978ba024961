// Stand-in for the Unity engine: keeps a field out of the inspector.
namespace UnityEngine
{
	public class HideInInspectorAttribute : System.Attribute
	{
	}
}
