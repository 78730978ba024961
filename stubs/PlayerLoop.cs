// Stand-in for the Unity engine: the host's frame step, Unity's player loop: Start once for each new script, then Update.
namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static void RunFrame()
		{
			Input.BeginFrame();
			MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour b in live)
			{
				if (b.enabled && b.gameObject.activeSelf && !b.started) { b.started = true; b.Call("Start"); }
			}
			foreach (MonoBehaviour b in live)
			{
				if (b != null && b.started && b.enabled && b.gameObject.activeSelf) { b.Call("Update"); }
			}
			Input.EndFrame();
		}
	}
}
