/*
 * Exercises the game's visual helpers inside a running game: the sprite pool, debris and spawn
 * effects, depth sorting, camera movement and interface placement, animation scenes, balloon and
 * bezier effects, the background, prefab placement and Print. Each test except the Print one
 * starts with Play("1"). Most then step time with Frames and check positions, pool counts and
 * logged text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectTests : GameTest
{
	[Fact]
	public void TheSpritePoolReusesRenderersUpToItsLimit()
	{
		Play("1");
		SpriteRenderer r = gc.CreateSpriteObj(Lib.inst.coin, new Vector3(1, 2), "tile", "x");
		DepthSorter ds = DepthSorter.last;
		r.color = new Color(1, 0, 0);
		r.transform.localScale = new Vector3(3, 3, 3);
		gc.DestroySpriteObj(r, ds);
		Assert.False(r.enabled);
		Assert.DoesNotContain(ds, DepthSorter.list);
		// A destroyed renderer is disabled and its sorter is dropped from the list. The next
		// create hands back that same renderer, reset to full colour and scale 1, with its sorter
		// listed again.
		SpriteRenderer again = gc.CreateSpriteObj(Lib.inst.coin, new Vector3(1, 2), "tile", "x");
		Assert.Same(r, again);
		Assert.True(again.enabled);
		Assert.Equal(Tile.SHOW_COL, again.color);
		Assert.Equal(1, again.transform.localScale.x);
		Assert.Contains(ds, DepthSorter.list);
		// A second destroy of the same renderer is only logged.
		gc.DestroySpriteObj(again, ds);
		gc.DestroySpriteObj(again, ds);
		Assert.Contains("Repeat destruct: " + again.name, Logged);

		List<SpriteRenderer> made = new List<SpriteRenderer>();
		// n <= POOL_SIZE makes POOL_SIZE + 1 renderers. Once all are destroyed, the pool holds
		// POOL_SIZE of them and the extra one is destroyed outright, so it compares equal to null.
		for (int n = 0; n <= GameController.POOL_SIZE; n++) {
			made.Add(gc.CreateSpriteObj(Lib.inst.coin, new Vector3(), "tile", "many", null, false));
		}
		made.ForEach(m => gc.DestroySpriteObj(m));
		Assert.Equal(GameController.POOL_SIZE, GameController.spritePool.Count);
		Assert.True(made[GameController.POOL_SIZE] == null);
		SpriteRenderer sorted = gc.CreateSpriteObj(Lib.inst.coin, new Vector3(), "tile");
		// Destroying with a null sorter here logs "DS not declared" with the renderer's name.
		gc.DestroySpriteObj(sorted, null, false);
		Assert.Contains("DS not declared: " + sorted.name, Logged);
	}

	[Fact]
	public void DebrisLeavesAndSpawnsPlayOutAndReturnTheirSprites()
	{
		Play("1");
		int pooled = GameController.spritePool.Count;
		Vector3 v = new Vector3(48, 48);
		gc.CreateDebris(v, new List<Sprite> { Lib.inst.debris }, 1, new Vector3(8, 8), 4);
		gc.CreateLeafDebris(v, new List<Sprite> { Lib.inst.leaf }, 4, 6);
		gc.CreateFallDebris(gc.map.FloorAt(new Pos(3, 3)));
		gc.FireDebris(v, Lib.inst.debris, new Vector3(0, 0, -4), new Vector3(8, 8), 2);
		// The sum counts the effects from the four calls in order, so index 0 is the first debris
		// piece and index 8 the first leaf.
		Assert.Equal(8 + 6 + 1 + 2, gc.gfxs.Count);
		DebrisGfx piece = (DebrisGfx)gc.gfxs[0];
		LeafDebrisGfx leaf = (LeafDebrisGfx)gc.gfxs[8];
		Frames(2);
		Assert.True(piece.transform.localPosition.y > piece.v.y);
		float maxOut = 0, leafLeft = leaf.start.x, leafRight = leaf.start.x;
		// Runs at most 60 frames, stopping once every effect has finished. Meanwhile it records
		// how far the piece drifts sideways and how far the leaf sways to each side of its start.
		for (int n = 0; n < 60 && gc.gfxs.Count > 0; n++) {
			maxOut = Mathf.Max(maxOut, Mathf.Abs(piece.v.x - v.x));
			leafLeft = System.Math.Min(leafLeft, leaf.v.x);
			leafRight = Mathf.Max(leafRight, leaf.v.x);
			Frames(1);
		}
		Assert.Empty(gc.gfxs);
		// All 17 effects return their renderers, so the pool grows by 17.
		Assert.Equal(pooled + 17, GameController.spritePool.Count);
		Assert.True(maxOut > 0 && maxOut <= 8);
		Assert.True(leafLeft < leaf.start.x && leafRight > leaf.start.x);

		SpriteRenderer body = gc.player.renderer;
		SpawnGfx spawn = gc.CreateSpawnGfx(body, gc.player.ds);
		Assert.Equal(0, body.transform.localScale.x);
		// The scale rises by 1/STEPS a frame and reaches 1 at STEPS; the extra frame lets the
		// finished spawn leave the list.
		Frames(SpawnGfx.STEPS + 1);
		Assert.Equal(1, body.transform.localScale.x);
		Assert.DoesNotContain(spawn, gc.gfxs);
		Assert.True(body.enabled);
		// The spawn borrows the player's renderer, so nothing is added to the pool.
		Assert.Equal(pooled + 17, GameController.spritePool.Count);
	}

	[Fact]
	public void DepthFollowsHeightSoLowerSpritesAreNearer()
	{
		Play("1");
		Tile low = gc.map.FloorAt(new Pos(3, 1));
		Tile high = gc.map.FloorAt(new Pos(3, 5));
		DepthSorter.Sort();
		Assert.True(low.transform.localPosition.z < high.transform.localPosition.z);
		// With lockCol set and zPos at 500, the low tile's z ends up above the high one's.
		low.ds.lockCol = true;
		low.ds.zPos = 500;
		DepthSorter.Sort();
		Assert.True(low.transform.localPosition.z > high.transform.localPosition.z);
	}

	[Fact]
	public void TheCameraPansShakesLooksAndPlacesTheInterface()
	{
		Play("1");
		CameraControl cc = gc.camControl;
		Transform cam = gc.cam.transform;
		cc.real = new Vector3();
		// Starting from 0 with a target of 100, one Main step moves real to 18, and the camera
		// copies it.
		cc.setTarget(new Vector3(100, 0));
		cc.Main();
		Assert.Equal(18, cc.real.x, 3);
		Assert.Equal(18, cam.localPosition.x);

		List<float> shakes = new List<float>();
		cc.real = new Vector3();
		// The weaker Shake(1) leaves the run unchanged: the camera swings 3, -3, 2, -2, 1, -1 and
		// then rests at 0.
		cc.Shake(3, 0);
		cc.Shake(1, 0);
		for (int n = 0; n < 7; n++) {
			cc.MainJustShakes();
			shakes.Add(cam.localPosition.x);
		}
		Assert.Equal(new float[] { 3, -3, 2, -2, 1, -1, 0 }, shakes);
		cc.ShakeDir(Tile.Dir.LEFT, 2);
		cc.MainJustShakes();
		Assert.Equal(-2, cam.localPosition.x);
		// The squares are 4 steps apart. The expected 3 equals 6 × (1 − 4/8), the DistToModifier
		// value for a limit of 8.
		cc.ShakeDist(new Pos(0, 0), new Pos(2, 2), 8, 6);
		cc.MainJustShakes();
		Assert.Equal(3, cam.localPosition.y);

		List<Tile> at = new List<Tile> { gc.map.FloorAt(new Pos(8, 6)) };
		int calls = 0;
		// The callback runs exactly once, after the look queue empties.
		cc.LookAt(at, () => { calls++; });
		Assert.True(cc.LookedAt(at, 1));
		Assert.False(cc.LookedAt(at, 2));
		Move("right");
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		float furthest = 0;
		for (int n = 0; n < 200 && cc.lookAts.Count > 0; n++) {
			Frames(1);
			furthest = Mathf.Max(furthest, cam.localPosition.x);
		}
		Assert.Equal(1, calls);
		// The pan peaks at 127, one short of the square's x of 8 × 16 = 128.
		Assert.Equal(127, furthest);

		Image image = new GameObject("image", typeof(RectTransform)).AddComponent<Image>();
		image.rectTransform.sizeDelta = new Vector2(20, 10);
		// A 20 by 10 image tucked into the top-right corner sits half its size plus 5 in from each
		// edge: 10 + 5 across and 5 + 5 down.
		CameraControl.TuckToCorner(image, CameraControl.Corner.TR);
		Assert.Equal(CameraControl.HALF_WIDTH - 15, image.transform.localPosition.x, 3);
		Assert.Equal(CameraControl.HALF_HEIGHT - 10, image.transform.localPosition.y, 3);
		CameraControl.TuckToEdge(image.gameObject, CameraControl.Edge.B);
		// On the bottom edge its y is half the 10 height above the bottom, with no extra margin.
		Assert.Equal(5 - CameraControl.HALF_HEIGHT, image.transform.localPosition.y, 3);
		CameraControl.FitCameraSize(image, 2);
		Assert.Equal(CameraControl.WIDTH + 2, image.rectTransform.sizeDelta.x, 3);
		SpriteRenderer back = new GameObject("back").AddComponent<SpriteRenderer>();
		back.sprite = Lib.inst.blank;
		CameraControl.FitCameraSize(back);
		// For a sprite renderer the fit shows in localScale, not in a size.
		Assert.Equal(CameraControl.WIDTH / Tile.SIZE, back.transform.localScale.x, 3);
	}

	[Fact]
	public void TheOrthographicSizeSnapsToWholePixelsWhenClose()
	{
		Play("1");
		try {
			// At a width of 700 the size snaps to 160, half of 1280 / 4, with a pixel ratio of 4.
			// The finally block restores 720 for later tests.
			Screen.width = 700;
			CameraControl.SetCameraOrthographic();
			Assert.Equal(160, Camera.main.orthographicSize);
			Assert.Equal(4, CameraControl.pixelRatio);
		} finally {
			Screen.width = 720;
			CameraControl.SetCameraOrthographic();
		}
		// At 720 the size stays unsnapped: 142.22 is half of 1280 / 4.5.
		Assert.Equal(142.22f, Camera.main.orthographicSize, 2);
		Assert.Equal(4.5f, CameraControl.pixelRatio, 3);
	}

	[Fact]
	public void AnimLoopsSeguesAndFinishes()
	{
		Play("1");
		Sprite[] f = { new Sprite("f0", new Vector2()), new Sprite("f1", new Vector2()), new Sprite("f2", new Vector2()) };
		SpriteRenderer r = gc.CreateSpriteObj(f[0], new Vector3(), "tile");
		Anim anim = new Anim(r, DepthSorter.last, new Dictionary<string, AnimScene> {
			{ "loop", new AnimScene(f) },
			{ "once", new AnimScene(f, false, null, "loop") },
			{ "end", new AnimScene(f, false) }
		}, "loop");
		List<Sprite> shown = new List<Sprite>();
		// The looping scene advances one frame per Main and wraps, so the fourth call shows f0
		// again.
		for (int n = 0; n < 4; n++) { anim.Main(); shown.Add(r.sprite); }
		Assert.Equal(new[] { f[0], f[1], f[2], f[0] }, shown);

		anim.SetScene("once");
		// After four steps through the three-frame "once" scene, the animation has moved on to
		// "loop" at f0.
		for (int n = 0; n < 4; n++) { anim.Main(); }
		Assert.Equal("loop", anim.name);
		Assert.Same(f[0], r.sprite);

		anim.DelayScene(2, "end", true);
		// While the delay runs, the blank sprite is shown.
		anim.Main();
		Assert.Same(Lib.inst.blank, r.sprite);
		anim.destroyOnFinish = true;
		// With destroyOnFinish set, the non-looping "end" scene runs out within five steps. Its
		// renderer is then disabled and back in the pool.
		for (int n = 0; n < 5; n++) { anim.Main(); }
		Assert.False(anim.active);
		Assert.False(r.enabled);
		Assert.Contains(r, GameController.spritePool);
	}

	[Fact]
	public void ABalloonLiftsItsSpriteAwayAndFreesBoth()
	{
		Play("1");
		SpriteRenderer body = gc.CreateSpriteObj(Lib.inst.pig[0], new Vector3(32, 32), "tile");
		DepthSorter bodyDs = DepthSorter.last;
		SpriteRenderer balloon = gc.CreateSpriteObj(Lib.inst.leaf, new Vector3(32, 60), "tile");
		DepthSorter balloonDs = DepthSorter.last;
		Dictionary<string, AnimScene> scenes = new Dictionary<string, AnimScene> {
			{ "idle", new AnimScene(Lib.inst.pig) }, { "lift", new AnimScene(Lib.inst.hero) }
		};
		Anim anim = new Anim(body, bodyDs, scenes, "idle");
		Anim balloonAnim = new Anim(balloon, balloonDs, scenes, "idle");
		BalloonGfx gfx = new BalloonGfx(body, balloon, bodyDs, balloonDs, anim, balloonAnim, "lift");
		gc.gfxs.Add(gfx);
		int pooled = GameController.spritePool.Count;
		// After 29 frames the body has risen from 32 to 48, with the balloon BALLOON_GAP above it.
		// On frame 30 the state turns to BYE and the body plays "lift".
		Frames(29);
		Assert.Equal(48, Mathf.Round(body.transform.localPosition.y));
		Assert.Equal(48 + BalloonGfx.BALLOON_GAP, Mathf.Round(balloon.transform.localPosition.y));
		Frames(1);
		Assert.Equal(BalloonGfx.State.BYE, gfx.state);
		Assert.Equal("lift", anim.name);
		Frames(17);
		Assert.True(body.transform.localPosition.y > 120);
		// 17 frames into BYE, the alpha is 1 − (17/18)^5, about 0.25.
		Assert.Equal(1 - System.Math.Pow(17 / 18.0, 5), body.color.a, 3);
		Frames(2);
		Assert.DoesNotContain(gfx, gc.gfxs);
		// Both the body and balloon renderers end up in the pool.
		Assert.Equal(pooled + 2, GameController.spritePool.Count);
		Assert.False(anim.active);
	}

	[Fact]
	public void ABezierMovesAlongItsCurveHoldsThenDestroysItsObject()
	{
		Play("1");
		GameObject obj = new GameObject("flyer");
		BezierGfx gfx = new BezierGfx(new Vector3(0, 0), new Vector3(40, 20), new Vector3(0, 40), new Vector3(40, 40), 0.25f, obj, 2, 3);
		gc.gfxs.Add(gfx);
		// Two frames leave it at the start and four put it midway. Six bring it to (40, 20), the
		// second point given, where it stays active three frames more; it is gone by frame 11.
		Frames(2);
		Assert.Equal(0, obj.transform.localPosition.x);
		Frames(2);
		AssertAt(20, 32, obj.transform.localPosition);
		Frames(2);
		AssertAt(40, 20, obj.transform.localPosition);
		Frames(3);
		Assert.True(gfx.active);
		Frames(2);
		Assert.True(obj == null);
		Assert.DoesNotContain(gfx, gc.gfxs);
	}

	[Fact]
	public void TheBackgroundSitsInTheBottomLeftCornerBehindEverything()
	{
		Play("1");
		Transform t = gc.backGfx.transform;
		Assert.Same(gc.backAnchor.transform, t.parent);
		Assert.Same(gc.cam.transform, t.parent.parent);
		Vector2 corner = CameraControl.corners[CameraControl.Corner.BL];
		AssertAt(corner.x, corner.y, t.localPosition);
		Assert.Equal(10, t.localPosition.z);
		GameObject background = gc.backGfx.gameObject;
		// Kill(true) also destroys the background's object.
		gc.backGfx.Kill(true);
		Assert.True(background == null);
	}

	[Fact]
	public void APrefabIsPlacedOnTheMapAndDepthSorted()
	{
		Play("1");
		GameObject prefab = new GameObject("prefab");
		prefab.AddComponent<SpriteRenderer>().sprite = Lib.inst.coin;
		// Tile (2, 3) at 16 units a square gives (32, 48). The copy gets a DepthSorter unless the
		// last argument is false.
		GameObject obj = gc.CreatePrefabAt(prefab, 2, 3);
		Assert.NotSame(prefab, obj);
		Assert.Same(gc.anchor.transform, obj.transform.parent);
		AssertAt(32, 48, obj.transform.localPosition);
		Assert.Same(Lib.inst.coin, obj.GetComponent<SpriteRenderer>().sprite);
		Assert.NotNull(obj.GetComponent<DepthSorter>());
		Assert.Null(gc.CreatePrefabAt(prefab, new Vector3(), false).GetComponent<DepthSorter>());
	}

	[Fact]
	public void PrintJoinsItsValuesIntoOneLine()
	{
		// A null value prints as nothing between the commas, and an empty call writes a bare line.
		Print.Out(1, "a", null, 2.5f);
		Print.Out();
		Assert.Equal("1, a, , 2.5\n\n", Logged.Replace("\r", ""));
	}
}
