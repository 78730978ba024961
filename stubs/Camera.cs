// Stand-in for the Unity engine: an orthographic camera; the latest one made is the main camera.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main;
		public float orthographicSize;

		void Awake() { main = this; }
	}
}
