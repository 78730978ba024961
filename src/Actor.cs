using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A creature. Monsters go for the player and friends, friends for monsters, each stepping down
/// map.walkDist or striking an adjacent target; a move or strike plays over GameController's 3 ticks.
/// </summary>
public class Actor : Tile
{
	public enum State { IDLE, NOPE, MOVE, ATTACK, SPAWN };
	public State state;
	public Dir dir;
	public int actionTaken;
	public bool stealthDanger;

	public Anim anim;
	public Pos dest;
	public Tile attackTarget;
	public int moveStep;

	public Actor(Pos pos, string id, Prop prop, Sprite[] frames) : base(pos, id, prop, frames[0])
	{
		dest = pos;
		dir = Dir.DOWN;
		anim = new Anim(renderer, ds, new Dictionary<string, AnimScene> { { "idle", new AnimScene(frames) } }, "idle");
		map.anims.Add(anim);
	}

	/// <summary>
	/// Orders the actor farther from target first.
	/// </summary>
	public class ActorSorter : IComparer<Actor>
	{
		public static Pos target;

		public int Compare(Actor a, Actor b)
		{
			return b.pos.Dist(target).CompareTo(a.pos.Dist(target));
		}
	}

	public virtual void BeginTurn()
	{
		moveStep = 0;
		List<Tile> targets = ((prop & Prop.MONSTER) != 0) ? map.enemyTargets : map.playerTargets;
		foreach (Tile target in targets) {
			if (target.active && target.pos.Dist(pos) == 1) {
				Strike(target);
				return;
			}
		}
		int own;
		if (!map.walkDist.TryGetValue(pos, out own)) { own = int.MaxValue; }
		Dir best = Dir.NONE;
		for (Dir d = Dir.UP; d <= Dir.LEFT; d++) {
			int dist;
			if (map.walkDist.TryGetValue(Step(pos, d), out dist) && dist < own) {
				own = dist;
				best = d;
			}
		}
		if (best == Dir.NONE) {
			state = State.IDLE;
		} else if (map.ActorAt(Step(pos, best)) != null) {
			state = State.NOPE;
		} else {
			dir = best;
			dest = Step(pos, best);
			state = State.MOVE;
		}
	}

	protected void Strike(Tile target)
	{
		attackTarget = target;
		for (Dir d = Dir.UP; d <= Dir.LEFT; d++) {
			if (Step(pos, d) == target.pos) { dir = d; }
		}
		state = State.ATTACK;
	}

	public virtual void Main()
	{
		if (state != State.MOVE && state != State.ATTACK) { return; }
		moveStep++;
		Pos next = Step(pos, dir);
		Vector3 step = Vector3AtTile(next.x, next.y) - ToVector3();
		// A move slides a third of the way each tick; a strike goes a quarter out and comes back.
		float part = (state == State.MOVE) ? moveStep / 3f : (moveStep == 3 ? 0 : moveStep / 4f);
		transform.localPosition = ToVector3() + step * part;
	}

	public virtual void EndTurn()
	{
		if (state == State.MOVE) {
			pos = dest;
		} else if (state == State.ATTACK) {
			attackTarget.Die();
			gc.camControl.ShakeDir(dir, 3);
		}
		transform.localPosition = ToVector3();
		state = State.IDLE;
	}

	/// <summary>
	/// Marks the free squares next to this actor as deadly for the player.
	/// </summary>
	public void SetDanger()
	{
		for (Dir d = Dir.UP; d <= Dir.LEFT; d++) {
			Pos p = Step(pos, d);
			if (map.Walkable(p) && map.ActorAt(p) == null) {
				map.dangerMap[p] = this;
			}
		}
	}

	public void PlayerDeathPauseBegin()
	{
		renderer.color = new Color(1, 0, 0, 1);
	}

	public void PlayerDeathPauseEnd()
	{
		renderer.color = SHOW_COL;
	}

	public override void Die()
	{
		anim.active = false;
		base.Die();
	}
}
