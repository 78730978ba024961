// Stand-in for the Unity engine: a scene by name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}
}
