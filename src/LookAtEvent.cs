using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pans the camera to the targets' centre, calls the action once there, holds, then ends; the
/// camera's own pan then brings it back.
/// </summary>
public class LookAtEvent
{
	public const int HOLD = 20;

	public bool active;
	public CameraControl cc;
	public System.Action action;
	public Vector3 centre;
	public int holdCount;
	private bool arrived;

	public LookAtEvent(CameraControl cc, List<Tile> targets, System.Action action)
	{
		this.cc = cc;
		this.action = action;
		foreach (Tile t in targets) { centre += Tile.CamAtTile(t.pos); }
		centre /= targets.Count;
		active = true;
	}

	public void Main()
	{
		if (arrived) {
			holdCount--;
			if (holdCount <= 0) { active = false; }
			return;
		}
		cc.real += (centre - cc.real) * CameraControl.INTERPOLATION;
		Transform t = cc.cam.transform;
		t.localPosition = new Vector3(Mathf.Floor(cc.real.x), Mathf.Floor(cc.real.y), t.localPosition.z);
		if (Mathf.Abs(centre.x - cc.real.x) < 1 && Mathf.Abs(centre.y - cc.real.y) < 1) {
			arrived = true;
			holdCount = HOLD;
			if (action != null) { action(); }
		}
	}
}
