/*
 * Moves an existing GameObject along a cubic Bezier curve from start to dest, shaped by two anchor
 * points. Each Main call advances t by speed and places the object on floored whole-unit
 * coordinates, keeping its z.
 */
using UnityEngine;

public class BezierGfx : Gfx
{
	public int startCount;
	public int endCount;
	public float t;
	
	public Vector3 start;
	public Vector3 dest;
	
	public Vector3 startAnchor;
	public Vector3 destAnchor;
	
	public float speed;

	public BezierGfx(Vector3 start, Vector3 dest, 
		Vector3 startAnchor, Vector3 destAnchor, float speed, 
		GameObject gameObject, int startDelay = 0, int endDelay = 0)
		: base(null)
	{
		this.start = start;
		this.dest = dest;
		
		this.startAnchor = startAnchor;
		this.destAnchor = destAnchor;
		
		this.speed = speed;
		
		this.gameObject = gameObject;
		
		transform = gameObject.transform;
		
		t = 0;
		active = true;

		startCount = startDelay;
		endCount = endDelay;
		
		transform.localPosition = start;
	}
	
	public override void Main()
	{
		// startDelay ticks pass before any movement.
		if(startCount > 0) startCount --;
		else
		{
			t += speed;
			
			// With speed 0.25, t reaches 1.0 on the fourth moving tick and is clamped on the
			// fifth. From then on it holds at dest for endDelay ticks before deactivating.
			if(t > 1) {
				t = 1;
				if(endCount > 0)
				{
					endCount--;
				}
				else
				{
					active = false;
				}
				
				
			}
			
			//moving
			v = CalculateBezierPoint(start,startAnchor,destAnchor,dest,t);
			objPos.x = Mathf.Floor(v.x);
			objPos.y = Mathf.Floor(v.y);
			objPos.z = transform.localPosition.z;
			transform.localPosition = objPos;
		}
	}

	/// <summary>
	/// Bernstein form: at t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125; t = 0 gives p0 and
	/// t = 1 gives p3.
	/// </summary>
	public static Vector3 CalculateBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;
		
		Vector3 p = uuu * p0; //first term
		p += 3 * uu * t * p1; //second term
		p += 3 * u * tt * p2; //third term
		p += ttt * p3; //fourth term
	
		return p;
	}
}
