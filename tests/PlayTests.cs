/*
 * Scenario tests that drive level 1, level 2 and endless play through key presses, clicks and
 * single frames. They check the controller's state, the map, the UI, static score fields,
 * PlayerPrefs and the logged track, ad and achievement lines. Static GameController fields keep
 * their values from test to test, so several tests first reset the values they assert on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayTests : GameTest
{
	[Fact]
	public void TutorialLevelsLeadToTheNextLevelAndTheLastToCongrats()
	{
		Play("1");
		// These six moves complete level 1, after which level 2 is loaded and idle and its
		// analytics line is in the log.
		Move("left up up up up up");
		Assert.Equal(1, GameController.selectedLevelN);
		Assert.Equal("2", gc.map.data.name);
		Assert.Equal(GameController.State.IDLE, gc.state);
		Assert.Contains("track: Start Levels: 1-2", Logged);
		// Completing level 2 switches to the Congrats scene and saves completion under complete2.
		Move("up down up up right up right up right down up up up up left");
		Assert.Equal("Congrats", SceneManager.GetActiveScene().name);
		Assert.Equal(1, PlayerPrefs.GetInt("complete2"));
	}

	[Fact]
	public void ATurnIsThreeTicksOfPlayersThenThreeOfEnemies()
	{
		Play("1");
		int turns = gc.turnCount;
		// A move down from the start leaves turnCount unchanged, so only the move up below counts.
		Move("down");
		Assert.Equal(turns, gc.turnCount);
		// The key is pressed without settling so the state can be read right after the press and
		// after each of eight frames.
		MainScene.Press(KeyCode.UpArrow);
		List<GameController.State> states = new List<GameController.State> { gc.state };
		for (int n = 0; n < 8; n++) {
			PlayerLoop.RunFrame();
			states.Add(gc.state);
		}
		GameController.State P = GameController.State.PLAYER_TURN, E = GameController.State.ENEMY_TURN;
		// Nine readings: the press and the next three frames show PLAYER_TURN, the next four show
		// ENEMY_TURN, and the last shows IDLE.
		Assert.Equal(new[] { P, P, P, P, E, E, E, E, GameController.State.IDLE }, states);
		Assert.Equal(turns + 1, gc.turnCount);
		Assert.Equal(new Pos(2, 2), gc.player.pos);
		AssertAt(32, 32, gc.player.transform.localPosition);

		// A held key repeats once it has been held past the delay.
		Input.keys.Add(KeyCode.UpArrow);
		// Holding UpArrow for KEY_REPEAT_DELAY plus 14 frames, then settling, leaves the player
		// two squares up, from (2,2) to (2,4).
		Frames(Player.KEY_REPEAT_DELAY + 14);
		Input.keys.Remove(KeyCode.UpArrow);
		MainScene.Settle(gc);
		Assert.Equal(new Pos(2, 4), gc.player.pos);
	}

	[Fact]
	public void SteppingIntoDangerDiesAfterThePauseAndRestartsWithAnAd()
	{
		Play("1");
		Actor pig = Monster("Turner");
		Move("right right");
		MainScene.Press(KeyCode.RightArrow);
		// At most 20 frames are run waiting for DEATH_PAUSE, and the next assert catches the case
		// where the limit ran out.
		for (int n = 0; n < 20 && gc.state != GameController.State.DEATH_PAUSE; n++) { PlayerLoop.RunFrame(); }
		Assert.Equal(GameController.State.DEATH_PAUSE, gc.state);
		Assert.False(gc.player.active);
		Assert.Same(pig, gc.map.dangerMap[gc.player.pos]);
		// During the pause the pig that threatens the player's square is drawn with its green at
		// 0.
		Assert.Equal(0, pig.renderer.color.g);
		Assert.True(gc.player.renderer.enabled);
		// After DEATH_PAUSE_DELAY frames the pig's colour is restored and the player is hidden,
		// but the restart and its ad come only on the settle that follows.
		Frames(GameController.DEATH_PAUSE_DELAY);
		Assert.Equal(1, pig.renderer.color.g);
		Assert.False(gc.player.renderer.enabled);
		Assert.DoesNotContain("ad shown", Logged);
		MainScene.Settle(gc);
		Assert.Contains("ad shown", Logged);
		Assert.True(gc.player.active);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
	}

	[Fact]
	public void ACheckpointRestartsTheLevelThereWithoutAnAd()
	{
		Play("2");
		Move("up down up up right up");
		int turns = gc.turnCount;
		Move("up");
		Assert.Equal(turns, gc.turnCount);
		Assert.Equal(new Pos(3, 4), gc.player.pos);
		Move("right");
		// Stepping onto the checkpoint replaces the Map object and moves Map.playerStart to (4,5).
		// The log was cleared beforehand, so the missing ad line belongs to this restart.
		Map before = gc.map;
		ClearLog();
		Move("up");
		Assert.NotSame(before, gc.map);
		Assert.Equal(new Pos(4, 5), Map.playerStart);
		Assert.Equal(new Pos(4, 5), gc.player.pos);
		Assert.Equal(3, gc.map.enemyActors.Count);
		Assert.DoesNotContain("ad shown", Logged);
	}

	[Fact]
	public void FriendsFightAndGrassOrSafeFloorHideThePlayer()
	{
		Play("2");
		Actor pig = Monster("Turner");
		Actor friend = gc.map.playerActors[0];
		Move("up down");
		Assert.False(pig.active);
		Assert.True(friend.active);

		// Each Play restarts level 2, so each of the three checks begins from the same map.
		Play("2");
		Actor slime = Monster("Slime");
		Move("right right");
		// After two moves right the player is stealthed, no square has a walk distance, and every
		// danger square belongs to a Skeleton.
		Assert.True(gc.player.stealthed > 1);
		Assert.Empty(gc.map.walkDist);
		Assert.NotEmpty(gc.map.dangerMap);
		Assert.All(gc.map.dangerMap.Values, a => Assert.Equal("Skeleton", a.id));
		Assert.Contains(gc.gfxs, g => g is LeafDebrisGfx);

		Play("2");
		slime = Monster("Slime");
		Move("left");
		Assert.Equal(new Pos(3, 6), slime.pos);
		Assert.Empty(gc.map.walkDist);
	}

	[Fact]
	public void WalkDistancesFloodFromTargetsAroundWallsAndSafeFloor()
	{
		Play("2");
		// The flood starts from enemyTargets plus the extra start (8,1), and both starting squares
		// get distance 0.
		gc.map.FillWalkDist(gc.map.enemyTargets, Tile.Prop.MONSTER, new List<Pos> { new Pos(8, 1) });
		Assert.Equal(0, gc.map.walkDist[new Pos(2, 1)]);
		Assert.Equal(0, gc.map.walkDist[new Pos(8, 1)]);
		Assert.Equal(1, gc.map.walkDist[new Pos(3, 1)]);
		Assert.Equal(2, gc.map.walkDist[new Pos(6, 1)]);
		Assert.False(gc.map.walkDist.ContainsKey(new Pos(1, 1)));
		Assert.False(gc.map.walkDist.ContainsKey(new Pos(0, 1)));
		// The slime in the gap gets its distance but the flood goes round it.
		Assert.Equal(4, gc.map.walkDist[new Pos(3, 6)]);
		Assert.Equal(10, gc.map.walkDist[new Pos(1, 6)]);
		// With every target inactive and no extra start, the flood has nothing to start from and
		// walkDist ends empty.
		gc.map.enemyTargets.ForEach(t => t.active = false);
		gc.map.FillWalkDist(gc.map.enemyTargets, Tile.Prop.MONSTER);
		Assert.Empty(gc.map.walkDist);
	}

	[Fact]
	public void EndlessExitBuildsTheNextRoomAndCountsIt()
	{
		Play("endless");
		Assert.True(gc.map.lockX);
		Assert.False(gc.map.lockY);
		gc.map.enemyActors.ForEach(a => a.Die());
		Pos exit = new Pos();
		// Scans the row y = Room.HEIGHT - 1 for the exit item. If no exit is found, exit stays at
		// (0,0).
		for (int x = 0; x < Room.WIDTH; x++) {
			Tile item = gc.map.ItemAt(new Pos(x, Room.HEIGHT - 1));
			if (item != null && item.id == "exit") { exit = item.pos; }
		}
		// Both pos and dest are set, so the player stands just below the exit before the move up.
		gc.player.pos = gc.player.dest = new Pos(exit.x, exit.y - 1);
		Move("up");
		Assert.Equal(1, GameController.roomScore);
		Assert.Equal(1, gc.roomScoreUI.value);
		Assert.True(GameController.roomBest >= 1);
		// Passing the exit doubles the map height, removes the exit item, opens the square beyond
		// it and adds active enemies.
		Assert.Equal(2 * Room.HEIGHT, gc.map.height);
		Assert.Null(gc.map.ItemAt(exit));
		Assert.True(gc.map.Walkable(new Pos(exit.x, exit.y + 1)));
		Assert.NotEmpty(gc.map.enemyActors.FindAll(a => a.active));
	}

	[Fact]
	public void AContinueBoughtFromTheBankRevivesThePlayer()
	{
		Play("endless");
		// 40 coins pays for three continues costing 5, 10 and 15, which leaves 10.
		GameController.totalCoins.n = 40;
		for (int n = 0; n < 3; n++) {
			gc.player.Die();
			MainScene.Settle(gc);
			Assert.Equal(GameController.State.CONTINUE_PROMPT, gc.state);
			Assert.Equal(PopUp.ID.CONTINUE, PopUp.activePopUp.id);
			Assert.True(MainScene.Click("BuyContinue"));
			Assert.True(gc.player.active);
			Assert.Equal(GameController.State.IDLE, gc.state);
			Assert.Null(PopUp.activePopUp);
		}
		Assert.Equal(40 - 5 - 10 - 15, GameController.totalCoins.n);
		Assert.Equal(GameController.CONTINUE_COST_MAX, GameController.continueCost);
		Assert.True(GameController.paidGame);
		Assert.Same(Lib.inst.roomScoreDigitsGold, gc.roomScoreUI.sprites);
		Assert.Contains("achievement unlocked: REANIMATOR", Logged);

		// A fourth continue fails with 10 coins left. The player stays dead, the coins are
		// unchanged and the prompt stays open.
		gc.player.Die();
		MainScene.Settle(gc);
		MainScene.Click("BuyContinue");
		Assert.False(gc.player.active);
		Assert.Equal(10, GameController.totalCoins.n);
		Assert.Equal(PopUp.ID.CONTINUE, PopUp.activePopUp.id);
	}

	[Fact]
	public void GivingUpLoadsFailEndlessWithTheScoreTracked()
	{
		Play("endless");
		gc.player.Die();
		MainScene.Settle(gc);
		// The continue prompt has no Resume button, so Click returns false, while GiveUp succeeds.
		Assert.False(MainScene.Click("Resume"));
		Assert.True(MainScene.Click("GiveUp"));
		MainScene.Settle(gc);
		Assert.Equal("FailEndless", SceneManager.GetActiveScene().name);
		Assert.Contains("track: Endless Score: 1-2", Logged);
		Assert.Contains("ad shown", Logged);
	}

	[Fact]
	public void PauseHoldsTheGameUntilResumed()
	{
		Play("1");
		// A fresh Animator shows that pausing sets animator speed to 0 and that resuming sets it
		// back to 1.
		Animator animator = new GameObject("animator").AddComponent<Animator>();
		Press(KeyCode.P);
		Assert.True(gc.paused);
		Assert.Equal(PopUp.ID.PAUSE_TUTORIAL, PopUp.activePopUp.id);
		Assert.Equal(0, animator.speed);
		Move("right");
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		// Escape closes the pause popup. Pressing Escape again reopens it, and its Resume button
		// also unpauses.
		Press(KeyCode.Escape);
		Assert.False(gc.paused);
		Assert.Null(PopUp.activePopUp);
		Assert.Equal(1, animator.speed);
		Press(KeyCode.Escape);
		Assert.True(MainScene.Click("Resume"));
		Assert.False(gc.paused);
		Move("right");
		Assert.Equal(new Pos(3, 1), gc.player.pos);
	}

	[Fact]
	public void ResetRestartsTheLevelAndShiftShowsTheLevelNumberAgain()
	{
		Play("1");
		Move("right");
		// R restarts level 1 with an ad and the level number hidden, while Shift+R shows the level
		// number.
		Press(KeyCode.R);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		Assert.Contains("ad shown", Logged);
		Assert.False(gc.gameUI.levelNumber.visible);
		Input.keys.Add(KeyCode.LeftShift);
		Press(KeyCode.R);
		Input.keys.Remove(KeyCode.LeftShift);
		Assert.True(gc.gameUI.levelNumber.visible);

		Move("right");
		ClearLog();
		// Restarting from the pause menu returns the player to (2,1), unpaused and with no ad in
		// the cleared log.
		Press(KeyCode.P);
		Assert.True(MainScene.Click("Restart"));
		MainScene.Settle(gc);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		Assert.False(gc.paused);
		Assert.DoesNotContain("ad shown", Logged);
	}

	[Fact]
	public void QuitLoadsModeSelect()
	{
		Play("1");
		Press(KeyCode.P);
		Assert.True(MainScene.Click("Quit"));
		MainScene.Settle(gc);
		Assert.Equal("ModeSelect", SceneManager.GetActiveScene().name);
		Assert.Null(PopUp.activePopUp);
	}

	[Fact]
	public void CoinsGoToTheBankWhichARestartKeeps()
	{
		Play("1");
		// The bank is zeroed so that the coin at (1,1), picked up by the move left, makes it
		// exactly 1.
		GameController.totalCoins.n = 0;
		Move("left");
		Assert.Equal(1, (int)GameController.coins);
		Assert.Equal(1, GameController.totalCoins.n);
		Assert.Equal(1, PlayerPrefs.GetInt("totalCoins"));
		Assert.Equal(1, gc.coinScoreUI.value);
		Assert.Null(gc.map.ItemAt(new Pos(1, 1)));
		// A restart sets the run's coins back to 0 and puts the coin back on the map, while the
		// bank keeps its 1.
		Press(KeyCode.R);
		Assert.Equal(0, (int)GameController.coins);
		Assert.Equal(1, GameController.totalCoins.n);
		Assert.NotNull(gc.map.ItemAt(new Pos(1, 1)));

		gc.coinScoreUI.value = 123;
		// For the value 123, the third digit image shows smallSprites[3].
		Assert.Equal(gc.coinScoreUI.smallSprites[3], gc.coinScoreUI.images[2].sprite);
	}

	[Fact]
	public void ScoreBestsKeepPaidRunsApartAndBuyingNeedsTheBank()
	{
		Play("endless");
		// Assigning roomScore only ever raises the best: 3 then 1 leaves roomBest at 3. In a paid
		// game, 5 goes to roomPaidBest only, and the saved roomBest stays 3.
		GameController.roomBest.n = 0;
		GameController.roomPaidBest.n = 0;
		GameController.roomScore = 3;
		GameController.roomScore = 1;
		Assert.Equal(3, GameController.roomBest.n);
		GameController.paidGame = true;
		GameController.roomScore = 5;
		Assert.Equal(5, GameController.roomPaidBest.n);
		Assert.Equal(3, GameController.roomBest.n);
		Assert.Equal(3, PlayerPrefs.GetInt("roomBest"));

		GameController.coinsBest.n = 0;
		GameController.coins = 4;
		GameController.coins = 2;
		Assert.Equal(4, GameController.coinsBest.n);

		// BuyWithGold(5) fails with 4 in the bank and leaves paidGame false. With 5 in the bank it
		// spends all of it and marks the game paid.
		GameController.paidGame = false;
		GameController.totalCoins.n = 4;
		Assert.False(GameController.BuyWithGold(5));
		Assert.False(GameController.paidGame);
		GameController.totalCoins.n = 5;
		Assert.True(GameController.BuyWithGold(5));
		Assert.Equal(0, GameController.totalCoins.n);
		Assert.True(GameController.paidGame);
	}

	[Fact]
	public void AchievementsCountKillsPerSessionAndUnlockOnce()
	{
		Play("1");
		Actor pig = Monster("Turner");
		pig.active = false;
		// With the pig inactive, WIN_DELAY calls unlock HUNTER and BACON but not SLAYER.
		for (int n = 0; n < GameController.WIN_DELAY; n++) { gc.AchievementKill(pig); }
		Assert.Contains("achievement unlocked: HUNTER", Logged);
		Assert.Contains("achievement unlocked: BACON", Logged);
		Assert.DoesNotContain("SLAYER", Logged);
		// One call while the pig is active, then 50 more while it is inactive, unlock SLAYER.
		pig.active = true;
		gc.AchievementKill(pig);
		pig.active = false;
		for (int n = 0; n < 50; n++) { gc.AchievementKill(pig); }
		Assert.Contains("achievement unlocked: SLAYER", Logged);
		// Unlocking SLAYER a second time adds no second log line.
		Achievements.Unlock(Achievements.ID.SLAYER);
		Assert.Single(Logged.Split('\n'), l => l.Contains("SLAYER"));

		Achievements.InitSession(new string[] { Achievements.ENEMIES });
		Assert.Equal(1, Achievements.SessionTrack(Achievements.ENEMIES));
	}

	[Fact]
	public void AnalyticsSendBucketedRanges()
	{
		Play("1");
		// Each call logs a bucketed line: room 7 logs 6-8, 12 coins log 10-14, 3 coins log 1-4,
		// and room 1 logs 1-2. With 0 coins the second FailEndless logs only the score line.
		GameController.TrackGameEvents("Main");
		GameController.roomScore = 7;
		GameController.coins = 12;
		GameController.TrackGameEvents("FailEndless");
		GameController.coins = 3;
		GameController.TrackGameEvents("TrackCoins");
		GameController.coins = 0;
		GameController.roomScore = 1;
		GameController.TrackGameEvents("FailEndless");
		GameController.mode = GameController.Mode.ENDLESS;
		GameController.TrackGameEvents("Main");
		Assert.Equal(new[] { "track: Start Levels: 1-2", "track: Endless Score: 6-8", "track: Total Coins: 10-14",
			"track: Total Coins: 1-4", "track: Endless Score: 1-2", "track: Start Endless" },
			Logged.Split('\n').Where(l => l.StartsWith("track")).Select(l => l.TrimEnd('\r')));
	}

	[Fact]
	public void TheGodHandBombsTheSquareClickedAndDebugShowsWalkDistances()
	{
		// debugging is static, so the finally block resets it for later tests.
		GameController.debugging = true;
		try {
			Play("1");
			gc.godHand = true;
			Actor pig = Monster("Turner");
			Vector3 cam = gc.cam.transform.localPosition;
			Vector3 at = pig.ToVector3();
			// Converts the pig's position to screen pixels: its offset from the camera times
			// pixelRatio, measured from the screen centre.
			Input.mousePosition = new Vector3(Screen.width / 2f + (at.x - cam.x) * CameraControl.pixelRatio,
				Screen.height / 2f + (at.y - cam.y) * CameraControl.pixelRatio);
			Input.mouseButtonsDown.Add(0);
			PlayerLoop.RunFrame();
			Assert.False(pig.active);
			Assert.True(gc.player.active);
			Move("up");
			// Row 5 of the debug text shows walk distances as digits, with dots where a square has
			// no entry.
			Assert.Equal(".10123456.", gc.map.walkDistText.text.Split('\n')[5]);
		} finally {
			GameController.debugging = false;
		}
	}

	[Fact]
	public void TheTutorialHintGoesOnTheFirstMoveAndTheLevelNumberFades()
	{
		// With the tutorial flag on, the hint shows and the level number stays hidden. The first
		// move hides the hint and clears the static flag.
		Play("1", true);
		Assert.True(gc.gameUI.tutorial.activeSelf);
		Assert.False(gc.gameUI.levelNumber.visible);
		Move("up");
		Assert.False(gc.gameUI.tutorial.activeSelf);
		Assert.False(GameUI.showTutorial);

		Play("2");
		ScoreUI number = gc.gameUI.levelNumber;
		Assert.True(number.visible);
		Assert.Equal(2, number.value);
		// The number stays at full alpha for FADE_LEVEL_NUMBER_DELAY - 1 frames, drops to 0.9 on
		// the next frame, and is hidden twelve frames later.
		Frames(GameController.FADE_LEVEL_NUMBER_DELAY - 1);
		Assert.Equal(1, number.alpha);
		Frames(1);
		Assert.Equal(0.9f, number.images[0].color.a, 3);
		Frames(12);
		Assert.False(number.visible);
	}

	[Fact]
	public void TheCursorHidesWhenTheMouseRestsAndShowsWhenItMoves()
	{
		Play("1");
		// After the mouse moves, the cursor stays visible for MOUSE_HIDE_DELAY more frames and
		// hides on the frame after that.
		Input.mousePosition += new Vector3(5, 0);
		Frames(1);
		Assert.True(Cursor.visible);
		Frames(GameController.MOUSE_HIDE_DELAY);
		Assert.True(Cursor.visible);
		Frames(1);
		Assert.False(Cursor.visible);
	}
}
