using UnityEngine;

/// <summary>
/// Start-up shared by the scenes.
/// </summary>
public class InitGame
{
	public enum Platform { DESKTOP, MOBILE, WEB };
#if UNITY_WEBGL
	public static Platform platform = Platform.WEB;
#elif UNITY_ANDROID || UNITY_IOS
	public static Platform platform = Platform.MOBILE;
#else
	public static Platform platform = Platform.DESKTOP;
#endif

	private static bool scoresReady;

	/// <summary>
	/// Sizes the camera every time; the scores are read once a run, before anything touches them.
	/// </summary>
	public static void Go(TransitionCanvas transitionCanvas)
	{
		TransitionCanvas.inst = transitionCanvas;
		CameraControl.Init();
		if (!scoresReady) {
			scoresReady = true;
			GameController.InitScores();
		}
	}
}
