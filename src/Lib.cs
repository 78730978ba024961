using UnityEngine;

/// <summary>
/// The scene's shared art and objects, set in the inspector on the controller's object.
/// </summary>
public class Lib : MonoBehaviour
{
	public static Lib inst;

	public TransitionCanvas transitionCanvas;
	public Sprite blank;
	public Sprite endless;
	public Sprite[] roomScoreDigitsGold;
	public Sprite[] roomScoreDigitsGoldSmall;
	[Space(4)]
	public Sprite wall;
	public Sprite floor;
	public Sprite grass;
	public Sprite safeFloor;
	public Sprite coin;
	public Sprite checkpoint;
	public Sprite exit;
	public Sprite danger;
	public Sprite debris;
	public Sprite leaf;
	public Sprite[] hero;
	public Sprite[] friend;
	public Sprite[] pig;
	public Sprite[] slime;
	public Sprite[] skeleton;

	public static void Init(Lib lib)
	{
		inst = lib;
	}
}
