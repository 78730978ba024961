using UnityEngine;

/// <summary>
/// Grows someone else's sprite from nothing to full size.
/// </summary>
public class SpawnGfx : Gfx
{
	public const int STEPS = 6;
	public int count;

	public SpawnGfx(SpriteRenderer renderer, DepthSorter ds) : base(renderer)
	{
		killMethod = KillMethod.NONE;
		this.ds = ds;
		transform.localScale = new Vector3(0, 0, 1);
		active = true;
	}

	public override void Main()
	{
		count++;
		float scale = (float)count / STEPS;
		transform.localScale = new Vector3(scale, scale, 1);
		if (count >= STEPS) { active = false; }
	}
}
