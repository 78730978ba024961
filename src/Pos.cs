using UnityEngine;

/// <summary>
/// A tile square; equal squares are equal keys.
/// </summary>
public struct Pos
{
	public int x;
	public int y;

	public Pos(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Steps between the squares, moving only up, down, left or right.
	/// </summary>
	public int Dist(Pos b)
	{
		return System.Math.Abs(x - b.x) + System.Math.Abs(y - b.y);
	}

	/// <summary>
	/// 1 on the same square, falling linearly to 0 at distMax steps and beyond.
	/// </summary>
	public float DistToModifier(Pos b, int distMax)
	{
		return Mathf.Max(0, 1 - (float)Dist(b) / distMax);
	}

	public static bool operator ==(Pos a, Pos b) { return a.x == b.x && a.y == b.y; }
	public static bool operator !=(Pos a, Pos b) { return !(a == b); }
	public override bool Equals(object o) { return o is Pos && (Pos)o == this; }
	public override int GetHashCode() { return x * 7919 + y; }
	public override string ToString() { return x + "," + y; }
}
