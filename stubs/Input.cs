// Stand-in for the Unity engine: keys and mouse as the host sets them for a frame; mouse axes are the mouse's move since the last frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static HashSet<int> mouseButtonsDown = new HashSet<int>();
		public static Vector3 mousePosition;
		static Vector3 lastMouse, mouseDelta;

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }

		public static float GetAxis(string axis)
		{
			if (axis == "Mouse X") return mouseDelta.x;
			if (axis == "Mouse Y") return mouseDelta.y;
			return 0;
		}

		internal static void BeginFrame()
		{
			mouseDelta = mousePosition - lastMouse;
			lastMouse = mousePosition;
		}
		internal static void EndFrame()
		{
			keysDown.Clear();
			mouseButtonsDown.Clear();
		}
	}
}
