using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One thing on one square of the map: a wall, a floor, an item or, as Actor, a creature.
/// </summary>
public class Tile
{
	public static GameController gc;
	public static Map map;

	public const int SIZE = 16;
	public static Color SHOW_COL = new Color(1, 1, 1, 1);
	public static Vector3 PIX_FIX = new Vector3(0.01f, 0.01f);

	public enum Dir { NONE, UP, RIGHT, DOWN, LEFT };

	[System.Flags]
	public enum Prop {
		NONE = 0,
		WALL = 1,
		FRIEND = 2,
		MONSTER = 4,
		NO_AI_FLOOD = 8,
		COVERABLE = 16,
		COIN = 32,
		CHECKPOINT = 64,
		EXIT = 128
	};

	public Pos pos;
	public string id;
	public Prop prop;
	public bool active;

	public SpriteRenderer renderer;
	public DepthSorter ds;
	public Transform transform;

	public Tile(Pos pos, string id, Prop prop, Sprite sprite)
	{
		this.pos = pos;
		this.id = id;
		this.prop = prop;
		active = true;
		renderer = gc.CreateSpriteObj(sprite, ToVector3(), "tile", id);
		ds = DepthSorter.last;
		transform = renderer.transform;
	}

	public static Vector3 Vector3AtTile(int x, int y)
	{
		return new Vector3(x * SIZE, y * SIZE);
	}

	public static Pos TileAtVector3(Vector3 v)
	{
		return new Pos(Mathf.RoundToInt(v.x / SIZE), Mathf.RoundToInt(v.y / SIZE));
	}

	public static Vector3 CamAtTile(Pos p)
	{
		return Vector3AtTile(p.x, p.y);
	}

	/// <summary>
	/// The square one step from p towards dir.
	/// </summary>
	public static Pos Step(Pos p, Dir dir)
	{
		switch (dir) {
		case Dir.UP: return new Pos(p.x, p.y + 1);
		case Dir.RIGHT: return new Pos(p.x + 1, p.y);
		case Dir.DOWN: return new Pos(p.x, p.y - 1);
		case Dir.LEFT: return new Pos(p.x - 1, p.y);
		}
		return p;
	}

	public Vector3 ToVector3()
	{
		return Vector3AtTile(pos.x, pos.y);
	}

	public override string ToString()
	{
		return pos.ToString();
	}

	/// <summary>
	/// Cover counts up the live player's stealth each check while it stands here; the first check
	/// after it steps in shakes leaves loose.
	/// </summary>
	public void CheckCovered()
	{
		Player player = gc.player;
		if (player.active && player.pos == pos) {
			player.stealthed++;
			if (player.stealthed == 1) {
				gc.CreateLeafDebris(ToVector3(), new List<Sprite> { Lib.inst.leaf }, 4, 6);
			}
		}
	}

	public virtual void Die()
	{
		active = false;
		gc.AchievementKill(this);
		gc.CreateDebris(ToVector3(), new List<Sprite> { Lib.inst.debris }, 1, new Vector3(8, 8), 4);
		gc.DestroySpriteObj(renderer, ds);
		SoundManager.PlaySound("kill");
	}
}
