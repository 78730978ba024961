/*
 * Lifts a sprite, with a balloon drawn BALLOON_GAP units above it, in two eased phases, one step
 * per Main call. HOVER rises 16 units over 30 ticks with a back-out ease. BYE then switches the
 * carried sprite's animation to liftScene and rises 100 more units over 18 ticks while both
 * renderers fade out. After that the effect goes inactive. Kill stops both animations and destroys
 * both sprite objects.
 */
using UnityEngine;

public class BalloonGfx : Gfx
{
	public SpriteRenderer balloonRenderer;
	public DepthSorter balloonDs;
	
	public Anim anim;
	public Anim balloonAnim;
	public float startZPos;

	public Vector3 floor;
	public Vector3 start;
	public Vector3 current;
	public Vector3 dest;
	public float t;
	public float steps;
	public float alpha;
	
	public const float BALLOON_GAP = 28;
	
	public delegate double Ease(double t, double b, double c, double d);
	public Ease ease;
	
	public string liftScene;
	
	public enum State{HOVER,BYE};
	public State state;

	public BalloonGfx(SpriteRenderer renderer, SpriteRenderer balloonRenderer, DepthSorter ds, DepthSorter balloonDs , 
		Anim anim, Anim balloonAnim, string liftScene ) : base(renderer)
	{
		killMethod = Gfx.KillMethod.NONE;

		this.ds = ds;

		this.balloonDs = balloonDs;
		this.balloonRenderer = balloonRenderer;

		this.anim = anim;
		this.balloonAnim = balloonAnim;
		
		this.liftScene = liftScene;
		
		// Both depth sorters are locked, and Main sets their zPos directly.
		ds.lockCol = balloonDs.lockCol = true;
		
		startZPos = ds.zPos;
		
		start = current = v = transform.localPosition;
		
		dest = start + new Vector3(0,16);
		
		ease = Easing.BackEaseOut;
		
		t = 0;
		steps = 30;
		
		state = State.HOVER;
		active = true;
	}
	
	public override void Main()
	{
		t++;
		
		v.y = (float)ease(t,current.y, dest.y - current.y, steps);
		// Called as ease(time, start, change, duration), this fades alpha from 1 toward 0; it is
		// applied only during BYE.
		alpha = (float)ease(t,1, -1, steps);
		
		if(t < steps)
		{
			objPos.x = Mathf.Round(v.x) + Tile.PIX_FIX.x;
			objPos.y = Mathf.Round(v.y) + Tile.PIX_FIX.y;
			objPos.z = v.z;

			transform.localPosition = objPos;//offset
			balloonRenderer.transform.localPosition = objPos  + new Vector3(0,BALLOON_GAP);

			// The carried sprite's depth follows its rise from the start height, while the balloon
			// keeps a fixed depth BALLOON_GAP above the start.
			ds.zPos = startZPos + (objPos.y - start.y);
			balloonDs.zPos = startZPos + BALLOON_GAP;
			
			if(state == State.BYE)
			{
				Color c = new Color(1,1,1,alpha);
				balloonRenderer.color = renderer.color = c;
			}
		}
		else
		{
			// On the tick where t reaches steps nothing moves; the next phase starts from the
			// previous destination.
			if(state == State.HOVER)
			{
				current = dest;
				dest += new Vector3(0,100);
				
				ease = Easing.QuintEaseIn;
				t=0;
				steps = 18;
				
				state = State.BYE;
				anim.SetScene(liftScene);
			}
			else
			{
				active = false;
			}
		}
	}
	
	public override void Kill ( bool pool = true )
	{
		active = false;

		anim.active = false;
		balloonAnim.active = false;
		
		Gfx.gc.DestroySpriteObj(renderer,ds);
		Gfx.gc.DestroySpriteObj(balloonRenderer,balloonDs);
	}
}
