/*
 * Base class for effects: a subclass moves its sprite in Main and clears active when it is done.
 * Kill then frees the object according to killMethod.
 */
using UnityEngine;

/// <summary>
/// An effect that GameController ticks through its gfxs list until it goes inactive, then kills.
/// </summary>
public abstract class Gfx
{
	public static GameController gc;

	public enum KillMethod { DESTROY, NONE, LEVEL_SPRITE_POOL };
	public KillMethod killMethod = KillMethod.DESTROY;

	public GameObject gameObject;
	public Transform transform;
	public SpriteRenderer renderer;
	public DepthSorter ds;

	public Vector3 v;
	public Vector3 objPos;
	public bool active;

	public Gfx(SpriteRenderer renderer)
	{
		this.renderer = renderer;
		// A null renderer leaves gameObject and transform unset.
		if (renderer != null) {
			gameObject = renderer.gameObject;
			transform = gameObject.transform;
		}
	}

	public abstract void Main();

	public virtual void Kill(bool pool = true)
	{
		// NONE leaves the object alone.
		switch (killMethod) {
		case KillMethod.DESTROY:
			Object.Destroy(gameObject);
			break;
		case KillMethod.LEVEL_SPRITE_POOL:
			// This relies on the static gc having been set beforehand; the pool flag is passed
			// through unchanged.
			gc.DestroySpriteObj(renderer, ds, pool);
			break;
		}
	}
}
