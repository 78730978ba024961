// Stand-in for the analytics service: logs each screen view it is sent.
using UnityEngine;

public static class GameServices
{
	public static void TrackScreenView(string screen) { Debug.Log("track: " + screen); }
}
