/*
 * Keeps per-session counters in a static dictionary keyed by strings such as the constants below.
 * Unlocked achievements are stored in PlayerPrefs under "achievement" plus the ID name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts kinds of deed within a session and unlocks achievements once for good.
/// </summary>
public class Achievements
{
	public enum ID { RICH, REANIMATOR, HUNTER, SLAYER, BACON, ICKY, MORBID };

	public const string ENEMIES = "enemies";
	public const string COINS = "coins";
	public const string SLIMES = "slimes";
	public const string SKULLS = "skulls";
	public const string PIGS = "pigs";

	private static Dictionary<string, int> session = new Dictionary<string, int>();

	public static void InitSession(string[] keys)
	{
		// Only the given keys are reset to zero; other keys keep their counts.
		foreach (string key in keys) { session[key] = 0; }
	}

	public static int SessionTrack(string key)
	{
		int count;
		// A key that was never initialised reads as 0, so its first call returns 1.
		session.TryGetValue(key, out count);
		session[key] = count + 1;
		return count + 1;
	}

	public static void Unlock(ID id)
	{
		// A missing key reads as 0, so only the first unlock sets the key and logs it.
		if (PlayerPrefs.GetInt("achievement" + id) == 0) {
			PlayerPrefs.SetInt("achievement" + id, 1);
			Debug.Log("achievement unlocked: " + id);
		}
	}
}
