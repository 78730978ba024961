using UnityEngine;

/// <summary>
/// The debug god hand's blast.
/// </summary>
public static class Bomb
{
	/// <summary>
	/// Kills every live actor on at and the four squares beside it, shaking the camera by how near
	/// from is to the player.
	/// </summary>
	public static void Explode(Pos at, Pos from)
	{
		GameController gc = GameController.inst;
		for (Tile.Dir d = Tile.Dir.NONE; d <= Tile.Dir.LEFT; d++) {
			Actor actor = gc.map.ActorAt(Tile.Step(at, d));
			if (actor != null) { actor.Die(); }
		}
		gc.FireDebris(Tile.Vector3AtTile(at.x, at.y), Lib.inst.debris, new Vector3(0, 0, -4), new Vector3(8, 8));
		gc.camControl.ShakeDist(from, gc.player.pos, 8, 6);
	}
}
