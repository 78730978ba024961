using UnityEngine;

/// <summary>
/// Counts the frames drawn in each second.
/// </summary>
public class FPS : MonoBehaviour
{
	public static int value;

	private int frames;
	private float secondStart;

	void Update()
	{
		frames++;
		if (Time.realtimeSinceStartup - secondStart >= 1) {
			value = frames;
			frames = 0;
			secondStart = Time.realtimeSinceStartup;
		}
	}
}
