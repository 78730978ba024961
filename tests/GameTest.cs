/*
 * Runs the game's Main scene for one level under xUnit with Console output captured. The
 * constructor redirects Console into a buffer that Logged reads and ClearLog empties, and Dispose
 * restores it. Move and Press send each key through MainScene, then settle the controller that
 * Play stored before the next key is sent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the Main scene as example/ does, with the game's log captured.
/// </summary>
public abstract class GameTest : IDisposable
{
	private static Dictionary<string, KeyCode> KEYS = new Dictionary<string, KeyCode> {
		{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }
	};

	private StringWriter log = new StringWriter();
	/// <summary>
	/// Read by the field initializer before the constructor swaps in the buffer, so Dispose can put
	/// the original back.
	/// </summary>
	private TextWriter console = Console.Out;
	protected GameController gc;

	protected GameTest() { Console.SetOut(log); }
	public void Dispose() { Console.SetOut(console); }

	protected string Logged { get { return log.ToString(); } }
	protected void ClearLog() { log.GetStringBuilder().Clear(); }

	protected void Play(string level, bool tutorial = false)
	{
		GameUI.showTutorial = tutorial;
		gc = MainScene.Start(level);
	}

	protected void Move(string moves)
	{
		foreach (string move in moves.Split(' ')) {
			MainScene.Press(KEYS[move]);
			MainScene.Settle(gc);
		}
	}

	protected void Press(KeyCode key)
	{
		MainScene.Press(key);
		MainScene.Settle(gc);
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) { PlayerLoop.RunFrame(); }
	}

	protected static void AssertAt(float x, float y, Vector3 v)
	{
		Assert.Equal(x, v.x, 3);
		Assert.Equal(y, v.y, 3);
	}

	protected Actor Monster(string id)
	{
		return gc.map.enemyActors.Find(a => a.id == id);
	}
}
