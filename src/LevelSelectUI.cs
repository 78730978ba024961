using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tutorial levels in order, by their file names in Resources/Levels.
/// </summary>
public class LevelSelectUI
{
	public static string[] LEVELS = { "1", "2" };
	public static Dictionary<string, int> NUM_LOOKUP = Lookup();

	private static Dictionary<string, int> Lookup()
	{
		Dictionary<string, int> lookup = new Dictionary<string, int>();
		for (int n = 0; n < LEVELS.Length; n++) { lookup[LEVELS[n]] = n; }
		return lookup;
	}

	/// <summary>
	/// Saves the level complete; true when it was the last one.
	/// </summary>
	public static bool CompleteLevel(string name)
	{
		PlayerPrefs.SetInt("complete" + name, 1);
		PlayerPrefs.Save();
		return NUM_LOOKUP[name] == LEVELS.Length - 1;
	}

	public static void NextLevel()
	{
		GameController.selectedLevelN = NUM_LOOKUP[GameController.selectedLevel.name] + 1;
		GameController.selectedLevel = Resources.Load<TextAsset>("Levels/" + LEVELS[GameController.selectedLevelN]);
		Map.firstPlay = true;
		TransitionCanvas.ToScene("Main", () => { GameController.inst.NewGame(); }, TransitionCanvas.Mode.SLIDE);
	}
}
