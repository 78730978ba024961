/*
 * Creates an empty background object under the game's back anchor and pins it to the camera view's
 * bottom-left corner at depth 10; it never animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundGfx : Gfx
{
	public BackgroundGfx() : base(null)
	{
		gameObject = new GameObject("background");
		transform = gameObject.transform; 
		
		transform.parent = Gfx.gc.backAnchor.transform;
		
		Reset();
	}
	
	public override void Main(){}
	
	public void Reset()
	{
		// Needs CameraControl.Init to have filled corners.
		transform.localPosition = new Vector3(CameraControl.corners[CameraControl.Corner.BL].x,
			CameraControl.corners[CameraControl.Corner.BL].y,10);
	}

	public override void Kill( bool pool )
	{
		Object.Destroy(gameObject);
	}
	
}
