using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The actor under the arrow keys.
/// </summary>
public class Player : Actor
{
	public const int KEY_REPEAT_DELAY = 7;
	public const int TRAIL_LENGTH = 3;
	private static KeyCode[] KEYS = { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow };

	public int input;
	public int keyRepeat;
	public int stealthed;
	public Tile floor;
	public Queue<Pos> trail = new Queue<Pos>();

	private Dictionary<Pos, SpriteRenderer> dangerMarkers = new Dictionary<Pos, SpriteRenderer>();

	public Player(Pos pos, Dir dir) : base(pos, "Player", Prop.NONE, Lib.inst.hero)
	{
		this.dir = dir;
		floor = map.FloorAt(pos);
	}

	/// <summary>
	/// A key pressed this frame gives its Dir at once; a held key gives it again every frame once
	/// held longer than KEY_REPEAT_DELAY.
	/// </summary>
	public void LoadInput()
	{
		for (int n = 0; n < KEYS.Length; n++) {
			if (Input.GetKeyDown(KEYS[n])) {
				input = n + 1;
				keyRepeat = 0;
				return;
			}
		}
		for (int n = 0; n < KEYS.Length; n++) {
			if (Input.GetKey(KEYS[n])) {
				keyRepeat++;
				input = (keyRepeat > KEY_REPEAT_DELAY) ? n + 1 : 0;
				return;
			}
		}
		input = 0;
		keyRepeat = 0;
	}

	/// <summary>
	/// True when the input points into a wall or off the map, which spends no turn.
	/// </summary>
	public bool Stupid()
	{
		return !map.Walkable(Step(pos, (Dir)input));
	}

	public override void BeginTurn()
	{
		moveStep = 0;
		dir = (Dir)input;
		Actor other = map.ActorAt(Step(pos, dir));
		if (other != null && (other.prop & Prop.MONSTER) != 0) {
			Strike(other);
		} else if (other != null) {
			state = State.NOPE;
		} else {
			dest = Step(pos, dir);
			state = State.MOVE;
		}
	}

	public override void EndTurn()
	{
		Pos from = pos;
		bool moved = state == State.MOVE;
		base.EndTurn();
		if (moved) {
			trail.Enqueue(from);
			if (trail.Count > TRAIL_LENGTH) { trail.Dequeue(); }
			floor = map.FloorAt(pos);
			stealthed = 0;
		}
		Tile item = map.ItemAt(pos);
		if (item != null && (item.prop & Prop.COIN) != 0) {
			GameController.coins += 1;
			gc.UpdateScoreText();
			SoundManager.PlaySound("coin");
			map.RemoveItem(item);
		} else if (item != null && (item.prop & Prop.EXIT) != 0) {
			if (Map.procedural) {
				map.RemoveItem(item);
				map.AddRoom();
				GameController.roomScore += 1;
				gc.UpdateScoreText();
			} else {
				gc.Win();
			}
		} else if (item != null && (item.prop & Prop.CHECKPOINT) != 0 && Map.playerStart != pos) {
			Map.playerStart = pos;
			Map.startDir = dir;
			Map.camStart = CamAtTile(pos);
			gc.state = GameController.State.CHECKPOINT;
		}
		Actor danger;
		if (map.dangerMap.TryGetValue(pos, out danger) && danger.active) {
			Die();
		}
		gc.camControl.setTarget(ToCam());
	}

	public override void Die()
	{
		gc.GameOver();
		active = false;
		SoundManager.PlaySound("kill");
		if (gc.state == GameController.State.ENEMY_TURN) {
			DeathAnim();
		}
	}

	public void DeathAnim()
	{
		renderer.enabled = false;
		gc.CreateDebris(ToVector3(), new List<Sprite> { Lib.inst.debris }, 1.5f, new Vector3(12, 12), 5);
	}

	public void CreateRespawnAnim()
	{
		renderer.enabled = true;
		gc.CreateSpawnGfx(renderer, ds);
	}

	public void Revive()
	{
		active = true;
		state = State.IDLE;
		renderer.enabled = true;
		if (!map.enemyTargets.Contains(this)) {
			map.enemyTargets.Add(this);
		}
	}

	/// <summary>
	/// Keeps one marker sprite on each square of the danger map.
	/// </summary>
	public void UpdateDangerMap()
	{
		foreach (Pos p in new List<Pos>(dangerMarkers.Keys)) {
			if (!map.dangerMap.ContainsKey(p)) {
				gc.DestroySpriteObj(dangerMarkers[p]);
				dangerMarkers.Remove(p);
			}
		}
		foreach (Pos p in map.dangerMap.Keys) {
			if (!dangerMarkers.ContainsKey(p)) {
				dangerMarkers[p] = gc.CreateSpriteObj(Lib.inst.danger, Vector3AtTile(p.x, p.y), "tile", "danger", null, false);
			}
		}
	}

	/// <summary>
	/// The camera target: the player's square, held at the map's centre on a locked axis.
	/// </summary>
	public Vector3 ToCam()
	{
		Vector3 v = CamAtTile(pos);
		if (map.lockX) { v.x = (map.width - 1) * SIZE / 2f; }
		if (map.lockY) { v.y = (map.height - 1) * SIZE / 2f; }
		return v;
	}
}
