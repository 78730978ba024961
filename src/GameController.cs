/*
 * Runs a turn-based grid game from Unity's per-frame Update, where a state machine lets the player
 * and allies act for a few frames, then the enemies, and handles the death, win and continue
 * flows. Static HideInt fields hold the run's score and coins and the best scores, which are saved
 * to PlayerPrefs and outlive each NewGame. NewGame rebuilds the scene anchors, map and camera and
 * resets per-run counters, while AssignInst hands this instance to other classes' static gc
 * fields. Sprite objects are reused through a shared stack pool, and visual effects live in gfxs,
 * which UpdateGfx steps and prunes each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameController : MonoBehaviour {
	public static bool debugging = false;
	public static bool editor = true;
	/// <summary>
	/// Zero-based level index: NewGame shows it plus one as the level number and starts the
	/// tutorial only when it is 0.
	/// </summary>
	public static int selectedLevelN = -1;

	/// <summary>
	/// Number of Update calls with no mouse movement before UpdateMouseHide hides the cursor.
	/// </summary>
	public const int MOUSE_HIDE_DELAY = 30;

	public const string GAME_URL = "http://www.ralnozo.com";
	public static Vector2 DEFAULT_SIZE = new Vector2 (160, 284);

	/// <summary>
	/// Normal cycle is IDLE, PLAYER_TURN, CHANGE_OVER, ENEMY_TURN, then IDLE again. DEATH_PAUSE is
	/// put in when the player is inactive after its turn. Loop only reads CHECKPOINT and WIN after
	/// the player turn, and has no case for DESTROY or CONTINUE_PROMPT, so in those states the
	/// logic waits for an outside call.
	/// </summary>
	public enum State : int {
		IDLE, // Only state with player input
		PLAYER_TURN,
		CHANGE_OVER,
		ENEMY_TURN,
		DEATH_PAUSE,
		WIN,
		CHECKPOINT,
		DESTROY,
		LOOK_AT,
		CONTINUE_PROMPT
	};
	[HideInInspector]
	public State state;

	public Camera cam;
	public UnityEngine.UI.Text debugInfo;
	public ScoreUI roomScoreUI;
	public ScoreUI coinScoreUI;
	public GameObject popUpHolder;
	public GameUI gameUI;
	public GameObject debugCanvas;
	[Space(4)]
	public bool testEndlessMode = false;
	public bool godHand = false;

	[HideInInspector]
	public int width;
	[HideInInspector]
	public int height;

	public static GameController inst;

	int mouseHideCount;

	[HideInInspector]
	public Map map;

	[HideInInspector]
	public Player player;

	/// <summary>
	/// Counts Loop calls, including frames where the game is paused.
	/// </summary>
	[HideInInspector]
	public int frameCount;
	[HideInInspector]
	public bool paused;
	[HideInInspector]
	public BackgroundGfx backGfx;

	int stutterCount;
	State prevState;

	[HideInInspector]
	public GameObject anchor;
	[HideInInspector]
	public GameObject fxAnchor;
	[HideInInspector]
	public GameObject backAnchor;
	[HideInInspector]
	public GameObject overlayAnchor;
	[HideInInspector]
	public GameObject poolAnchor;
	/// <summary>
	/// Countdown in frames for the win transition (WIN_DELAY) and the player-out handling
	/// (DEATH_DELAY).
	/// </summary>
	[HideInInspector]
	public int endCount;
	/// <summary>
	/// Frames left in the current phase: 3 for each turn phase, DEATH_PAUSE_DELAY for the death
	/// pause.
	/// </summary>
	[HideInInspector]
	public int moveCount;
	[HideInInspector]
	public int turnCount;
	/// <summary>
	/// Starts at 1 and goes up after the player phase and again after the enemy phase, so each
	/// half-turn stamps a distinct number into actors' actionTaken.
	/// </summary>
	[HideInInspector]
	public int actionCount;
	[HideInInspector]
	public CameraControl camControl;
	[HideInInspector]
	public List<Gfx> gfxs;

	/// <summary>
	/// Frames to keep the level number fully shown before UpdateFadeLevelNumber starts fading it.
	/// </summary>
	int fadeLevelNumberCount;

	// Global properties and facility for clobbering multiple settings
	private static HideInt _coins;
	public static HideInt coinsBest;
	private static HideInt _roomScore;
	public static HideInt roomBest;
	public static HideInt roomPaidBest;
	public static HideInt totalCoins;
	private static HideInt _continueCost;

	public static TextAsset selectedLevel;
	public static bool newHighScore;
	public static bool paidGame;

	static Mode _mode;
	public enum Mode : int {
		TUTORIAL,
		ENDLESS
	};

	static HideInt _revivalCount;
	/// <summary>
	/// Only an increase is added to totalCoins. Going from 3 to 5 adds 2 and saves the total, while
	/// NewGame's reset to 0 leaves the total untouched. RICH is unlocked on every set at 10 or
	/// more, and coinsBest is saved whenever beaten.
	/// </summary>
	public static HideInt coins {
		set { if (value > _coins.n) {
				int diff = value - _coins.n;
				totalCoins.n += diff;
				PlayerPrefs.SetInt ("totalCoins", totalCoins.n);
			}
			_coins.n = value;
			if (_coins.n >= 10) {
				Achievements.Unlock (Achievements.ID.RICH);
			}
			if (value > coinsBest.n) {
				coinsBest.n = value;
				PlayerPrefs.SetInt ("coinsBest", coinsBest.n);
			}
		}
		get { return _coins.n; }
	}
	/// <summary>
	/// The best that gets updated depends on paidGame at the time of the set, so scores after a
	/// purchase or continue count only toward roomPaidBest.
	/// </summary>
	public static int roomScore {
		set { _roomScore.n = value;
			if (paidGame) {
				if (value > roomPaidBest.n) {
					roomPaidBest.n = value;
					PlayerPrefs.SetInt ("roomPaidBest", value);
				}
			}
			else {
				if (value > roomBest.n) {
					roomBest.n = value;
					PlayerPrefs.SetInt ("roomBest", value);
				}
			}
		}
		get { return _roomScore.n; }
	}
	public static int continueCost {
		set { _continueCost.n = value; }
		get { return _continueCost.n; }
	}
	public static int revivalCount {
		set { _revivalCount.n = value; }
		get { return _revivalCount.n; }
	}


	/// <summary>
	/// Spends only when the saved total covers the cost, and returns false with no side effects
	/// otherwise. A success marks the run as paid, which routes later room scores to roomPaidBest
	/// and makes UpdateScoreText switch to gold digits.
	/// </summary>
	public static bool BuyWithGold(int cost) {
		if (totalCoins.n >= cost) {
			totalCoins.n -= cost;
			paidGame = true;
			SoundManager.PlaySound ("buy");
			PlayerPrefs.SetInt ("totalCoins", totalCoins.n);
			PlayerPrefs.Save ();
			if (GameController.inst != null) {
				GameController.inst.UpdateScoreText ();
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// The setter saves the enum's name as a string, for example "ENDLESS", under
	/// previousModeSelected.
	/// </summary>
	public static Mode mode {
		get { return _mode; }
		set { _mode = value;
			PlayerPrefs.SetString ("previousModeSelected", value + "");
		}
	}

	/// <summary>
	/// Clears Tile.map and Room.map so no class keeps a map from an earlier scene. OnDestroy calls
	/// this with null to drop every static reference to the destroyed controller.
	/// </summary>
	public static void AssignInst(GameController target) {
		inst = target;
		Gfx.gc = target; Tile.gc = target; Map.gc = target; PopUp.gc = target; LevelButton.gc = target;
		Room.gc = target; Anim.gc = target; GameUI.gc = target; Closet.gc = target;
		Tile.map = null; Room.map = null;
	}
	void OnDestroy() { AssignInst (null); Tile.map = null; }

	/// <summary>
	/// Resets the per-run values to 0, loads the saved bests and the coin total, and clamps a
	/// negative stored total to 0. updateCount is only raised to VERSION_UPDATE_COUNT, never
	/// lowered.
	/// </summary>
	public static void InitScores () {
		_coins = new HideInt (0);
		_roomScore = new HideInt (0);
		_continueCost = new HideInt (0);
		_revivalCount = new HideInt (0);
		if (VERSION_UPDATE_COUNT > PlayerPrefs.GetInt ("updateCount", 0)) {
			PlayerPrefs.SetInt ("updateCount", VERSION_UPDATE_COUNT);
		}
		coinsBest = new HideInt(PlayerPrefs.GetInt ("coinsBest", 0));
		roomBest = new HideInt(PlayerPrefs.GetInt ("roomBest", 0));
		roomPaidBest = new HideInt(PlayerPrefs.GetInt ("roomPaidBest", 0));
		totalCoins = new HideInt (PlayerPrefs.GetInt("totalCoins", 0));
		if (totalCoins.n < 0) { totalCoins.n = 0; }
	}

	/// <summary>
	/// Lib is set up before AssignInst and NewGame because NewGame reads Lib.inst for the endless
	/// level image.
	/// </summary>
	void Start () {
		Lib lib = this.GetComponent<Lib>();
		Lib.Init (lib);
		InitGame.Go (Lib.inst.transitionCanvas);
		AssignInst (this);
		mouseHideCount = MOUSE_HIDE_DELAY;

		// Read level data and create objects stored in maps
		NewGame();
	}

	/// <summary>
	/// Tears down the previous run's objects and builds a new one. It is also the callback that
	/// TryAgain, Win and QuitGame pass to the transitions.
	/// </summary>
	public void NewGame() {
		Debug.Log ("new game");
		AdsManager.instance.LoadAd ();
		// Clear any existing data, just to be safe
		Destroy (fxAnchor); Destroy (poolAnchor);
		Destroy (anchor); Destroy (backAnchor); Destroy (overlayAnchor);
		// Clear the sprite pool
		spritePool.Clear ();

		// Attach appendages
		backAnchor = new GameObject("backAnchor");
		poolAnchor = new GameObject ("pool");
		anchor = new GameObject ("anchor");
		overlayAnchor = new GameObject ("overlayAnchor");
		fxAnchor = new GameObject ("fx");
		// Background and overlay anchors ride on the camera, while level objects and the pool sit
		// under the controller. fxAnchor sits under the level anchor at z -0.5.
		backAnchor.transform.SetParent (cam.transform, false); backAnchor.transform.localPosition = new Vector3();
		overlayAnchor.transform.SetParent (cam.transform, false); overlayAnchor.transform.localPosition = new Vector3();
		poolAnchor.transform.SetParent (transform);
		anchor.transform.SetParent (transform);
		fxAnchor.transform.SetParent (anchor.transform);
		fxAnchor.transform.localPosition += new Vector3 (0, 0, -0.5f);
		// Init lists and vars
		gfxs = new List<Gfx> ();
		coins = 0;
		roomScore = 0;
		frameCount = 0;
		turnCount = 0;
		// Starts at 1 so no actor's actionTaken matches a fresh run's first action number by
		// default.
		actionCount = 1;
		spriteCount = 0;
		revivalCount = 0;
		paidGame = false;
		AdsManager.watchedIncentivizedAd = false;
		continueCost = CONTINUE_COST;
		paused = false;
		UpdateScoreText ();
		// Achievements by the session (a single level)
		Achievements.InitSession (new string[]{ Achievements.ENEMIES, Achievements.COINS,
			Achievements.SLIMES, Achievements.SKULLS, Achievements.PIGS});

		destructLog = new Dictionary<string, bool> ();
		backGfx = new BackgroundGfx ();
		// The camera lines below call player.ToCam(), so player must be set by the time the map
		// has been built.
		map = new Map (selectedLevel, mode == Mode.ENDLESS);
		camControl = new CameraControl (cam, map.lockX, map.lockY);

		// Snaps the camera to the stored start point and then targets the player, so any gap
		// between the two is panned across.
		camControl.setTarget (Map.camStart);
		camControl.SkipPan ();
		camControl.setTarget (player.ToCam());

		state = State.IDLE;
		if (!Map.procedural) {
			switch(mode) {
			case Mode.TUTORIAL:
				roomScoreUI.visible = false;
				coinScoreUI.visible = false;
				gameUI.levelNumber.value = (selectedLevelN + 1);
				if (GameUI.showTutorial && selectedLevelN == 0) {
					gameUI.InitTutorial ();
				}
				break;
			}
		} else {
			gameUI.levelNumber.SetImage (Lib.inst.endless);
			// The first endless run caches the normal digit sprites, and later runs restore them,
			// because UpdateScoreText swaps in gold digits for paid games.
			if (roomScoreDigits == null) {
				roomScoreDigits = roomScoreUI.sprites;
				roomScoreDigitsSmall = roomScoreUI.smallSprites;
			} else {
				roomScoreUI.sprites = roomScoreDigits;
				roomScoreUI.smallSprites = roomScoreDigitsSmall;
				roomScoreUI.UpdateDigits ();
			}
		}
		gameUI.levelNumber.alpha = 1;
		// The level number shows only on first play without the tutorial; when shown it holds for
		// FADE_LEVEL_NUMBER_DELAY frames before fading.
		gameUI.levelNumber.visible = (Map.firstPlay && !GameUI.showTutorial);
		fadeLevelNumberCount = (gameUI.levelNumber.visible) ? FADE_LEVEL_NUMBER_DELAY : 0;
		Map.firstPlay = false;
		debugInfo.enabled = false;
	}

	private Sprite[] roomScoreDigits;
	private Sprite[] roomScoreDigitsSmall;

	/// <summary>
	/// R and P/Escape return before Loop, so that frame does no game logic. While paused, P/Escape
	/// resumes only if a popup is open, closing it first.
	/// </summary>
	void Update () {
		UpdateMouseHide ();
		if (Input.GetKeyDown (KeyCode.R)) {
			Reset ();
			return;
		}
		else if (Input.GetKeyDown (KeyCode.P) || Input.GetKeyDown (KeyCode.Escape)) {
			if (!paused) { PauseGame (); } else {
				if (PopUp.activePopUp != null && PopUp.activePopUp.state == PopUp.State.OPEN) {
					PopUp.activePopUp.Close ();
					UnPauseGame ();
				}
			}
			return;
		}

		Loop ();
		// When the last step of a turn phase remains (moveCount 1) and the player's key repeat is
		// above 7, a second Loop finishes the phase in the same frame.
		if (state == State.PLAYER_TURN || state == State.ENEMY_TURN) { // HACK
			if (moveCount == 1 && player.keyRepeat > 7) { Loop (); }
		}
		if (gameUI.levelNumber.visible) {
			UpdateFadeLevelNumber ();
		}
	}

	private void Loop () {
		// While the camera has look-at targets, only visuals and the camera advance and the turn
		// logic is frozen.
		if (camControl.lookAts.Count > 0) {
			UpdateGfx();
		} else if (!paused) {
			if (player == null) { NewGame (); return; }
			// Hack to avoid buttons interfering with other controls
			if (player.active && PopUp.activePopUp == null) { player.LoadInput(); }

			switch(state) {
			case State.LOOK_AT:
				break;
			case State.IDLE: // Wait for player decision
				if (player.active) {
					// State Logic
					if (player.input != 0 && !player.Stupid ()) {
						player.BeginTurn ();
						state = State.PLAYER_TURN;
						moveCount = 3;
						if (GameUI.showTutorial) {
							gameUI.KillTutorial ();
						}
						if (player.state != Actor.State.NOPE) {
							// Allies are sorted by actorSort around the player's position and
							// walked from the back, so RemoveAt on inactive ones never shifts an
							// index still to be visited.
							map.FillWalkDist (map.playerTargets, Tile.Prop.FRIEND);
							Actor.ActorSorter.target = player.pos;
							map.playerActors.Sort (map.actorSort);
							for (int n = map.playerActors.Count - 1; n > -1; n--) {
								Actor actor = map.playerActors [n];
								if (actor.active) {
									actor.BeginTurn ();
									if (actor.state != Actor.State.NOPE && actor.state != Actor.State.IDLE) {
										// Only allies that chose an action, not NOPE or IDLE, are
										// stamped with this action number.
										actor.actionTaken = actionCount;
									}
								} else {
									map.playerActors.RemoveAt (n);
								}
							}
						}
					}
					// Debug aid: with godHand set, a click explodes a bomb on the tile under the
					// mouse.
					if (godHand && Input.GetMouseButtonDown(0)) {
						Pos mouseTile = Tile.TileAtVector3(SwipePlate.MapMouse(map));
						Bomb.Explode(mouseTile, mouseTile);
					}
				}
				// Player out of game
				else {
					// GameOver sets endCount to DEATH_DELAY (45), so the tutorial restart or the
					// endless continue prompt fires 45 idle frames after it.
					endCount--;
					if (endCount == 0) {
						switch (mode) {
						case Mode.TUTORIAL:
							TransitionCanvas.ToMethod (() => { NewGame(); }, TransitionCanvas.Mode.SLIDE);
							// If Web version, don't want ads taking away from shares and www.ralnozo.com views
							if (InitGame.platform != InitGame.Platform.WEB) {
								AdsManager.instance.DisplayAd();
							}
							break;
						case Mode.ENDLESS:
							PopUp.CreatePopUp (PopUp.ID.CONTINUE, popUpHolder.transform);
							player.CreateRespawnAnim ();
							// CONTINUE_PROMPT has no case below, so the turn logic stalls until
							// Continue returns to IDLE or AcceptFail leaves the scene.
							state = State.CONTINUE_PROMPT;
							break;
						}
					}
				}
				break;
			case State.PLAYER_TURN:
				if (moveCount > 0) {
					player.Main ();
					if (player.state != Actor.State.NOPE) {
						for (int i = map.playerActors.Count - 1; i > -1; i--) {
							Actor actor = map.playerActors [i];
							if (actor.active) {
								actor.Main ();
							}
						}
					}
					moveCount--;
				}
				else {
					// The actor won't move without a choice
					if (player.state == Actor.State.NOPE) {
						state = State.IDLE;
						return;
					}
					player.EndTurn ();
					for (int n = map.playerActors.Count - 1; n > -1; n--) {
						Actor actor = map.playerActors [n];
						if (actor.active) {
							actor.EndTurn ();
						} else {
							map.playerActors.RemoveAt (n);
						}
					}
					for (int n = map.playerTargets.Count - 1; n > -1; n--) {
						if (!map.playerTargets [n].active) {
							map.playerTargets.RemoveAt (n);
						}
					}
					// CHECKPOINT and WIN can only have been set while the actors ran this turn. A
					// checkpoint restarts without an ad, and a win skips the enemy phase.
					if (state == State.CHECKPOINT) {
						TryAgain (false);
						return;
					}
					if (state == State.WIN) {
						return;
					}
					for (int n = map.coverable.Count - 1; n > -1; n--) {
						Tile tile = map.coverable [n];
						if (tile.active) {
							tile.CheckCovered ();
						} else {
							map.coverable.RemoveAt (n);
						}
					}
					turnCount++;
					actionCount++;
					// With look-at targets pending, the state waits in CHANGE_OVER until they
					// finish; otherwise the enemy phase is set up in this same frame.
					if (camControl.lookAts.Count > 0) {
						state = State.CHANGE_OVER;
					} else goto case State.CHANGE_OVER;
				}
				break;
			case State.CHANGE_OVER:
				// Enemies get a walk-distance flood toward their targets and the player's trail
				// only when the player is not stealthed and the floor lacks NO_AI_FLOOD. Otherwise
				// walkDist is emptied.
				if (player.stealthed == 0 && (player.floor == null || (player.floor.prop & Tile.Prop.NO_AI_FLOOD) == 0)) {
					map.FillWalkDist (map.enemyTargets, Tile.Prop.MONSTER, player.trail.ToList());
				} else {
					map.walkDist.Clear ();
				}
				Actor.ActorSorter.target = player.pos;
				map.enemyActors.Sort (map.actorSort);
				for (int n = map.enemyActors.Count - 1; n > -1; n--) {
					Actor actor = map.enemyActors [n];
					if (actor.active) {
						// Actors still spawning skip BeginTurn but are still stamped unless NOPE.
						if (actor.state != Actor.State.SPAWN) {
							actor.BeginTurn ();
						}
						if (actor.state != Actor.State.NOPE) {
							actor.actionTaken = actionCount;
						}
					} else {
						map.enemyActors.RemoveAt (n);
					}
				}
				state = State.ENEMY_TURN;
				moveCount = 3;

				// HACK
				if (!player.active) {
					for (int n = map.enemyActors.Count - 1; n > -1; n--) { // HACK
						map.enemyActors [n].PlayerDeathPauseBegin ();
					}
					state = State.DEATH_PAUSE;
					moveCount = DEATH_PAUSE_DELAY;
				}
				break;
			case State.DEATH_PAUSE:
				moveCount--;
				if(moveCount <= 0) {
					state = State.ENEMY_TURN;
					moveCount = 3;
					for (int n = map.enemyActors.Count - 1; n > -1; n--) { // HACK
						map.enemyActors[n].PlayerDeathPauseEnd();
					}
					player.DeathAnim();
				}
				break;
			case State.ENEMY_TURN:
				// The danger map is emptied on every enemy-phase frame and rebuilt only once the
				// phase ends, by SetDanger.
				map.dangerMap.Clear ();
				if (moveCount > 0) {
					for (int i = map.enemyActors.Count - 1; i > -1; i--) {
						Actor actor = map.enemyActors [i];
						if (actor.active) {
							actor.Main ();
						}
					}
					moveCount--;
				}
				else {
					for (int n = map.enemyActors.Count - 1; n > -1; n--) {
						Actor actor = map.enemyActors [n];
						if (actor.active) {
							actor.EndTurn ();
						} else {
							map.enemyActors.RemoveAt (n);
						}
					}
					for (int n = map.enemyTargets.Count - 1; n > -1; n--) {
						if (!map.enemyTargets [n].active) {
							map.enemyTargets.RemoveAt (n);
						}
					}
					for (int n = map.coverable.Count - 1; n > -1; n--) {
						Tile tile = map.coverable [n];
						if (tile.active) {
							tile.CheckCovered ();
						} else {
							map.coverable.RemoveAt (n);
						}
					}
					foreach (Actor actor in map.enemyActors) {
						if (actor.active) {
							// At stealth above 1, only actors flagged stealthDanger mark danger.
							if (player.stealthed > 1 && !actor.stealthDanger) { continue; }
							actor.SetDanger ();
						}
					}
					actionCount++;
					state = State.IDLE;
				}
				break;
			case State.WIN:
				player.Main(); // Keep the dude moving
				// Post-decrement: with WIN_DELAY 50 the check sees 50, 49 … 0, so the transition
				// starts on the 51st WIN frame.
				if (endCount-- == 0) {
					if (selectedLevel == null) {
						TransitionCanvas.ToMethod (() => { NewGame(); }, TransitionCanvas.Mode.SLIDE);
					} else {
						switch (mode) {
						case Mode.TUTORIAL:
							// Check if it's the last level
							if (LevelSelectUI.CompleteLevel (GameController.selectedLevel.name)) {
								TransitionCanvas.ToScene("Congrats", ()=>{ NewGame(); }, TransitionCanvas.Mode.SLIDE);
							} else {
								LevelSelectUI.NextLevel ();
								if (InitGame.platform != InitGame.Platform.WEB) {
									AdsManager.instance.DisplayAd ();
								}
							}
							break;
						case Mode.ENDLESS:
							TransitionCanvas.ToMethod (() => { NewGame(); }, TransitionCanvas.Mode.SLIDE);
							break;
						}
					}
				}
				break;
			}
			UpdateGfx ();
		}

		// Runs even while paused or during look-ats: queued sounds play, frameCount rises and the
		// debug line is rebuilt.
		SoundManager.PlayQueue ();
		frameCount++;
		string msg = "";
		msg += "fps:" + FPS.value + " w:" + Screen.width + " h:" + Screen.height + " " + CameraControl.pixelRatio;
		if (map.data != null && map.data.name != null) { msg += " " + map.data.name; }

		debugInfo.text = msg;
		if (map.walkDistText != null) {
			map.UpdateDebugWalkDist();
		}
		if (Input.GetKeyDown(KeyCode.Escape) && PopUp.activePopUp == null && TransitionCanvas.current == null) { PauseGame(); }
	}
	/// <summary>
	/// Both lists are walked back to front so RemoveAt is safe. Dead gfx are killed with true
	/// before removal, and dead anims are just dropped.
	/// </summary>
	public void UpdateGfx() {
		for (int n = gfxs.Count - 1; n > -1; n--) {
			if (gfxs [n].active) { gfxs [n].Main (); }
			else { gfxs[n].Kill(true); gfxs.RemoveAt (n); }
		}
		for (int n = map.anims.Count - 1; n > -1; n--) {
			if (map.anims [n].active) { map.anims[n].Main (); }
			else { map.anims.RemoveAt (n); }
		}
		camControl.Main ();
		player.UpdateDangerMap();
		// With lighting on, the player's position is the light source for this frame's depth sort.
		if (DepthSorter.lighting) {
			DepthSorter.lightSource = player.ToVector3 ();
		}
		DepthSorter.Sort ();
		backGfx.Main ();
	}

	/// <summary>
	/// All delays are counted in Loop calls, not seconds.
	/// </summary>
	public const int DEATH_DELAY = 45;
	public const int DEATH_PAUSE_DELAY = 25;
	public const int WIN_DELAY = 50;
	public const int STUTTER_DELAY = 3;
	public const int TURN_DELAY = 6;

	/// <summary>
	/// Maximum number of renderers DestroySpriteObj keeps in the pool; beyond it, objects are
	/// destroyed.
	/// </summary>
	public const int POOL_SIZE = 200;

	public static Stack<SpriteRenderer> spritePool = new Stack<SpriteRenderer>();
	public static int spriteCount = 0;

	/// <summary>
	/// After the hold, alpha drops 0.1 a frame, so from 1 the number fades in about ten frames and
	/// is then hidden.
	/// </summary>
	public void UpdateFadeLevelNumber () {
		if (fadeLevelNumberCount > 0) {
			fadeLevelNumberCount--;
		} else {
			if (gameUI.levelNumber.alpha > 0) {
				gameUI.levelNumber.alpha -= 0.1f;
			} else {
				gameUI.levelNumber.visible = false;
			}
		}
	}

	public const int FADE_LEVEL_NUMBER_DELAY = 35;

	/// <summary>
	/// Starting continueCost, set by NewGame.
	/// </summary>
	public const int CONTINUE_COST = 5; // Could become exponential or random
	public const int CONTINUE_COST_MAX = 20;
	public const int VERSION_UPDATE_COUNT = 6;

	/// <summary>
	/// Objects go under the level anchor, so the next NewGame destroys them with it. The local
	/// position is set after parenting, so v is relative to the anchor.
	/// </summary>
	public GameObject CreatePrefabAt(GameObject prefab, Vector3 v, bool depthSorted = true) {
		GameObject obj = Instantiate (prefab);
		Transform transform = obj.transform; transform.parent = anchor.transform; transform.localPosition = v;
		if (depthSorted) { obj.AddComponent<DepthSorter> (); }
		return obj;
	}
	public GameObject CreatePrefabAt(GameObject prefab, int x, int y, bool depthSorted = true) {
		return CreatePrefabAt (prefab, Tile.Vector3AtTile(x, y), depthSorted);
	}
	/// <summary>
	/// The spriteCount suffix makes names unique within a run, which DestroySpriteObj's repeat
	/// check relies on. A pooled renderer is re-enabled, recoloured and reset, and its DepthSorter
	/// is reactivated and relisted, or removed if not wanted. DepthSorter.last is updated only for
	/// depth-sorted sprites, so callers must read it right after such a call.
	/// </summary>
	public SpriteRenderer CreateSpriteObj(Sprite sprite, Vector3 v, string layer,
		string name = "sprite", Transform parent = null, bool depthSorted = true) {
		SpriteRenderer renderer; DepthSorter ds = null;
		name = name + "-sc" + spriteCount; spriteCount++;
		GameObject child; Transform childTran;
		if (spritePool.Count > 0) {
			renderer = spritePool.Pop();
			renderer.enabled = true; renderer.color = Tile.SHOW_COL;
			child = renderer.gameObject;
			childTran = child.transform;
			childTran.localRotation = Quaternion.identity; childTran.localScale = new Vector3(1, 1, 1);
			ds = child.GetComponent<DepthSorter>();
			if (depthSorted) {
				if (ds == null) { ds = child.AddComponent<DepthSorter>(); }
				else { ds.active = true; }
				DepthSorter.list.Add (ds); ds.onList = true;
				ds.lockCol = false;
			} else if (ds != null) { Destroy (ds); }
			renderer.name = name;
		} else {
			child = new GameObject(name);
			childTran = child.transform;
			renderer = child.AddComponent<SpriteRenderer> ();
			if (depthSorted) { ds = child.AddComponent<DepthSorter> (); }
		}
		renderer.sortingLayerName = layer;
		if(parent == null) {
			childTran.parent = anchor.transform;
		} else {
			childTran.parent = parent;
		}
		childTran.localPosition = v;
		renderer.sprite = sprite;
		if (depthSorted) { DepthSorter.last = ds; }
		return renderer;
	}
	private Dictionary<string, bool> destructLog;
	/// <summary>
	/// Names seen before are logged as repeat destructs. A given DepthSorter is taken off the sort
	/// list. The renderer is then pooled, disabled and moved under poolAnchor while fewer than
	/// POOL_SIZE are stored; past that, its GameObject is destroyed.
	/// </summary>
	public void DestroySpriteObj (SpriteRenderer renderer, DepthSorter ds = null, bool pool = true) {
		if (destructLog.ContainsKey (renderer.name)) {
			Debug.Log ("Repeat destruct: " + renderer.name);
		}
		destructLog [renderer.name] = true;
		if (ds != null) {
			ds.active = false;
			if(ds.onList) {
				DepthSorter.list.Remove (ds);
				ds.onList = false;
			}
		}
		if (pool && spritePool.Count < POOL_SIZE) {
			renderer.enabled = false;
			renderer.gameObject.transform.parent = poolAnchor.transform;
			spritePool.Push(renderer);
		} else {
			DepthSorter dsrm = renderer.gameObject.GetComponent<DepthSorter> ();
			if (dsrm != null && ds == null) { Debug.Log ("DS not declared: " + renderer.name); }
			Destroy (renderer.gameObject);
		}
	}
	/// <summary>
	/// Pieces spread evenly from a random start angle: total 8 gives a step of π/4. Odd pieces rise
	/// 1.2 times zSpeed and even ones 0.8 times. Set pieces each take a random angle, with 1.5 and
	/// 1 as their multipliers.
	/// </summary>
	public void CreateDebris (Vector3 v, List<Sprite> sprites, float speed, Vector3 size,
		float zSpeed, int total = 8, List<Sprite> setPieces = null) {
		float angle = Rng.GetFloat(Mathf.PI * 2);
		float segment = Mathf.PI * 2 / total;
		for (int n = 0; n < total; n++) {
			angle += segment;
			if (angle > Mathf.PI * 2) { angle -= Mathf.PI * 2; }
			float aZ = ((n & 1) == 1) ? zSpeed * 1.2f : zSpeed * 0.8f;
			SpriteRenderer renderer = CreateSpriteObj (Rng.Pick<Sprite> (sprites),
				v, "tile", "debris");
			DebrisGfx gfx = new DebrisGfx (renderer, DepthSorter.last, v,
				new Vector3 (Mathf.Cos (angle) * speed, Mathf.Sin (angle) * speed, -aZ),
				size);
			gfx.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;
			gfxs.Add (gfx);
		}
		if (setPieces != null) {
			for (int n = 0; n < setPieces.Count; n++) {
				angle = Rng.GetFloat (Mathf.PI * 2);
				float aZ = ((n & 1) == 1) ? zSpeed * 1.5f : zSpeed * 1;
				SpriteRenderer renderer = CreateSpriteObj (setPieces [n],
					v, "tile", "debris");
				DebrisGfx gfx = new DebrisGfx (renderer, DepthSorter.last, v,
					new Vector3 (Mathf.Cos (angle) * speed, Mathf.Sin (angle) * speed, -aZ),
					size);
				gfx.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;
				gfxs.Add (gfx);
			}
		}
	}
	/// <summary>
	/// Each leaf starts at a random offset within area and is raised by 8 to 16 on negative z.
	/// </summary>
	public void CreateLeafDebris (Vector3 v, List<Sprite> sprites, float area = 0, int total = 8) {
		for (int n = 0; n < total; n++) {
			SpriteRenderer renderer = CreateSpriteObj (Rng.Pick<Sprite> (sprites), v, "tile", "debris");
			Vector3 displaced = Rng.Displace (v, area);
			displaced.z -= Rng.GetFloat (8, 16);
			LeafDebrisGfx gfx = new LeafDebrisGfx (renderer, DepthSorter.last, displaced);
			gfxs.Add (gfx);
		}
	}
	/// <summary>
	/// The debris copies the tile's sprite and only moves in z, at -4.
	/// </summary>
	public void CreateFallDebris (Tile t) {
		SpriteRenderer renderer = CreateSpriteObj (t.renderer.sprite, t.ToVector3 (),
			"tile", "debris");
		DebrisGfx gfx = new DebrisGfx (
			renderer,
			DepthSorter.last, t.transform.localPosition,
			new Vector3 (0, 0, -4),
			new Vector3 (8, 8)
		);
		gfxs.Add (gfx);
	}
	/// <summary>
	/// Every piece gets the same velocity.
	/// </summary>
	public void FireDebris (Vector3 v, Sprite sprite, Vector3 speed, Vector3 size, int total = 8) {
		for (int n = 0; n < total; n++) {
			SpriteRenderer renderer = CreateSpriteObj (sprite, v, "tile", "debris");
			DebrisGfx gfx = new DebrisGfx (renderer, DepthSorter.last, v, speed, size);
			gfxs.Add (gfx);
		}
	}
	public SpawnGfx CreateSpawnGfx (SpriteRenderer r, DepthSorter ds) {
		SpawnGfx gfx = new SpawnGfx (r, ds);
		gfxs.Add (gfx);
		return gfx;
	}
	/// <summary>
	/// Repeat calls do not restart the WIN_DELAY countdown.
	/// </summary>
	public void Win () {
		if (state == State.WIN) { return; }
		state = State.WIN;
		endCount = WIN_DELAY;
	}
	/// <summary>
	/// Ignored once the player is inactive, so the countdown is armed only before that.
	/// </summary>
	public void GameOver () {
		if (player.active == false) { return; }
		endCount = DEATH_DELAY;
	}
	/// <summary>
	/// Proceeds only when fromPopUp matches whether a popup is open and no transition is running.
	/// Pausing freezes Loop until NewGame clears paused. An ad shows only for direct retries that
	/// are not checkpoints.
	/// </summary>
	public void TryAgain(bool fromPopUp = false) {
		if (fromPopUp == (PopUp.activePopUp != null) && TransitionCanvas.current == null) {
			paused = true;
			if (!fromPopUp) {
				if (state != State.CHECKPOINT) {
					AdsManager.instance.DisplayAd ();
				}
			}
			TransitionCanvas.ToMethod (() => { NewGame(); }, TransitionCanvas.Mode.FLASH);
		}
	}
	/// <summary>
	/// Holding Shift sets firstPlay so the level number shows again. The camera restarts at the
	/// player start tile facing down.
	/// </summary>
	public void Reset(bool fromPopUp = false) {
		if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
			Map.firstPlay = true;
		}
		Map.camStart = Tile.CamAtTile (Map.playerStart);
		Map.startDir = Tile.Dir.DOWN;
		if (GameUI.showTutorial) {
			gameUI.KillTutorial ();
		}
		gfxs.Clear ();
		map.anims.Clear ();
		TryAgain(fromPopUp);
	}
	public void QuitGame() {
		if (TransitionCanvas.current == null) {
			// If player died on the danger square maybe show an ad
			if (player != null && map.dangerMap.ContainsKey (player.pos)) {
				AdsManager.instance.DisplayAd ();
			}
			switch(mode) {
			case Mode.TUTORIAL:
				TransitionCanvas.ToScene ("ModeSelect", ()=>{ NewGame(); }, TransitionCanvas.Mode.SLIDE);
				break;
			case Mode.ENDLESS:
				TransitionCanvas.ToScene ("ModeSelect", ()=>{ NewGame(); }, TransitionCanvas.Mode.SLIDE);
				break;
			}
		}
	}
	/// <summary>
	/// Every Animator in the scene is frozen by speed 0, and the pause popup matches the level
	/// type.
	/// </summary>
	public void PauseGame() {
		if (PopUp.activePopUp == null && TransitionCanvas.current == null) {
			paused = true;
			Animator[] anims = GameObject.FindObjectsOfType<Animator> (); // HACK?
			for (int n = 0; n < anims.Length; n++) { anims [n].speed = 0; }
			if (Map.procedural) {
				PopUp.CreatePopUp (PopUp.ID.PAUSE_ENDLESS, popUpHolder.transform);
			} else {
				PopUp.CreatePopUp (PopUp.ID.PAUSE_TUTORIAL, popUpHolder.transform);
			}
		}
	}
	/// <summary>
	/// A continue marks the run as paid, so later scores count toward roomPaidBest and show gold
	/// digits. The third revival unlocks REANIMATOR. Dead entries are pruned and enemy danger
	/// rebuilt before input resumes in IDLE.
	/// </summary>
	public void Continue() {
		if (PopUp.activePopUp != null) {
			PopUp.activePopUp.Close ();
		}
		SoundManager.PlayMusic ("rustv4", 0);
		revivalCount++;
		paidGame = true;
		if (revivalCount == 3) {
			Achievements.Unlock (Achievements.ID.REANIMATOR);
		}
		player.Revive ();
		map.dangerMap.Clear ();
		for (int n = map.playerActors.Count - 1; n > -1; n--) { if (!map.playerActors[n].active) { map.playerActors.RemoveAt (n); } }
		for (int n = map.playerTargets.Count - 1; n > -1; n--) { if (!map.playerTargets[n].active) { map.playerTargets.RemoveAt (n); } }
		for (int n = map.enemyActors.Count - 1; n > -1; n--) { if (!map.enemyActors[n].active) { map.enemyActors.RemoveAt (n); } }
		for (int n = map.enemyTargets.Count - 1; n > -1; n--) { if (!map.enemyTargets[n].active) { map.enemyTargets.RemoveAt (n); } }
		for (int n = map.coverable.Count - 1; n > -1; n--) { if (!map.coverable[n].active) { map.coverable.RemoveAt (n); } }
		foreach (Actor actor in map.enemyActors) { if (actor.active) { actor.SetDanger (); } }
		UpdateScoreText ();
		state = State.IDLE;
	}
	public void AcceptFail() {
		if (InitGame.platform != InitGame.Platform.WEB) {
			AdsManager.instance.DisplayAd ();
		}
		TransitionCanvas.ToScene ("FailEndless", ()=>{ NewGame(); }, TransitionCanvas.Mode.SLIDE);
	}
	/// <summary>
	/// Sets every Animator's speed to 1.
	/// </summary>
	public void UnPauseGame() {
		Animator[] anims = GameObject.FindObjectsOfType<Animator> (); // HACK
		for (int n = 0; n < anims.Length; n++) { anims [n].speed = 1; }
		paused = false;
	}
	/// <summary>
	/// Half-open box around the camera, widened by border. With the camera x at 0, HALF_WIDTH 80
	/// and border 0, x = -80 is on screen and x = 80 is not.
	/// </summary>
	public bool OnScreen(float x, float y, float border = 0) {
		Transform t = cam.transform;
		return
			(x >= t.localPosition.x - (CameraControl.HALF_WIDTH + border) &&
			x < t.localPosition.x + CameraControl.HALF_WIDTH + border) &&
			(y >= t.localPosition.y - (CameraControl.HALF_HEIGHT + border) &&
				y < t.localPosition.y + CameraControl.HALF_HEIGHT + border);
	}
	/// <summary>
	/// Only inactive monster tiles count. The checks use ==, so each unlock fires when its session
	/// counter lands exactly on 50 or 100. The kind is picked by a substring of the tile id.
	/// </summary>
	public void AchievementKill(Tile target) {
		if ((target.prop & Tile.Prop.MONSTER) != 0 && !target.active) {
			int val = Achievements.SessionTrack (Achievements.ENEMIES);
			if (val == 50) {
				Achievements.Unlock (Achievements.ID.HUNTER);
			} else if (val == 100) {
				Achievements.Unlock (Achievements.ID.SLAYER);
			}
			if (target.id.Contains ("Turner")) {
				if (Achievements.SessionTrack (Achievements.PIGS) == 50) {
					Achievements.Unlock (Achievements.ID.BACON);
				}
			}
			else if (target.id.Contains ("Slime")) {
				if (Achievements.SessionTrack (Achievements.SLIMES) == 50) {
					Achievements.Unlock (Achievements.ID.ICKY);
				}
			}
			else if (target.id.Contains ("Skeleton")) {
				if (Achievements.SessionTrack (Achievements.SKULLS) == 50) {
					Achievements.Unlock (Achievements.ID.MORBID);
				}
			}
		}
	}
	/// <summary>
	/// The coin display shows the saved lifetime total, not this run's coins. Room score is shown
	/// only in procedural levels.
	/// </summary>
	public void UpdateScoreText() {
		if (Map.procedural) {
			// Set to gold font if it's a gold game
			if (paidGame) {
				roomScoreUI.sprites = Lib.inst.roomScoreDigitsGold;
				roomScoreUI.smallSprites = Lib.inst.roomScoreDigitsGoldSmall;
			}
			roomScoreUI.value = roomScore;
		}
		coinScoreUI.value = totalCoins.n;
	}

	/// <summary>
	/// Any mouse movement shows the cursor and restarts the countdown.
	/// </summary>
	private void UpdateMouseHide () {
		float mouseDeltaX = Input.GetAxis ("Mouse X");
		float mouseDeltaY = Input.GetAxis ("Mouse Y");
		if (mouseDeltaX == 0 && mouseDeltaY == 0) {
			if (mouseHideCount > 0) {
				mouseHideCount--;
			} else {
				if (Cursor.visible) { Cursor.visible = false; }
			}
		} else {
			mouseHideCount = MOUSE_HIDE_DELAY;
			if (!Cursor.visible) { Cursor.visible = true; }
		}
	}

	// Utility function
	public static void SetRenderersEnabled(GameObject obj, bool value)
	{
		Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
		for (int n = 0; n < rends.Length; n++) { rends[n].enabled = value; }
	}

	/// <summary>
	/// Reports values in fixed-width bands. A tutorial level index of 7 gives (7+1)/5 = 1, so
	/// "5-9", with the top capped at the level count; index 2 gives 0, so "1-4". Coins of 12 give
	/// "10-14". Unknown scene names report nothing.
	/// </summary>
	public static void TrackGameEvents (string scene) {
		string eventValue = scene;
		int mult, val, low, high;
		// Track level progress even for fails and quits
		switch (scene) {
		case "Main":
			switch(GameController.mode) {
			case Mode.TUTORIAL:
				mult = 5;
				val = (LevelSelectUI.NUM_LOOKUP[GameController.selectedLevel.name] + 1) / mult;
				low = (val < 1) ? 1 : val * mult;
				high = Mathf.Min((val + 1) * mult - 1, LevelSelectUI.LEVELS.Length);
				eventValue = "Start Levels: " + low + "-" + high;
				GameServices.TrackScreenView (eventValue);
				break;
			case Mode.ENDLESS:
				eventValue = "Start Endless";
				GameServices.TrackScreenView (eventValue);
				break;
			}
			break;
		case "FailEndless":
			mult = 3;
			// For example, room score 7 with mult 3 gives val 2 and "Endless Score: 6-8".
			val = GameController.roomScore / mult;
			low = (val < 1) ? 1 : val * mult;
			high = (val + 1) * mult - 1;
			eventValue = "Endless Score: " + low + "-" + high;
			GameServices.TrackScreenView (eventValue);

			if (GameController.coins > 0) {
				mult = 5;
				val = GameController.coins / mult;
				low = (val < 1) ? 1 : val * mult;
				high = (val + 1) * mult - 1;
				eventValue = "Total Coins: " + low + "-" + high;
				GameServices.TrackScreenView (eventValue);
			}
			break;
		case "TrackCoins":
			mult = 5;
			val = GameController.coins / mult;
			low = (val < 1) ? 1 : val * mult;
			high = (val + 1) * mult - 1;
			eventValue = "Total Coins: " + low + "-" + high;
			GameServices.TrackScreenView (eventValue);
			break;
		}
	}
}
