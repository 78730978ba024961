/*
 * Shows or hides the tutorial object; KillTutorial also clears the static showTutorial flag, which
 * outlasts scene loads.
 */
using UnityEngine;

public class GameUI : MonoBehaviour
{
	public static GameController gc;
	public static bool showTutorial = true;

	public ScoreUI levelNumber;
	public GameObject tutorial;

	public void InitTutorial()
	{
		tutorial.SetActive(true);
	}

	public void KillTutorial()
	{
		tutorial.SetActive(false);
		showTutorial = false;
	}
}
