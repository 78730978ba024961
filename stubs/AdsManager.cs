// Stand-in for the ad service: logs the ads it is asked to load and show; no ad is ever watched.
using UnityEngine;

public class AdsManager
{
	public static AdsManager instance = new AdsManager();
	public static bool watchedIncentivizedAd;

	public void LoadAd() { Debug.Log("ad loaded"); }
	public void DisplayAd() { Debug.Log("ad shown"); }
}
