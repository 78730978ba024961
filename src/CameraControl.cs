/*
 * Drives the game camera in world units. Each instance eases toward a target, plays queued look-at
 * events first, and adds a decaying shake on top. Static Init must run before the layout helpers.
 * It sets the orthographic size so pixels per unit come out whole where possible, and it fills
 * corners, WIDTH, HEIGHT and their halves, which the tuck and fit helpers read. Look-at requests
 * are also counted per target list in lookAtRegister, so callers can ask whether a set of tiles
 * has already been shown.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class CameraControl {

	/// <summary>
	/// Only x is read here; SetCameraOrthographic fits half of it across half the screen width.
	/// </summary>
	public static Vector2 ROOT_SIZE = new Vector2(160, 284);
    /// <summary>
    /// real is the smoothed position before shaking; target is where it eases toward.
    /// </summary>
    public Vector3 real;
    public Vector3 target;

    public bool lockX;
    public bool lockY;

    /// <summary>
    /// Current shake displacement per axis; shakeDirX and shakeDirY hold the sign each shake
    /// started with, which UpdateShakes uses to decide when to shrink it.
    /// </summary>
    private Vector3 shakeOffset;
    private int shakeDirX;
    private int shakeDirY;

    /// <summary>
    /// Events run one at a time from the head; while any remain, Main does not move the camera
    /// itself.
    /// </summary>
    public Queue<LookAtEvent> lookAts;

    public Camera cam;

    public const float ORTHOGRAPHIC_DEFAULT = 142;


    public const float DAMPING = 0.96f;
    public const float INTERPOLATION = 0.18f;

    private static bool initialised = false;

    private static float ratioCoef;

    public static Dictionary<Corner,Vector2> corners;

    public static float WIDTH;
    public static float HEIGHT;
    public static float HALF_WIDTH;
    public static float HALF_HEIGHT;
    public static float pixelRatio;

    //the number of lookAtEvents (from lookAts) that share off camera locations
    public static Dictionary< string,int> lookAtRegister;

    public CameraControl( Camera cam, bool lockX , bool lockY )
    {
    	this.cam = cam;
    	
    	this.lockX = lockX;
    	this.lockY = lockY;
    	
    	lookAts = new Queue<LookAtEvent>();
    }

    /// <summary>
    /// Repeat calls only recompute the orthographic size; corners, sizes and lookAtRegister keep
    /// their first values.
    /// </summary>
    public static void Init()
    {
    	if(initialised)
    	{	
		    SetCameraOrthographic();
    		return;
    	}
    
    	initialised = true;

		//setting orthographicSize to closest integer amount
    	SetCameraOrthographic();
    	
    	corners = new Dictionary<Corner,Vector2>();
    	// x is the half-height times the screen aspect and y is the half-height. With size 142 on
    	// a 640x1136 screen, TR is (80, 142), giving WIDTH 160 and HEIGHT 284.
    	corners.Add(Corner.TR, new Vector2(  Camera.main.orthographicSize * Screen.width / Screen.height, Camera.main.orthographicSize));
    	corners.Add(Corner.TL, new Vector2( -Camera.main.orthographicSize * Screen.width / Screen.height, Camera.main.orthographicSize));
    	corners.Add(Corner.BR, new Vector2(  Camera.main.orthographicSize * Screen.width / Screen.height, -Camera.main.orthographicSize));
    	corners.Add(Corner.BL, new Vector2( -Camera.main.orthographicSize * Screen.width / Screen.height, -Camera.main.orthographicSize));

        WIDTH = (corners[Corner.TR] - corners[Corner.TL]).x;
        HEIGHT = (corners[Corner.TR] - corners[Corner.BR]).y; 
        
        HALF_WIDTH = WIDTH * 0.5f;
        HALF_HEIGHT = HEIGHT * 0.5f;
        
        lookAtRegister = new Dictionary<string,int>();
    	
        Debug.Log("init : " + WIDTH +" "+HEIGHT +" " + InitGame.platform);
    }
    
    /// <summary>
    /// exactSize is the half-height that makes ROOT_SIZE.x units span the screen width. It is
    /// snapped to a whole pixel ratio only when the ratio is less than half a pixel above a whole
    /// number and that number divides the screen height into a whole count of units.
    /// </summary>
    public static void SetCameraOrthographic()
    {
		//get camera size in pixels
		float halfRootWidth = ROOT_SIZE.x/2;
		float aspect = (float)Screen.width/Screen.height;
		float exactSize = halfRootWidth/aspect;
		
		float halfScreenHeight = Screen.height/2f;
		float ratio = halfScreenHeight / exactSize;
		
		float orthSize = exactSize;
		// wholeRatio is the whole pixels per unit just below the exact ratio.
		float wholeRatio = Mathf.Floor(halfScreenHeight / orthSize);
		
		// On 640x1136, ratio and wholeRatio are both 4, units is 284, and orthSize becomes 568 / 4
		// = 142. On 1080x1920, ratio is 6.75, the test fails, and the exact 142.22 is kept at 6.75
		// pixels per unit.
		if(ratio - wholeRatio < 0.5f)
		{
			float units = halfScreenHeight * 2 / wholeRatio;
			
			if(units == Mathf.Floor(units))
			{
				orthSize = halfScreenHeight/wholeRatio;
			}
		}
		
		Camera.main.orthographicSize = orthSize;
		pixelRatio = halfScreenHeight / orthSize;
    }

    public void setTarget(Vector3 v)
    {
        target = v;
    }

    public void SkipPan()
    {
        // Jumps straight to target, dropping any easing in progress; shake is not applied here.
        real = target;
        cam.transform.localPosition = new Vector3(Mathf.RoundToInt(real.x), Mathf.RoundToInt(real.y), cam.transform.localPosition.z);
    }

    //update main
    public void Main()
    {
    	//stop camera panning
        if( lookAts.Count > 0 )
        {
            // A finished event is removed on one tick, and the next event starts on the following
            // tick.
            LookAtEvent lk = lookAts.Peek();
            
            if(lk.active)
            {
                lk.Main();
            }
            else
            {
                lookAts.Dequeue();
            }
        }
        else
        {
            Vector3 d = target - real;
            // Moves 18% of the remaining gap per tick, so a 100-unit gap becomes 82, then about
            // 67, nearing the target without reaching it exactly.
            Vector3 velocity = d * INTERPOLATION;
            
            real += velocity;

            Vector3 v = real + shakeOffset;

            cam.transform.localPosition = new Vector3( Mathf.Floor(v.x), Mathf.Floor(v.y), 
                cam.transform.localPosition.z );
        }

        // Shakes keep decaying even while a look-at event holds the camera.
        UpdateShakes();
    }
    
    /// <summary>
    /// Applies shake around the current position without easing toward target, rounding rather than
    /// flooring.
    /// </summary>
    public void MainJustShakes()
    {   
		Vector3 v = real + shakeOffset;
		cam.transform.localPosition = new Vector3( Mathf.Round(v.x), Mathf.Round(v.y), cam.transform.localPosition.z );
    
        UpdateShakes();
    }

    /* shake update */
    
    public void Shake(int x, int y)
    {
        // A new shake replaces an axis only if it is stronger than what remains, so a weaker one
        // cannot cut a bigger one short.
        if(Mathf.Abs(x) > Mathf.Abs(shakeOffset.x))
        {
            shakeOffset.x = x;
            
            shakeDirX = x > 0 ? 1:-1;
        }
        if(Mathf.Abs(y) > Mathf.Abs(shakeOffset.y))
        {
            shakeOffset.y = y;
            
            shakeDirY = y > 0 ? 1:-1;
        }
    }
    
    public void ShakeDir( Tile.Dir dir, int strength)
    {
        switch (dir)
        {
            // NONE shakes like UP; any other direction adds no shake.
            case Tile.Dir.NONE: case Tile.Dir.UP:
                Shake(0,-strength);
                break;
            case Tile.Dir.RIGHT:
                Shake(strength,0);
                break;
            case Tile.Dir.DOWN:
                Shake(0,strength);
                break;
            case Tile.Dir.LEFT:
                Shake(-strength,0);
                break;
        }
    }
    
    public void ShakeDist( Pos a, Pos b, int distMax, int strength)
    {
        // Vertical only; the scaled strength is truncated toward zero by the int cast.
        Shake( 0, (int)(a.DistToModifier(b,distMax) * strength));
    }

    /// <summary>
    /// Each tick flips the offset's sign, and whenever that lands it on its starting side, it steps
    /// one unit toward zero. For example, Shake(0,3) gives -3, 2, -2, 1, -1, 0 over six ticks.
    /// </summary>
    public void UpdateShakes()
    {
        if (shakeOffset.y != 0)
        {
        
            shakeOffset.y = -shakeOffset.y;
            if(shakeDirY == 1 && shakeOffset.y > 0)
            {
                shakeOffset.y--;
            }
            if(shakeDirY == -1 && shakeOffset.y < 0)
            {
                shakeOffset.y++;
            }
        }
        if (shakeOffset.x != 0)
        {
            shakeOffset.x = -shakeOffset.x;
            if(shakeDirX == 1 && shakeOffset.x > 0)
            {
                shakeOffset.x--;
            }
            if(shakeDirX == -1 && shakeOffset.x < 0)
            {
                shakeOffset.x++;
            }
        }

    }

    /* look at other stuff */

    public void LookAt( List<Tile> targets, System.Action action)
    {
        // The key is the tiles' ToString values joined in list order, so the same tiles in another
        // order are counted separately.
        string s = LookAtString(targets);
        
        if(!lookAtRegister.ContainsKey(s) ){
            lookAtRegister[s] = 1;
        } else {
            lookAtRegister[s]++;
        }
        
        lookAts.Enqueue(new LookAtEvent(this, targets, action) );
    }
    
    /// <summary>
    /// True once LookAt has been called with this exact target list at least thresh times; an
    /// unknown list counts as 0.
    /// </summary>
    public bool LookedAt(List<Tile> targets, int thresh = 2)
    {
        int i = 0;
        lookAtRegister.TryGetValue(LookAtString(targets), out i);
        return (i >= thresh);
    }
    
    public string LookAtString(List<Tile> targets)
    {
        string s = string.Empty;
        targets.ForEach(t => s += t.ToString() );
        return s;
    }
    
    /// <summary>
    /// Insets the image by half its scaled size plus offset. With HALF_WIDTH 80, a 20-wide image at
    /// scale 1 and offset 5, TR gives x = 80 - 15 = 65.
    /// </summary>
    public static void TuckToCorner(Image item, Corner c, float offset = 5)
    {
        float xScale = item.rectTransform.localScale.x;
        float yScale = item.rectTransform.localScale.y;
        
        switch (c)
        {
            case Corner.TR:
                item.transform.localPosition = new Vector3(HALF_WIDTH - ( item.rectTransform.sizeDelta.x * xScale * 0.5f + offset ),
                    HALF_HEIGHT - (item.rectTransform.sizeDelta.y * yScale * 0.5f + offset),
                    item.transform.localPosition.z);
                break;
            case Corner.TL:
                item.transform.localPosition = new Vector3(-HALF_WIDTH  + ( item.rectTransform.sizeDelta.x *xScale* 0.5f + offset ),
                    HALF_HEIGHT - (item.rectTransform.sizeDelta.y *yScale* 0.5f + offset),
                    item.transform.localPosition.z);
                break;
            case Corner.BR:
                item.transform.localPosition = new Vector3(HALF_WIDTH - ( item.rectTransform.sizeDelta.x * xScale * 0.5f + offset), 
                    -HALF_HEIGHT + (item.rectTransform.sizeDelta.y * yScale* 0.5f +offset),
                    item.transform.localPosition.z);
                break;
            case Corner.BL:
                item.transform.localPosition = new Vector3(-HALF_WIDTH + ( item.rectTransform.sizeDelta.x * xScale*  0.5f + offset), 
                    -HALF_HEIGHT + (item.rectTransform.sizeDelta.y * yScale * 0.5f + offset),
                    item.transform.localPosition.z);
                break;
        }
    }
    
    /// <summary>
    /// Ignores the object's size and insets its position by offset from both edges.
    /// </summary>
    public static void TuckToCorner(GameObject item, Corner c, float offset = 5)
    {

        switch (c)
        {
            case Corner.TR:
                item.transform.localPosition = new Vector3(HALF_WIDTH - offset,
                    HALF_HEIGHT -offset,
                    item.transform.localPosition.z);
                break;
            case Corner.TL:
                item.transform.localPosition = new Vector3(-HALF_WIDTH + offset,
                    HALF_HEIGHT -offset,
                    item.transform.localPosition.z);
                break;
            case Corner.BR:
                item.transform.localPosition = new Vector3( HALF_WIDTH - offset,
                    -HALF_HEIGHT + offset,
                    item.transform.localPosition.z);
                break;
            case Corner.BL:
                item.transform.localPosition = new Vector3(-HALF_WIDTH + offset,
                    -HALF_HEIGHT + offset,
                    item.transform.localPosition.z);
                break;
        }
    }


    /// <summary>
    /// Centres the image on the other axis; unlike TuckToCorner, it uses sizeDelta without the
    /// localScale factor.
    /// </summary>
    public static void TuckToEdge(Image item, Edge e, float offset = 5)
    {
        switch (e)
        {
            case Edge.T:
                item.transform.localPosition = new Vector3(0,
                    HALF_HEIGHT - (item.rectTransform.sizeDelta.y*0.5f + offset),
                    item.transform.localPosition.z);
                break;
            case Edge.R:
                item.transform.localPosition = new Vector3( HALF_WIDTH - (item.rectTransform.sizeDelta.x*0.5f + offset),
                    0,
                    item.transform.localPosition.z);
                break;
            case Edge.B:
                item.transform.localPosition = new Vector3(0  ,
                    -HALF_HEIGHT + (item.rectTransform.sizeDelta.y*0.5f + offset),
                    item.transform.localPosition.z);
                break;
            case Edge.L:
                item.transform.localPosition = new Vector3(-HALF_WIDTH + (item.rectTransform.sizeDelta.x*0.5f + offset),
                    0,
                    item.transform.localPosition.z);
                break;
        }
    }
    
    public static void TuckToEdge(GameObject item, Edge e, float offset = 5)
    {

        switch (e)
        {
            case Edge.T:
                item.transform.localPosition = new Vector3(0,
                    HALF_HEIGHT - offset,
                    item.transform.localPosition.z);
                break;
            case Edge.R:
                item.transform.localPosition = new Vector3( HALF_WIDTH - offset,
                    0,
                    item.transform.localPosition.z);
                break;
            case Edge.B:
                item.transform.localPosition = new Vector3(0,
                    -HALF_HEIGHT + offset,
                    item.transform.localPosition.z);
                break;
            case Edge.L:
                item.transform.localPosition = new Vector3(-HALF_WIDTH + offset,
                    0,
                    item.transform.localPosition.z);
                break;
        }
    }

    public static void FitCameraSize(Image target, float padding = 0)
    {
        target.rectTransform.sizeDelta = new Vector2(WIDTH + padding, HEIGHT + padding);
    }
    
    public static void FitCameraSize(GameObject target,float padding = 0)
    {
        target.GetComponent<RectTransform>().sizeDelta = new Vector2(WIDTH + padding, HEIGHT + padding);
    }
    
    /// <summary>
    /// The scale is the target size over the sprite's full bounds size, so a sprite 32 units wide
    /// with WIDTH 160 gets an x scale of 5; z scale becomes 0.
    /// </summary>
    public static void FitCameraSize(SpriteRenderer r, float padding = 0)
    {
        float fX = 1/(r.sprite.bounds.extents.x *2);
        fX *= (WIDTH + padding);
        
        float fY = 1/(r.sprite.bounds.extents.y *2);
        fY *= (HEIGHT + padding);
        
        r.transform.localScale = new Vector3(fX,fY);
    }
    
    public enum Corner { TR, TL, BR, BL };
    public enum Edge { T, R, B, L };

}
