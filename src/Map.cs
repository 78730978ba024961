using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The level: its tiles, its creatures in the lists the turn loop walks, and the walk distances
/// they path by. A level is rows of characters, the first row at the top (see README.md).
/// </summary>
public class Map
{
	public static GameController gc;
	public static bool firstPlay = true;
	public static bool procedural;
	public static Pos playerStart;
	public static Tile.Dir startDir = Tile.Dir.DOWN;
	public static Vector3 camStart;

	public TextAsset data;
	public bool lockX;
	public bool lockY;
	public int width;
	public int height;

	public List<Anim> anims = new List<Anim>();
	public Dictionary<Pos, Actor> dangerMap = new Dictionary<Pos, Actor>();
	public List<Actor> playerActors = new List<Actor>();
	public List<Actor> enemyActors = new List<Actor>();
	public List<Tile> playerTargets = new List<Tile>();
	public List<Tile> enemyTargets = new List<Tile>();
	public List<Tile> coverable = new List<Tile>();
	public Dictionary<Pos, int> walkDist = new Dictionary<Pos, int>();
	public Actor.ActorSorter actorSort = new Actor.ActorSorter();
	public Text walkDistText;

	private Dictionary<Pos, Tile> floors = new Dictionary<Pos, Tile>();
	private Dictionary<Pos, Tile> items = new Dictionary<Pos, Tile>();
	private Pos start;
	private Pos exit;
	private int rooms;

	public Map(TextAsset data, bool procedural)
	{
		this.data = data;
		Map.procedural = procedural;
		Tile.map = this;
		Room.map = this;
		if (procedural) {
			AddRoom();
		} else {
			Read(data.text.Trim().Split('\n'), 0);
		}
		if (firstPlay) {
			playerStart = start;
			camStart = Tile.CamAtTile(procedural ? start : exit);
		}
		gc.player = new Player(playerStart, startDir);
		enemyTargets.Add(gc.player);
		lockX = width * Tile.SIZE <= CameraControl.WIDTH;
		lockY = !procedural && height * Tile.SIZE <= CameraControl.HEIGHT;
		if (GameController.debugging) {
			GameObject obj = new GameObject("walkDist", typeof(RectTransform));
			obj.transform.SetParent(gc.debugCanvas.transform, false);
			walkDistText = obj.AddComponent<Text>();
		}
	}

	/// <summary>
	/// Lays out rows of the level format with the bottom row at y = baseY.
	/// </summary>
	private void Read(string[] rows, int baseY)
	{
		for (int r = 0; r < rows.Length; r++) {
			string row = rows[r].TrimEnd('\r');
			Pos p = new Pos(0, baseY + rows.Length - 1 - r);
			for (p.x = 0; p.x < row.Length; p.x++) {
				Add(row[p.x], p);
			}
			if (row.Length > width) { width = row.Length; }
		}
		height = baseY + rows.Length;
	}

	private void Add(char c, Pos p)
	{
		Lib lib = Lib.inst;
		if (c == '#') {
			floors[p] = new Tile(p, "wall", Tile.Prop.WALL, lib.wall);
			return;
		}
		if (c == ',') {
			floors[p] = new Tile(p, "grass", Tile.Prop.COVERABLE, lib.grass);
			coverable.Add(floors[p]);
		} else if (c == '_') {
			floors[p] = new Tile(p, "safe", Tile.Prop.NO_AI_FLOOD, lib.safeFloor);
		} else {
			floors[p] = new Tile(p, "floor", Tile.Prop.NONE, lib.floor);
		}
		switch (c) {
		case '@': start = p; break;
		case '$': items[p] = new Tile(p, "coin", Tile.Prop.COIN, lib.coin); break;
		case 'c': items[p] = new Tile(p, "checkpoint", Tile.Prop.CHECKPOINT, lib.checkpoint); break;
		case 'E': items[p] = new Tile(p, "exit", Tile.Prop.EXIT, lib.exit); exit = p; break;
		case 'f':
			Actor friend = new Actor(p, "Friend", Tile.Prop.FRIEND, lib.friend);
			playerActors.Add(friend);
			enemyTargets.Add(friend);
			break;
		case 'p': AddMonster(new Actor(p, "Turner", Tile.Prop.MONSTER, lib.pig)); break;
		case 's': AddMonster(new Actor(p, "Slime", Tile.Prop.MONSTER, lib.slime)); break;
		case 'k': AddMonster(new Actor(p, "Skeleton", Tile.Prop.MONSTER, lib.skeleton)).stealthDanger = true; break;
		}
	}

