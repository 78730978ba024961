using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Covers a change of level or scene: FLASH acts at once and fades a white screen out, SLIDE
/// slides a screen across and acts when it covers the view.
/// </summary>
public class TransitionCanvas : MonoBehaviour
{
	public const int FLASH_FRAMES = 10;
	public const int SLIDE_FRAMES = 20;

	public enum Mode { FLASH, SLIDE };

	public static TransitionCanvas inst;
	public static TransitionCanvas current;

	public Image image;

	private Mode mode;
	private string scene;
	private System.Action action;
	private int count;

	public static void ToMethod(System.Action action, Mode mode)
	{
		ToScene(null, action, mode);
	}

	/// <summary>
	/// With a scene, the action runs only when that scene is already the active one; otherwise the
	/// scene is loaded.
	/// </summary>
	public static void ToScene(string scene, System.Action action, Mode mode)
	{
		current = inst;
		inst.scene = scene;
		inst.action = action;
		inst.mode = mode;
		inst.count = 0;
		inst.image.enabled = true;
		inst.image.color = Tile.SHOW_COL;
		CameraControl.FitCameraSize(inst.image);
		if (mode == Mode.FLASH) { inst.Act(); }
	}

	void Update()
	{
		if (current != this) { return; }
		count++;
		if (mode == Mode.FLASH) {
			image.color = new Color(1, 1, 1, 1 - (float)count / FLASH_FRAMES);
			if (count >= FLASH_FRAMES) { End(); }
		} else {
			image.transform.localPosition = new Vector3(CameraControl.WIDTH * (1 - 2f * count / SLIDE_FRAMES), 0);
			if (count == SLIDE_FRAMES / 2) { Act(); }
			if (count >= SLIDE_FRAMES) { End(); }
		}
	}

	private void Act()
	{
		if (scene != null) {
			GameController.TrackGameEvents(scene);
			if (scene != SceneManager.GetActiveScene().name) {
				SceneManager.LoadScene(scene);
				return;
			}
		}
		action();
	}

	private void End()
	{
		current = null;
		image.enabled = false;
	}
}
