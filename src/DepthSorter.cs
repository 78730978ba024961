using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sets each sorted sprite's z from its height on the map, so lower sprites are nearer the camera.
/// </summary>
public class DepthSorter : MonoBehaviour
{
	public const float Z_SCALE = 0.001f;

	public static List<DepthSorter> list = new List<DepthSorter>();
	public static DepthSorter last;
	public static bool lighting;
	public static Vector3 lightSource;

	[HideInInspector]
	public bool active;
	[HideInInspector]
	public bool onList;
	[HideInInspector]
	public bool lockCol;
	[HideInInspector]
	public float zPos;

	void Awake()
	{
		active = true;
		onList = true;
		list.Add(this);
	}

	void OnDestroy() { list.Remove(this); }

	public static void Sort()
	{
		for (int n = 0; n < list.Count; n++) {
			DepthSorter ds = list[n];
			if (!ds.active) { continue; }
			Transform t = ds.transform;
			if (!ds.lockCol) { ds.zPos = t.localPosition.y; }
			t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, ds.zPos * Z_SCALE);
		}
	}
}
