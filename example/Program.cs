/*
 * Checks the level argument, starts the Main scene through MainScene.Start, then reads commands
 * from standard input one line at a time. Each command becomes a key press, a popup click or a run
 * of frames, and a status line is printed after it. The loop stops at the end of input or once the
 * active scene is no longer Main.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the Main scene from commands typed one a line; see README.md.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string arg = (args.Length > 0) ? args[0] : "1";
		// The argument must be "endless" or a key of NUM_LOOKUP, such as "1" or "2"; anything else
		// exits with code 2 before any scene is built.
		if (arg != "endless" && !LevelSelectUI.NUM_LOOKUP.ContainsKey(arg)) {
			Console.Error.WriteLine("usage: dotnet run --project example -- [" + string.Join("|", LevelSelectUI.LEVELS) + "|endless]");
			return 2;
		}
		GameController gc = MainScene.Start(arg);
		Status(gc);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string command = line.Trim();
			if (command == "") { continue; }
			if (!Run(gc, command)) {
				Console.WriteLine("commands: up, down, left, right, r, shift r, p, esc, click NAME, frames N");
				continue;
			}
			Status(gc);
			// This is checked after every accepted command, so a command that leaves the scene,
			// such as clicking Quit, ends the program with code 0.
			if (SceneManager.GetActiveScene().name != "Main") {
				Console.WriteLine("the Main scene has ended");
				return 0;
			}
		}
		return 0;
	}

	private static bool Run(GameController gc, string command)
	{
		// The line is already trimmed and not empty, so words[0] always exists; removing empty
		// entries lets "shift   r" parse as two words.
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int frames;
		switch (words[0]) {
		case "up": MainScene.Press(KeyCode.UpArrow); break;
		case "down": MainScene.Press(KeyCode.DownArrow); break;
		case "left": MainScene.Press(KeyCode.LeftArrow); break;
		case "right": MainScene.Press(KeyCode.RightArrow); break;
		case "r": MainScene.Press(KeyCode.R); break;
		// LeftShift goes only into Input.keys, so it is held but not newly pressed during the
		// single frame in which R is pressed.
		case "shift" when words.Length == 2 && words[1] == "r":
			Input.keys.Add(KeyCode.LeftShift);
			MainScene.Press(KeyCode.R);
			Input.keys.Remove(KeyCode.LeftShift);
			break;
		case "p": MainScene.Press(KeyCode.P); break;
		case "esc": MainScene.Press(KeyCode.Escape); break;
		case "click" when words.Length == 2:
			if (!MainScene.Click(words[1])) { Console.WriteLine("no button " + words[1] + " on the open popup"); }
			break;
		// This runs exactly N frames without settling, so the game can stop mid-animation; zero or
		// a negative N runs none. A failed parse falls to the default case.
		case "frames" when words.Length == 2 && int.TryParse(words[1], out frames):
			for (int n = 0; n < frames; n++) { PlayerLoop.RunFrame(); }
			return true;
		default: return false;
		}
		// The key and click commands then run frames until Busy reports the game is idle, up to
		// SETTLE_FRAMES_MAX.
		MainScene.Settle(gc);
		return true;
	}

	private static void Status(GameController gc)
	{
		Player player = gc.player;
		PopUp popUp = PopUp.activePopUp;
		Console.WriteLine("player " + player.pos + (player.active ? "" : " (dead)") + " | state " + gc.state
			+ " | coins " + (int)GameController.coins + " | bank " + GameController.totalCoins.n
			+ " | room " + GameController.roomScore + " | popup " + ((popUp == null) ? "none" : popUp.id.ToString())
			+ " | scene " + SceneManager.GetActiveScene().name);
	}
}