	private Actor AddMonster(Actor monster)
	{
		enemyActors.Add(monster);
		playerTargets.Add(monster);
		return monster;
	}

	public Tile FloorAt(Pos p)
	{
		Tile tile;
		floors.TryGetValue(p, out tile);
		return tile;
	}

	public Tile ItemAt(Pos p)
	{
		Tile tile;
		items.TryGetValue(p, out tile);
		return tile;
	}

	public void RemoveItem(Tile item)
	{
		items.Remove(item.pos);
		item.active = false;
		gc.DestroySpriteObj(item.renderer, item.ds);
	}

	/// <summary>
	/// A live actor standing on p, or moving there this turn.
	/// </summary>
	public Actor ActorAt(Pos p)
	{
		foreach (List<Tile> list in new List<Tile>[] { enemyTargets, playerTargets }) {
			foreach (Tile t in list) {
				if (t.active && ((Actor)t).dest == p) { return (Actor)t; }
			}
		}
		return null;
	}

	/// <summary>
	/// On the map and not a wall.
	/// </summary>
	public bool Walkable(Pos p)
	{
		Tile floor = FloorAt(p);
		return floor != null && (floor.prop & Tile.Prop.WALL) == 0;
	}

	/// <summary>
	/// Breadth-first steps from every live target and extra square, through floors that allow the
	/// flood; an actor carrying prop gets its distance but blocks the flood beyond it.
	/// </summary>
	public void FillWalkDist(List<Tile> targets, Tile.Prop prop, List<Pos> extra = null)
	{
		walkDist.Clear();
		Queue<Pos> open = new Queue<Pos>();
		List<Pos> seeds = new List<Pos>();
		foreach (Tile t in targets) {
			if (t.active) { seeds.Add(t.pos); }
		}
		if (extra != null) { seeds.AddRange(extra); }
		foreach (Pos p in seeds) {
			if (!walkDist.ContainsKey(p)) {
				walkDist[p] = 0;
				open.Enqueue(p);
			}
		}
		while (open.Count > 0) {
			Pos p = open.Dequeue();
			Actor blocker = ActorAt(p);
			if (walkDist[p] > 0 && blocker != null && (blocker.prop & prop) != 0) { continue; }
			for (Tile.Dir d = Tile.Dir.UP; d <= Tile.Dir.LEFT; d++) {
				Pos next = Tile.Step(p, d);
				if (walkDist.ContainsKey(next) || !Walkable(next) || (FloorAt(next).prop & Tile.Prop.NO_AI_FLOOD) != 0) { continue; }
				walkDist[next] = walkDist[p] + 1;
				open.Enqueue(next);
			}
		}
	}

	public void UpdateDebugWalkDist()
	{
		string s = "";
		for (int y = height - 1; y >= 0; y--) {
			for (int x = 0; x < width; x++) {
				int dist;
				s += walkDist.TryGetValue(new Pos(x, y), out dist) ? (dist % 10).ToString() : ".";
			}
			s += "\n";
		}
		walkDistText.text = s;
	}

	/// <summary>
	/// Builds the next room above the last, its bottom wall open under the last room's exit.
	/// </summary>
	public void AddRoom()
	{
		string[] rows = new Room(rooms).rows;
		if (rooms > 0) {
			char[] bottom = rows[rows.Length - 1].ToCharArray();
			bottom[exit.x] = '.';
			rows[rows.Length - 1] = new string(bottom);
		}
		Read(rows, height);
		rooms++;
	}
}
