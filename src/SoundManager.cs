/*
 * Collects sound names during a frame, dropping repeats, and PlayQueue plays each once through one
 * shared source, made on first use, then empties the queue. Music goes through a second source
 * that loops from the given time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sounds asked for during a frame are played once each at its end.
/// </summary>
public class SoundManager
{
	private static List<string> queue = new List<string>();
	private static AudioSource sounds;
	private static AudioSource music;

	public static void PlaySound(string name)
	{
		if (!queue.Contains(name)) { queue.Add(name); }
	}

	public static void PlayQueue()
	{
		// Returning early means no source is made while nothing is queued.
		if (queue.Count == 0) { return; }
		if (sounds == null) { sounds = new GameObject("sounds").AddComponent<AudioSource>(); }
		foreach (string name in queue) {
			sounds.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
		}
		queue.Clear();
	}

	public static void PlayMusic(string name, float time)
	{
		if (music == null) { music = new GameObject("music").AddComponent<AudioSource>(); }
		music.clip = Resources.Load<AudioClip>("Music/" + name);
		music.loop = true;
		music.time = time;
		music.Play();
	}
}
