using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: builds the Main scene's objects and inspector fields as the Unity editor would
/// (every sprite a blank placeholder), and feeds it frames and input.
/// </summary>
public static class MainScene
{
	public const int SETTLE_FRAMES_MAX = 500;

	/// <summary>
	/// Sets what the mode and level select screens would for arg ("1", "2" or "endless"), loads the
	/// scene and runs its first frame.
	/// </summary>
	public static GameController Start(string arg)
	{
		if (arg == "endless") {
			GameController.mode = GameController.Mode.ENDLESS;
			GameController.selectedLevel = null;
		} else {
			GameController.mode = GameController.Mode.TUTORIAL;
			GameController.selectedLevelN = LevelSelectUI.NUM_LOOKUP[arg];
			GameController.selectedLevel = Resources.Load<TextAsset>("Levels/" + arg);
		}
		Map.firstPlay = true;
		GameController gc = Build();
		PlayerLoop.RunFrame();
		return gc;
	}

	/// <summary>
	/// Loading a scene destroys the objects of the one before.
	/// </summary>
	public static GameController Build()
	{
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) { Object.Destroy(t.gameObject); }
		SceneManager.LoadScene("Main");
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		cam.transform.localPosition = new Vector3(0, 0, -10);
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));

		TransitionCanvas transition = UI<TransitionCanvas>("TransitionCanvas", canvas);
		transition.image = transition.gameObject.AddComponent<Image>();
		transition.image.enabled = false;

		GameObject controller = new GameObject("GameController");
		Lib lib = controller.AddComponent<Lib>();
		foreach (FieldInfo f in typeof(Lib).GetFields()) {
			if (f.FieldType == typeof(Sprite)) { f.SetValue(lib, Blank(f.Name)); }
			if (f.FieldType == typeof(Sprite[])) { f.SetValue(lib, Blanks(f.Name)); }
		}
		lib.transitionCanvas = transition;

		GameController gc = controller.AddComponent<GameController>();
		gc.cam = cam;
		gc.debugInfo = UI<Text>("DebugInfo", canvas);
		gc.roomScoreUI = Score("RoomScore", canvas);
		gc.coinScoreUI = Score("CoinScore", canvas);
		gc.gameUI = UI<GameUI>("GameUI", canvas);
		gc.gameUI.levelNumber = Score("LevelNumber", canvas);
		gc.gameUI.tutorial = UI<RectTransform>("Tutorial", canvas).gameObject;
		gc.gameUI.tutorial.SetActive(false);
		gc.popUpHolder = UI<RectTransform>("PopUps", canvas).gameObject;
		gc.debugCanvas = UI<RectTransform>("DebugCanvas", canvas).gameObject;
		new GameObject("FPS").AddComponent<FPS>();
		return gc;
	}

	public static void Press(KeyCode key)
	{
		Input.keys.Add(key);
		Input.keysDown.Add(key);
		PlayerLoop.RunFrame();
		Input.keys.Remove(key);
	}

	/// <summary>
	/// Runs frames until the game waits for the player again or the Main scene is left.
	/// </summary>
	public static void Settle(GameController gc)
	{
		for (int n = 0; n < SETTLE_FRAMES_MAX && Busy(gc); n++) { PlayerLoop.RunFrame(); }
	}

	private static bool Busy(GameController gc)
	{
		if (SceneManager.GetActiveScene().name != "Main") { return false; }
		if (TransitionCanvas.current != null) { return true; }
		if (gc.paused || gc.state == GameController.State.CONTINUE_PROMPT) { return false; }
		if (gc.state == GameController.State.IDLE) { return !gc.player.active && gc.endCount > 0; }
		return true;
	}

	/// <summary>
	/// Presses a button of the open popup, as the UI would; false when it has no such button.
	/// </summary>
	public static bool Click(string name)
	{
		PopUp popUp = PopUp.activePopUp;
		if (popUp == null) { return false; }
		bool pause = popUp.id != PopUp.ID.CONTINUE;
		switch (name) {
		case "Resume" when pause: popUp.Resume(); break;
		case "Restart" when pause: popUp.Restart(); break;
		case "Quit" when pause: popUp.Quit(); break;
		case "BuyContinue" when !pause: popUp.BuyContinue(); break;
		case "GiveUp" when !pause: popUp.GiveUp(); break;
		default: return false;
		}
		return true;
	}

	private static T UI<T>(string name, GameObject canvas) where T : Component, new()
	{
		GameObject obj = new GameObject(name, typeof(RectTransform));
		obj.transform.SetParent(canvas.transform, false);
		return (typeof(T) == typeof(RectTransform)) ? obj.GetComponent<T>() : obj.AddComponent<T>();
	}

	private static ScoreUI Score(string name, GameObject canvas)
	{
		ScoreUI score = UI<ScoreUI>(name, canvas);
		score.sprites = Blanks(name);
		score.smallSprites = Blanks(name + "Small");
		return score;
	}

	private static Sprite Blank(string name)
	{
		return new Sprite(name, new Vector2(Tile.SIZE, Tile.SIZE));
	}

	/// <summary>
	/// Ten blanks: enough for digits 0-9 or an animation's frames.
	/// </summary>
	private static Sprite[] Blanks(string name)
	{
		Sprite[] sprites = new Sprite[10];
		for (int n = 0; n < sprites.Length; n++) { sprites[n] = Blank(name + n); }
		return sprites;
	}
}
