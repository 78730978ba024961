using UnityEngine;

/// <summary>
/// A piece thrown from v: it slides by speed.x and .y within size of v while its height z (negative
/// is up) moves by speed.z, which gravity pulls back until it lands.
/// </summary>
public class DebrisGfx : Gfx
{
	public const float GRAVITY = 0.5f;

	public Vector3 start;
	public Vector3 speed;
	public Vector3 size;

	public DebrisGfx(SpriteRenderer renderer, DepthSorter ds, Vector3 v, Vector3 speed, Vector3 size) : base(renderer)
	{
		killMethod = KillMethod.LEVEL_SPRITE_POOL;
		this.ds = ds;
		this.v = start = v;
		this.v.z = 0;
		this.speed = speed;
		this.size = size;
		ds.lockCol = true;
		active = true;
	}

	public override void Main()
	{
		v.x = Mathf.Clamp(v.x + speed.x, start.x - size.x, start.x + size.x);
		v.y = Mathf.Clamp(v.y + speed.y, start.y - size.y, start.y + size.y);
		v.z += speed.z;
		speed.z += GRAVITY;
		if (v.z > 0) {
			active = false;
			return;
		}
		objPos.x = Mathf.Round(v.x) + Tile.PIX_FIX.x;
		objPos.y = Mathf.Round(v.y - v.z) + Tile.PIX_FIX.y;
		objPos.z = transform.localPosition.z;
		transform.localPosition = objPos;
		ds.zPos = v.y;
	}
}
