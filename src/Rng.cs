using UnityEngine;
using System.Collections.Generic;

public static class Rng
{
	private static System.Random random = new System.Random();

	public static int GetInt(int max) { return random.Next(max); }
	public static float GetFloat(float max) { return (float)random.NextDouble() * max; }
	public static float GetFloat(float min, float max) { return min + GetFloat(max - min); }
	public static T Pick<T>(List<T> list) { return list[random.Next(list.Count)]; }

	/// <summary>
	/// Moves x and y each by up to area either way.
	/// </summary>
	public static Vector3 Displace(Vector3 v, float area)
	{
		return new Vector3(v.x + GetFloat(-area, area), v.y + GetFloat(-area, area), v.z);
	}
}
