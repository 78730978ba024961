/*
 * Plays sprite-frame animations on one SpriteRenderer and advances one frame per Main call. Anim
 * keeps a table of named AnimScene entries. SetScene picks a scene, resets to frame 0, and applies
 * its first sprite and transform. Main then moves forward a frame each tick, and after the last
 * frame it loops, switches to the segue scene or stops. Trans carries a rotation and scale that
 * either overrides the whole animation or applies at chosen frame indices. DelayScene and
 * hideDelay let callers hold back the first visible frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Anim
{
	/// <summary>
	/// Shared by every Anim; Main uses it to destroy the sprite object when a non-looping scene
	/// ends with destroyOnFinish set.
	/// </summary>
	public static GameController gc;
	
	/// <summary>
	/// SetScene does nothing while this is false; Main itself never reads it.
	/// </summary>
	public bool active;
	
	/// <summary>
	/// Index of the next frame Main will show; it equals frames.Length once the last frame has been
	/// drawn.
	/// </summary>
	public int frame;
	public SpriteRenderer renderer;
	public DepthSorter depthSorter;
	public Transform transform;
	public Trans overrideTrans;
	
	public AnimScene scene;
	
	public string name;
	public string tag;
	
	public static Vector3 defaultScale = new Vector3(1f,1f,1f);
	public static Quaternion defaultRotation = Quaternion.identity;
	
	public int sceneDelay;
	public bool destroyOnFinish;
	public bool destroyAnimOnFinish;
	public int hideDelay;
	
	public Dictionary<string,AnimScene> scenes;

	/// <summary>
	/// With no scene table an empty one is created and sceneSet is ignored; otherwise sceneSet, if
	/// given, starts at once.
	/// </summary>
	public Anim( SpriteRenderer renderer, DepthSorter depthSorter = null, Dictionary<string,AnimScene> scenes = null, string sceneSet = null )
	{
		active = true;
		
		this.renderer = renderer;
		this.depthSorter = depthSorter;
		this.scenes = scenes;

		transform = renderer.transform;

		if(scenes == null)
		{
			this.scenes = new Dictionary<string,AnimScene>();
		}
		else if(sceneSet != null)
		{
			SetScene(sceneSet);
		}
	}
	
	
	public void AddScene(string name, AnimScene scene)
	{
		scenes[name] = scene;
	}
	
	
	public void AddNewSceneKey(string newKey, string oldKey)
	{
		// Aliases the same AnimScene object under a second key; a missing oldKey throws
		// KeyNotFoundException.
		scenes[newKey] = scenes[oldKey];
	}
	
	//override trans is a uniform trans applied to the entire animation
	public void SetScene(string name, bool supersede = false, string tag = "", Trans overrideTrans = null)
	{
		// Asking again for the current scene name does nothing unless supersede is set, so
		// repeated calls do not restart the animation.
		if( !active || 
			(!supersede && name == this.name) )
		{
			return;
		}
		
		this.overrideTrans = overrideTrans;
		
		scene = scenes[name];
		this.name = name;
		// An empty tag argument falls back to the scene's own tag.
		if(tag == string.Empty){
			this.tag = scene.tag;
		} else {
			this.tag = tag;
		}

		frame = 0;
		
		// A null sprite leaves whatever sprite the renderer already shows.
		Sprite s = scene.frames[frame];
		
		if(s != null){
			renderer.sprite = s; 
		}

		if(overrideTrans != null)
		{
			transform.localScale = overrideTrans.localScale;
			transform.localRotation = overrideTrans.localRotation;
		}
		else if(scene.transFrames != null)
		{
			// A scene with a per-frame table but no entry for frame 0 leaves scale and rotation as
			// they were; only scenes with no table reset to the defaults.
			if(scene.transFrames.ContainsKey(frame))
			{
				Trans t = scene.transFrames[frame];
				transform.localScale = t.localScale;
				transform.localRotation = t.localRotation;
			}
		}
		else
		{
			transform.localScale = defaultScale;
			transform.localRotation = defaultRotation;
		}
	}
	
	
	public void DelayScene(int delay, string name, bool supersede = false, string tag = "", Trans overrideTrans = null)
	{
		// The scene is set first so frame 0 is ready, then the renderer is blanked and Main skips
		// the next delay ticks before drawing.
		SetScene(name,supersede,tag,overrideTrans);
		renderer.sprite = Lib.inst.blank;
		sceneDelay = delay;
	}
	
	//main
	public void Main()
	{
		if(sceneDelay > 0)
		{
			sceneDelay--;
			return;
		}
		
		// With hideDelay 3, the first two ticks stay transparent and return; the third restores
		// full opacity and draws a frame on that same tick.
		if(hideDelay > 0)
		{
			hideDelay--;
			if(hideDelay == 0)
			{				
				renderer.color = new Color(1f,1f,1f,1f);
			}
			else
			{
				renderer.color = new Color(1f,1f,1f,0f);
				return;	
			}
		}

		// Reached after the last frame has been drawn; a one-frame scene stops here, so its single
		// sprite stays up with no further updates.
		if( frame >= scene.frames.Length)
		{
			//no animation, return
			if(scene.frames.Length <= 1 )
			{
				return;
			}
			
			if(scene.segue != null)//segue
			{
				// The segue scene restarts at frame 0, and the code below draws that frame on this
				// same tick, keeping the current tag and override.
				SetScene(scene.segue, false, tag, overrideTrans);	
			}
			else if(scene.loop)//loop
			{
				frame = 0;
			}
			else//no loop
			{
				if(destroyOnFinish)
				{
					gc.DestroySpriteObj(renderer,depthSorter);
					active = false;
				}
				else if(destroyAnimOnFinish)
				{
					active = false;
				}
				// Returns without advancing, so frame stays at Length and this branch repeats on
				// every later tick.
				return;
			}
		}
		
		Sprite s = scene.frames[frame];
		
		if(s != null){
			renderer.sprite = s; 
		}
		
		// Unlike SetScene, a frame with no transFrames entry leaves the transform unchanged rather
		// than resetting it.
		if(overrideTrans != null)
		{
			transform.localScale = overrideTrans.localScale;
			transform.localRotation = overrideTrans.localRotation;
		}
		else if(scene.transFrames != null && scene.transFrames.ContainsKey(frame))
		{
			Trans t = scene.transFrames[frame];
			transform.localScale = t.localScale;
			transform.localRotation = t.localRotation;
		}

		
		frame += 1;
	}
}

/// <summary>
/// Rotation and scale pair; the parameterless form gives identity rotation with unit scale.
/// </summary>
public class Trans
{
	public Quaternion localRotation;
	public Vector3 localScale;
	
	public Trans(Quaternion q, Vector3 v)
	{
		localRotation = q;
		localScale = v;
	}
	
	public Trans():this(Quaternion.identity,new Vector3(1f,1f,1f) )
	{	}
		
}

/// <summary>
/// transFrames maps frame indices to the transform applied when that frame is shown; segue names
/// the scene played after the last frame and is checked before loop.
/// </summary>
public class AnimScene
{
	public Sprite[] frames;
	
	public bool loop;
	public string segue;
	
	public string tag;
	
	public Dictionary<int,Trans> transFrames; 
	
	public AnimScene(Sprite[] frames, bool loop = true, Dictionary<int,Trans> transFrames = null, string segue = null, string tag = "")
	{
		this.frames = frames;
		this.loop = loop;
		this.transFrames = transFrames;
		this.segue = segue;
		
		this.tag = tag;
	}
	
	/// <summary>
	/// The list and single-sprite forms only wrap their input in an array for the main constructor.
	/// </summary>
	public AnimScene(List<Sprite> frames, bool loop = true, Dictionary<int,Trans> transFrames = null, string segue = null, 
		string tag = "")
		:this(frames.ToArray(),loop,transFrames, segue, tag)
	{	}
	
	//single frame
	public AnimScene(Sprite frame, bool loop = true, Dictionary<int,Trans> transFrames = null, string segue = null, 
		string tag = "")
		: this(new Sprite[]{frame}, loop, transFrames, segue, tag)
	{	}

}
