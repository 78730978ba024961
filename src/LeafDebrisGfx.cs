using UnityEngine;

/// <summary>
/// A leaf that sways side to side as it sinks from height v.z (negative is up) to the ground.
/// </summary>
public class LeafDebrisGfx : Gfx
{
	public const float SINK = 0.5f;
	public const float SWAY = 3;

	public Vector3 start;
	public int count;

	public LeafDebrisGfx(SpriteRenderer renderer, DepthSorter ds, Vector3 v) : base(renderer)
	{
		killMethod = KillMethod.LEVEL_SPRITE_POOL;
		this.ds = ds;
		this.v = start = v;
		ds.lockCol = true;
		active = true;
	}

	public override void Main()
	{
		count++;
		v.z += SINK;
		if (v.z >= 0) {
			active = false;
			return;
		}
		v.x = start.x + Mathf.Sin(count * 0.3f) * SWAY;
		objPos.x = Mathf.Round(v.x) + Tile.PIX_FIX.x;
		objPos.y = Mathf.Round(v.y - v.z) + Tile.PIX_FIX.y;
		objPos.z = transform.localPosition.z;
		transform.localPosition = objPos;
		ds.zPos = v.y;
	}
}
