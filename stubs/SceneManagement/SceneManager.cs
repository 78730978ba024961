// Stand-in for the Unity engine: records and logs the scene loaded; scenes other than Main are not part of this program.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene active;

		public static void LoadScene(string sceneName)
		{
			active = new Scene { name = sceneName };
			Debug.Log("load scene " + sceneName);
		}
		public static Scene GetActiveScene() { return active; }
	}
}
