using UnityEngine;

public static class SwipePlate
{
	/// <summary>
	/// The mouse position in world units under the camera.
	/// </summary>
	public static Vector3 MapMouse(Map map)
	{
		Vector3 cam = Map.gc.cam.transform.localPosition;
		return new Vector3(cam.x + (Input.mousePosition.x - Screen.width / 2f) / CameraControl.pixelRatio,
			cam.y + (Input.mousePosition.y - Screen.height / 2f) / CameraControl.pixelRatio);
	}
}
