/*
 * Runs a small arcade minigame inside a stage: a frog walks a ring around a pond, jumps straight
 * across it to eat flies, and after landing on a lily pad becomes armed and can knock out the
 * crocodiles that circle and leap across the same ring. Each unpaused Update invokes whichever
 * State_ method `state` holds, and each state moves play on by assigning another one. Positions
 * are polar, an angle in degrees plus a radius from the pond centre, and a negative radius puts an
 * object on the far side. The timers genericTimer and pauseTimer count in FPStage.deltaTime ticks
 * and are shared between states, so states that count with genericTimer set it to a known value
 * when they hand off.
 */
using UnityEngine;
using Rewired;

public class FistsOfFrog : MonoBehaviour {
	/// <summary>
	/// The signature of every State_ method. Update calls the one held in `state` each frame while
	/// the stage is not paused.
	/// </summary>
	private delegate void FOFObjectState();
	private FOFObjectState state;

	/// <summary>
	/// Filled once per frame by ProcessInputControl or ProcessRewired and read by the state methods
	/// on the following frame.
	/// </summary>
	private FOFPlayerInput input;
	private Player rewiredInput;

	[Header("Object References")]
	public GameObject screenTitle;
	public GameObject screenDemo, screenHUD, screenGameplay, screenPause;
	public SpriteRenderer pond, player;
	public SpriteRenderer[] flies;
	public SpriteRenderer lilyPad;
	/// <summary>
	/// Each croc owns a body array of renderers, with body[0] as the head and the last entry as the
	/// tail. Only the first maxCrocs entries are updated by CrocUpdate.
	/// </summary>
	public FOFCroc[] crocs;

	public SuperTextMesh hudScore, hudHighScore;
	public SpriteRenderer[] hudLives;
	public SuperTextMesh hudLevel;
	public GameObject hudReady, hudGameOver, hudCursor;

	[Header("Sprite References")]
	public Sprite[] spritePlayer;
	public Sprite[] spritePlayerUnarmed;
	public Sprite[] spriteSplash;
	public Sprite[] spritePoints;
	public Sprite[] spriteCrocHead;
	public Sprite spriteCrocHeadKO;
	public Sprite spriteCrocBody, spriteCrocTail;
	public Sprite[] spriteGreenCrocHead;
	public Sprite spriteGreenCrocHeadKO;
	public Sprite spriteGreenCrocBody, spriteGreenCrocTail;
	public Sprite spriteFly, spriteLilyPad;

	[Header("Prefabs")]
	public GameObject pfSplash;
	public GameObject pfCrocBody;

	[Header("Sounds")]
	public AudioClip sfxStartGame;
	public AudioClip sfxCrocKO, sfxCrocSpawn, sfxFly, sfxFrogJump, sfxFrogKO, sfxFrogKO2, sfxFrogSuperJump, sfxLilyPad;

	private float genericTimer;
	/// <summary>
	/// Splashes and score popups are kept in fixed rings of 8 and 4 slots, each with a per-slot
	/// animation timer that SplashUpdate advances.
	/// </summary>
	private SpriteRenderer[] splashes = new SpriteRenderer[8];
	private float[] splashTimer = new float[8];
	private int currentSplash;
	private SpriteRenderer[] points = new SpriteRenderer[4];
	private float[] pointTimer = new float[4];
	private int currentPoint;
	private const float INNER_CIRCLE = 48;
	/// <summary>
	/// Radius of the ring that the frog and the surfaced crocs move along. A jump carries the
	/// radius from +96 through the centre to -96.
	/// </summary>
	private const float OUTER_CIRCLE = 96;

	/// <summary>
	/// activeCroc is the croc that is currently surfacing, and -1 means none is, which lets
	/// CrocUpdate promote nextCroc. Both start at 0, so croc 0 surfaces first.
	/// </summary>
	private int nextCroc, activeCroc;
	private float crocTimer;

	private float gameSpeed = 1;
	/// <summary>
	/// An angle of 270 with a positive radius puts the frog directly below the pond centre, because
	/// cos is 0 and sin is -1.
	/// </summary>
	private float playerAngle = 270;
	private float playerRadius = OUTER_CIRCLE;
	private int playerState;
	private const int PLAYER_STATE_NORMAL = 0;
	private const int PLAYER_STATE_JUMP = 1;
	private int fliesToLilyPad = 10;
	private bool playerIsArmed;

	private const int CROC_STATE_NORMAL = 0;
	private const int CROC_STATE_JUMP = 1;

	private int playerScore;
	private int highScore = 2000;
	/// <summary>
	/// scoreCombo counts knockouts within one jump and is reset on landing. maxChain only rises
	/// within a level, so a combo pays points only once it reaches the best chain so far.
	/// </summary>
	private byte scoreCombo;
	private byte maxChain;
	/// <summary>
	/// Number of spare lives. A death with 0 spare lives ends the game.
	/// </summary>
	private byte lives = 2;
	private int level;
	private int maxCrocs = 2;

	/// <summary>
	/// A hit-stop counter set when a croc is knocked out. While it is above 0, frog and croc
	/// movement is frozen.
	/// </summary>
	private float pauseTimer;

	/// <summary>
	/// pauseOption is 0 for resume and 1 for quit. lastMenu records which screen the pause came
	/// from: 0 for the title, 1 for gameplay.
	/// </summary>
	private int pauseOption, lastMenu;

	/// <summary>
	/// Builds each croc's body segments from the prefab under the gameplay screen, and records the
	/// start angle and radius so that every reset can restore them.
	/// </summary>
	void Start () {
		rewiredInput = ReInput.players.GetPlayer(0);

		for (int i = 0; i < crocs.Length; i++) {
			for (int j = 0; j < crocs[i].body.Length; j++) {
				crocs[i].body[j] = Instantiate(pfCrocBody).GetComponent<SpriteRenderer>();
				crocs[i].body[j].transform.parent = screenGameplay.transform;
			}
			crocs[i].startAngle = crocs[i].angle;
			crocs[i].startRadius = crocs[i].radius;
			crocs[i].jumpTarget = -crocs[i].radius;
			crocs[i].moveDirection = 1;
		}

		// Ambient stage sounds are disabled and stage pausing is suppressed while the minigame
		// runs. The quit option in State_Pause undoes both.
		FPAmbientSound[] a = GameObject.FindObjectsOfType<FPAmbientSound>();
		for (int i = 0; i < a.Length; i++) {
			a[i].gameObject.SetActive(false);
		}
		FPAudio.FadeMusic();
		FPStage.currentStage.SetRequestDisablePausing(this);
		state = State_Start;
	}

	void Update () {
		// While the stage is paused, the whole minigame is moved to y = -360 and no state runs.
		if (FPStage.state == FPStageState.STATE_PAUSED) {
			transform.position = new Vector3(0, -360, 0);
		} else {
			transform.position = new Vector3(0, 0, 0);
			if (state != null)
				state();
		}
		// Input is read after the state has run, so each state acts on the input captured at the
		// end of the previous frame.
		GetInputFromPlayer1();
		if (pauseTimer > 0) {
			pauseTimer -= 1 * FPStage.deltaTime;
		}
		// The HUD is rewritten every frame. Level is stored 0-based and shown 1-based.
		hudScore.text = "SCORE\n" + playerScore.ToString();
		hudHighScore.text = "HI SCORE\n" + highScore.ToString();
		hudLevel.text = "LEVEL\n" + (level + 1).ToString();
	}

	/// <summary>
	/// An inputSystem value of 0 selects InputControl, and any other value selects Rewired.
	/// </summary>
	public void GetInputFromPlayer1() {
		if (FPSaveManager.inputSystem == 0) {
			ProcessInputControl();
		} else {
			ProcessRewired();
		}
	}

	/// <summary>
	/// Axes become booleans through the joystick threshold. Opposite directions are exclusive
	/// because a single value cannot sit beyond both thresholds.
	/// </summary>
	void ProcessInputControl() {
		float x = InputControl.GetAxis(Controls.axes.horizontal);
		float y = InputControl.GetAxis(Controls.axes.vertical);

		// left and right
		if (x > InputControl.joystickThreshold) {
			input.right = true;
		} else input.right = false;
		if (x < -InputControl.joystickThreshold) {
			input.left = true;
		} else input.left = false;

		// up and down
		if (y > InputControl.joystickThreshold) {
			input.up = true;
		} else input.up = false;
		if (y < -InputControl.joystickThreshold) {
			input.down = true;
		} else input.down = false;


		// Jump and pause
		input.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump);
		input.jumpHold = InputControl.GetButton(Controls.buttons.jump);
		// Confirm mirrors the jump press. Escape always counts as pause, whatever the bound button
		// is.
		input.confirm = input.jumpPress;
		input.pause = (Input.GetKeyDown(KeyCode.Escape)) || (InputControl.GetButtonDown(Controls.buttons.pause));
	}
	/// <summary>
	/// Produces the same flags as ProcessInputControl, but from named Rewired actions.
	/// </summary>
	void ProcessRewired() {
		// Left and Right
		if (rewiredInput.GetButton("Right")) {
			input.right = true;
		} else input.right = false;
		if (rewiredInput.GetButton("Left")) {
			input.left = true;
		} else input.left = false;

		// Up and Down
		if (rewiredInput.GetButton("Up")) {
			input.up = true;
		} else input.up = false;
		if (rewiredInput.GetButton("Down")) {
			input.down = true;
		} else input.down = false;

		// Jump and Pause
		input.jumpPress = rewiredInput.GetButtonDown("Jump");
		input.jumpHold = rewiredInput.GetButton("Jump");
		input.confirm = input.jumpPress;
		input.pause = (Input.GetKeyDown(KeyCode.Escape)) || (rewiredInput.GetButtonDown("Pause"));
	}

	/// <summary>
	/// An axis-aligned square test with inclusive bounds. With size 12 and B at (0,0), A at (12,-5)
	/// hits and A at (12.1,0) misses. The z coordinate is ignored.
	/// </summary>
	bool CollisionCheck(GameObject objectA, GameObject objectB, float size) {
		if (objectA.transform.position.x >= objectB.transform.position.x - size) {
			if (objectA.transform.position.x <= objectB.transform.position.x + size) {
				if (objectA.transform.position.y >= objectB.transform.position.y - size) {
					if (objectA.transform.position.y <= objectB.transform.position.y + size) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Splits the angle into 16 sectors, each 22.5 degrees wide and centred on a multiple of 22.5.
	/// Angles above 348.75 wrap into sector 0. Example: 100 gives (100+11.25)/22.5 = 4.94, so r =
	/// 4, which selects frames[0] rotated 180. A sector index outside 0–15 matches no case, which
	/// leaves the sprite unchanged and sets the rotation to 0.
	/// </summary>
	void SetSpriteRotation(SpriteRenderer s, Sprite[] frames, float ang) {
		int r = 0;
		if (ang > 348.75f) {
			r = (int)(((ang - 360) + 11.25f) / 22.5f);
		} else {
			r = (int)((ang + 11.25f) / 22.5f);
		}

		// Within each 90-degree quadrant the four frames run 0, 3, 2, 1, and the quarter-turn
		// rotation supplies the rest, so frames must hold at least four sprites.
		float rot = 0;
		switch (r) {
			case (0): s.sprite = frames[0]; rot = 90; break;
			case (1): s.sprite = frames[3]; rot = 180; break;
			case (2): s.sprite = frames[2]; rot = 180; break;
			case (3): s.sprite = frames[1]; rot = 180; break;
			case (4): s.sprite = frames[0]; rot = 180; break;
			case (5): s.sprite = frames[3]; rot = 270; break;
			case (6): s.sprite = frames[2]; rot = 270; break;
			case (7): s.sprite = frames[1]; rot = 270; break;
			case (8): s.sprite = frames[0]; rot = 270; break;
			case (9): s.sprite = frames[3]; rot = 0; break;
			case (10): s.sprite = frames[2]; rot = 0; break;
			case (11): s.sprite = frames[1]; rot = 0; break;
			case (12): s.sprite = frames[0]; rot = 0; break;
			case (13): s.sprite = frames[3]; rot = 90; break;
			case (14): s.sprite = frames[2]; rot = 90; break;
			case (15): s.sprite = frames[1]; rot = 90; break;
		}
		s.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
	}

	/// <summary>
	/// Writes into the next ring slot, destroying whatever splash still occupied it, and resets
	/// that slot's timer so SplashUpdate animates it from its first frame.
	/// </summary>
	void Splash(Vector3 location) {
		if (splashes[currentSplash] != null) {
			Destroy(splashes[currentSplash].gameObject);
		}
		splashes[currentSplash] = Instantiate(pfSplash, location, Quaternion.Euler(new Vector3(0, 0, 0)), screenGameplay.transform).GetComponent<SpriteRenderer>();
		splashTimer[currentSplash] = 0;
		currentSplash++;
		if (currentSplash >= splashes.Length) {
			currentSplash = 0;
		}
	}

	/// <summary>
	/// Reuses the splash prefab as a score popup in a ring of 4. Values other than 100, 200, 400
	/// and 800 keep the prefab's own sprite.
	/// </summary>
	void ShowPoints(Vector3 location, int value) {
		if (points[currentPoint] != null) {
			Destroy(points[currentPoint].gameObject);
		}
		points[currentPoint] = Instantiate(pfSplash, location, Quaternion.Euler(new Vector3(0, 0, 0)), screenGameplay.transform).GetComponent<SpriteRenderer>();
		pointTimer[currentPoint] = 0;

		switch (value) {
			case (100): points[currentPoint].sprite = spritePoints[0]; break;
			case (200): points[currentPoint].sprite = spritePoints[1]; break;
			case (400): points[currentPoint].sprite = spritePoints[2]; break;
			case (800): points[currentPoint].sprite = spritePoints[3]; break;
		}
		// The popup stays hidden until SplashUpdate enables it after 40 ticks.
		points[currentPoint].enabled = false;
		currentPoint++;
		if (currentPoint >= points.Length) {
			currentPoint = 0;
		}
	}

	/// <summary>
	/// Example: with lives = 2, the first two icons show the frog and the rest are blanked.
	/// </summary>
	void LivesDisplay() {
		for (int i = 0; i < hudLives.Length; i++) {
			if (i < lives) {
				hudLives[i].sprite = spritePlayerUnarmed[0];
			} else {
				hudLives[i].sprite = null;
			}
		}
	}

	/// <summary>
	/// The frog turns 1.5 × gameSpeed degrees per tick. Holding both directions cancels out.
	/// </summary>
	void RotationalInput() {
		if (input.right) {
			playerAngle += 3 * (gameSpeed * 0.5f) * FPStage.deltaTime;
		}
		if (input.left) {
			playerAngle -= 3 * (gameSpeed * 0.5f) * FPStage.deltaTime;
		}
	}

	void State_Start() {
		if (input.jumpPress) {
			screenTitle.SetActive(false);
			screenGameplay.SetActive(true);
			lives = 2;
			level = 0;
			gameSpeed = 1;
			maxCrocs = 2;
			// The Ready state hides the frog while genericTimer is negative, so a new game gets
			// 170 extra ticks before READY ends. State_Ready is also called right away so the HUD
			// appears on the same frame.
			genericTimer = -170;
			State_Ready();
			state = State_Ready;
			FPAudio.PlayStaticSfx(sfxStartGame);
		} else if (input.pause) {
			state = State_Pause;
			screenTitle.SetActive(false);
			screenPause.SetActive(true);
			pauseOption = 0;
			lastMenu = 0;
		}
	}

	/// <summary>
	/// Shows READY and waits until genericTimer exceeds 120, then hands over to gameplay with
	/// genericTimer back at 0. That zero is what State_Death and State_Clear later count up from.
	/// </summary>
	void State_Ready() {
		if (!hudReady.activeSelf) {
			hudReady.SetActive(true);
		}

		player.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		lilyPad.sprite = spriteLilyPad;

		genericTimer += 1 * FPStage.deltaTime;
		if (genericTimer > 120) {
			genericTimer = 0;
			hudReady.SetActive(false);
			state = State_Gameplay;
		} else if (genericTimer >= 0) {
			player.sprite = spritePlayerUnarmed[0];
		} else {
			player.sprite = null;
		}

		LivesDisplay();
	}

	void State_Gameplay() {
		// The pause check does not return, so the rest of gameplay still runs for this frame.
		if (input.pause) {
			state = State_Pause;
			screenGameplay.SetActive(false);
			screenPause.SetActive(true);
			pauseOption = 0;
			lastMenu = 1;
		}

		if (pauseTimer <= 0) {
			switch (playerState) {
				case (PLAYER_STATE_NORMAL):
					RotationalInput();

					if (playerAngle < 0) {
						playerAngle += 360;
					}
					if (playerAngle >= 360) {
						playerAngle -= 360;
					}

					if (input.jumpPress) {
						if (playerIsArmed) {
							FPAudio.PlayStaticSfx(sfxFrogSuperJump);
						} else {
							FPAudio.PlayStaticSfx(sfxFrogJump);
						}
						playerState = PLAYER_STATE_JUMP;
					}
				break;

				case (PLAYER_STATE_JUMP):
					// The jump shrinks the radius by 3.5 × gameSpeed per tick, clamped at -96. At
					// speed 1 the crossing takes about 192 / 3.5 ≈ 55 ticks.
					playerRadius = Mathf.Max(playerRadius - (7 * (gameSpeed * 0.5f) * FPStage.deltaTime), -OUTER_CIRCLE);
					if (playerRadius <= -OUTER_CIRCLE) {
						playerRadius *= -1;
						// Flipping the sign and adding 180 describes the same point with a
						// positive radius again. Landing also ends the combo and uses up the armed
						// state.
						playerAngle += 180;
						playerState = PLAYER_STATE_NORMAL;
						scoreCombo = 0;
						playerIsArmed = false;
					}
				break;
			}
		}
		if (playerIsArmed) {
			SetSpriteRotation(player, spritePlayer, playerAngle);
		} else {
			SetSpriteRotation(player, spritePlayerUnarmed, playerAngle);
		}
		// Converts the frog's polar position to world space around the pond centre.
		player.transform.position = pond.transform.position + new Vector3(Mathf.Cos(Mathf.Deg2Rad * playerAngle) * playerRadius, Mathf.Sin(Mathf.Deg2Rad * playerAngle) * playerRadius, 0);
		// eatenFlies counts down once for each fly still visible. It only stays equal to
		// flies.Length once every fly is eaten, which clears the level.
		int eatenFlies = flies.Length;
		for (int i = 0; i < flies.Length; i++) {
			if (flies[i].sprite != null) {
				eatenFlies--;
				if (CollisionCheck(player.gameObject, flies[i].gameObject, 12)) {
					flies[i].sprite = null;
					playerScore += 10;
					if (FPAudio.GetCurrentStaticSfx() != sfxFrogSuperJump) {
						FPAudio.PlayStaticSfx(sfxFly);
					}
				}
			}
		}
		// Level clear adds a 100-point bonus and returns, which skips the croc update for this
		// frame.
		if (eatenFlies >= flies.Length) {
			playerScore += 100;
			state = State_Clear;
			return;
		}
		// An armed jump drops a fresh lily pad at the frog's current position, but only if none is
		// present. The frog can collect a pad only while it is on the ring.
		if (playerState == PLAYER_STATE_JUMP && playerIsArmed && lilyPad.sprite == null) {
			lilyPad.transform.position = pond.transform.position + new Vector3(Mathf.Cos(Mathf.Deg2Rad * playerAngle) * playerRadius, Mathf.Sin(Mathf.Deg2Rad * playerAngle) * playerRadius, 0);
			lilyPad.sprite = spriteLilyPad;
		}
		if (playerState == PLAYER_STATE_NORMAL && lilyPad.sprite != null) {
			if (CollisionCheck(player.gameObject, lilyPad.gameObject, 12)) {
				lilyPad.sprite = null;
				playerIsArmed = true;
				FPAudio.PlayStaticSfx(sfxLilyPad);
			}
		}

		CrocUpdate();
		SplashUpdate();
		LivesDisplay();

		if (playerScore > highScore) {
			highScore = playerScore;
		}
	}

	/// <summary>
	/// The first 60 ticks freeze the scene and then play the KO sound. After that the crocs and
	/// lily pad are reset every frame, the frog spins, splashes at tick 150, and respawns after
	/// tick 280.
	/// </summary>
	void State_Death() {
		if (genericTimer < 60) {
			genericTimer += 1 * FPStage.deltaTime;
			if (genericTimer >= 60) {
				FPAudio.PlayStaticSfx(sfxFrogKO);
			}
		} else {

			genericTimer += 1 * FPStage.deltaTime;

			for (int i = 0; i < crocs.Length; i++) {
				for (int j = 0; j < crocs[i].body.Length; j++) {
					crocs[i].body[j].sprite = null;
					crocs[i].appearanceTimer = 0;
					crocs[i].jumpTimer = 0;
					crocs[i].deathTimer = 0;
					crocs[i].angle = crocs[i].startAngle;
					crocs[i].radius = crocs[i].startRadius;
					crocs[i].state = CROC_STATE_NORMAL;
					crocs[i].moveDirection = 1;
				}
			}
			nextCroc = 0;
			activeCroc = 0;
			lilyPad.sprite = null;

			player.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

			// The spin turns 6 degrees per tick, capped at 630 and wrapped into 0–360. At tick 100
			// that is 600, which gives 240.
			if (genericTimer < 150) {
				// rotate the sprite
				SetSpriteRotation(player, spritePlayerUnarmed, Mathf.Repeat(Mathf.Min(genericTimer * 6, 630), 360));
			} else if (genericTimer >= 150 && genericTimer < 200) {
				// Jumping the timer to 200 means the splash and sound fire only once, followed by
				// an 80-tick pause before the respawn.
				genericTimer = 200;
				Splash(player.transform.position);
				player.sprite = null;
				FPAudio.PlayStaticSfx(sfxFrogKO2);
			} else if (genericTimer > 280) {
				player.transform.position = new Vector3(pond.transform.position.x, pond.transform.position.y - OUTER_CIRCLE, 0);
				playerAngle = 270;
				playerRadius = OUTER_CIRCLE;
				playerState = PLAYER_STATE_NORMAL;
				playerIsArmed = false;

				lilyPad.transform.position = new Vector3(pond.transform.position.x, pond.transform.position.y + OUTER_CIRCLE, 0);

				genericTimer = 0;
				// Spare lives are checked before being spent, so dying with 0 leads to game over.
				if (lives > 0) {
					lives--;
					state = State_Ready;
				} else {
					state = State_GameOver;
				}
			}
		}

		SplashUpdate();
		if (playerScore > highScore) {
			highScore = playerScore;
		}
	}

	/// <summary>
	/// Waits 120 ticks, then resets the crocs, flies, frog and lily pad for the next level and
	/// returns to READY.
	/// </summary>
	void State_Clear() {
		genericTimer += 1 * FPStage.deltaTime;
		if (genericTimer >= 120) {
			for (int i = 0; i < crocs.Length; i++) {
				for (int j = 0; j < crocs[i].body.Length; j++) {
					crocs[i].body[j].sprite = null;
					crocs[i].appearanceTimer = 0;
					crocs[i].jumpTimer = 0;
					crocs[i].deathTimer = 0;
					crocs[i].angle = crocs[i].startAngle;
					crocs[i].radius = crocs[i].startRadius;
					crocs[i].state = CROC_STATE_NORMAL;
					crocs[i].moveDirection = 1;
				}
			}
			nextCroc = 0;
			activeCroc = 0;
			maxChain = 0;

			level++;
			// Speed rises by 0.1 per clear and is capped at 2. The next condition reduces to
			// gameSpeed ≥ 1.5 with fewer than 4 crocs: in that case the speed drops by 0.5 and one
			// more croc is added, trading pace for numbers.
			gameSpeed = Mathf.Min(gameSpeed + 0.1f, 2);
			if (level >= 2) {
				FPSaveManager.BadgeCheck(FPSaveManager.BADGE_FROG, 0);
			}
			if ((gameSpeed >= 1.5f && maxCrocs < 3) || (gameSpeed >= 1.5f && maxCrocs < 4)) {
				gameSpeed -= 0.5f;
				maxCrocs++;
			}
			for (int i = 0; i < flies.Length; i++) {
				flies[i].sprite = spriteFly;
			}
			for (int i = 0; i < splashes.Length; i++) {
				splashTimer[i] = 0;
				GameObject.Destroy(splashes[i]);
			}

			player.transform.position = new Vector3(pond.transform.position.x, pond.transform.position.y - OUTER_CIRCLE, 0);
			player.sprite = spritePlayerUnarmed[0];
			playerAngle = 270;
			playerRadius = OUTER_CIRCLE;
			playerState = PLAYER_STATE_NORMAL;
			playerIsArmed = false;

			lilyPad.transform.position = new Vector3(pond.transform.position.x, pond.transform.position.y + OUTER_CIRCLE, 0);
			lilyPad.sprite = spriteLilyPad;

			genericTimer = 0;
			state = State_Ready;
			return;
		}

		if (playerScore > highScore) {
			highScore = playerScore;
		}
	}

	/// <summary>
	/// Shows GAME OVER for 180 ticks, then resets the crocs and flies, clears the score while
	/// keeping the high score, and returns to the title.
	/// </summary>
	void State_GameOver() {
		if (!hudGameOver.activeSelf) {
			hudGameOver.SetActive(true);
		}
		genericTimer += 1 * FPStage.deltaTime;
		if (genericTimer > 180) {
			for (int i = 0; i < crocs.Length; i++) {
				for (int j = 0; j < crocs[i].body.Length; j++) {
					crocs[i].body[j].sprite = null;
					crocs[i].appearanceTimer = 0;
					crocs[i].jumpTimer = 0;
					crocs[i].deathTimer = 0;
					crocs[i].angle = crocs[i].startAngle;
					crocs[i].radius = crocs[i].startRadius;
					crocs[i].state = CROC_STATE_NORMAL;
					crocs[i].moveDirection = 1;
				}
			}
			nextCroc = 0;
			activeCroc = 0;
			maxChain = 0;

			gameSpeed = Mathf.Min(gameSpeed + 0.1f, 2);
			for (int i = 0; i < flies.Length; i++) {
				flies[i].sprite = spriteFly;
			}

			genericTimer = 0;
			hudGameOver.SetActive(false);
			screenGameplay.SetActive(false);
			screenTitle.SetActive(true);
			playerScore = 0;
			state = State_Start;
		}
		LivesDisplay();
	}

	/// <summary>
	/// Up and down move the cursor between the two options. Confirm or pause acts on the current
	/// choice, where 1 quits the minigame and 0 resumes the screen recorded in lastMenu.
	/// </summary>
	void State_Pause() {
		if (input.up) {
			pauseOption = 0;
			hudCursor.transform.localPosition = new Vector3(72, -144, 0);
		} else if (input.down) {
			pauseOption = 1;
			hudCursor.transform.localPosition = new Vector3(72, -168, 0);
		}
		if (input.confirm || input.pause) {
			// Quitting restores the stage music and ambient sounds, releases the pause suppression
			// requested in Start, and destroys this object.
			if (pauseOption == 1) {
				FPAudio.RestoreStageMusic(0);
				Destroy(gameObject);
				FPAmbientSound[] a = GameObject.FindObjectsOfType<FPAmbientSound>();
				for (int i = 0; i < a.Length; i++) {
					a[i].gameObject.SetActive(true);
				}
				FPStage.currentStage.ResetRequestDisablePausing(this);
			} else {
				screenPause.SetActive(false);
				if (lastMenu == 0) {
					screenTitle.SetActive(true);
					state = State_Start;
				} else {
					screenGameplay.SetActive(true);
					state = State_Gameplay;
				}
			}
		}
	}

	void CrocUpdate() {
		// crocTimer grows by gameSpeed per call, not by deltaTime. With 2 crocs the threshold is
		// 135 - 30 = 105.
		crocTimer += gameSpeed;
		if (crocTimer > 135 - (maxCrocs * 15)) {
			crocTimer = 0;
			// A croc is promoted only when none is surfacing. nextCroc cycles through
			// 0..maxCrocs-1 either way.
			if (activeCroc == -1) {
				activeCroc = nextCroc;
				if (crocs[activeCroc].appearanceTimer <= 0) {
					Splash(crocs[activeCroc].body[0].transform.position);
				}
			}
			nextCroc++;
			if (nextCroc >= maxCrocs) {
				nextCroc = 0;
			}
		}

		for (int i = 0; i < maxCrocs; i++) {
			float hideTimer = 30;
			// The surfacing croc counts appearanceTimer up to hideTimer (30 ticks) and then frees
			// the activeCroc slot.
			if (i == activeCroc) {
				if (pauseTimer <= 0) {
					crocs[i].appearanceTimer += 1 * FPStage.deltaTime;
				}
				if (crocs[i].appearanceTimer >= hideTimer) {
					activeCroc = -1;
				}
			} else if (crocs[i].body[0].sprite != null) {
				// A visible, circling croc builds jumpTimer by gameSpeed per tick and jumps once
				// it reaches max(220 - gameSpeed, 60), which is about 219 ticks at speed 1.
				if (crocs[i].state == CROC_STATE_NORMAL) {
					if (pauseTimer <= 0) {
						crocs[i].jumpTimer += gameSpeed * FPStage.deltaTime;
					}
					// time to jump in
					if (crocs[i].jumpTimer >= Mathf.Max((210 - gameSpeed) + 10, 60)) {
						crocs[i].jumpTimer = 0;
						crocs[i].state = CROC_STATE_JUMP;
						crocs[i].jumpTarget = -OUTER_CIRCLE;
					}
				} else if (crocs[i].state == CROC_STATE_JUMP) {
					if (pauseTimer <= 0) {
						// A jumping croc's radius falls by 4 × gameSpeed - 2 per tick, which is 2
						// at speed 1, and is clamped at the target.
						crocs[i].radius = Mathf.Max(crocs[i].radius - (gameSpeed * 4 * FPStage.deltaTime) + (2 * FPStage.deltaTime), crocs[i].jumpTarget);
					}
					if (crocs[i].radius <= crocs[i].jumpTarget) {
						// As with the frog, the sign flip and the +180 keep the croc's landing
						// point the same. Its circling direction also reverses.
						crocs[i].radius = -crocs[i].jumpTarget;
						crocs[i].angle += 180;
						if (crocs[i].angle >= 360) {
							crocs[i].angle -= 360;
						}
						// reverse direction
						crocs[i].moveDirection *= -1;

						crocs[i].state = CROC_STATE_NORMAL;
					}
				}
			}
			// Each live segment gets a target position this frame. The head is placed on its
			// circle, and every other segment eases toward the segment ahead of it.
			for (int j = 0; j < crocs[i].body.Length; j++) {
				if (crocs[i].deathTimer <= 0) {
					float adjust = 0;
					if (j == crocs[i].body.Length - 1) {
						adjust = -48;
					}
					float tX = 0, tY = 0, tZ = 0, intervalDistance = 10f;
					// Nudging a zero radius avoids a division by zero in the head formula and in
					// the angle step below.
					if (crocs[i].radius == 0) {
						crocs[i].radius = 0.001f;
					}
					if (crocs[i].state == CROC_STATE_NORMAL) {
						// The easing moves each segment 1/n of the gap per frame, not per tick. At
						// speed 1, n = 15 / 1.6 = 9.375, so about 10.7% of the gap.
						intervalDistance = 15 / (gameSpeed * 1.6f);
						if (j == 0) {
							tX = pond.transform.position.x + Mathf.Cos(Mathf.Deg2Rad * (crocs[i].angle - (j * ((768 + adjust) / crocs[i].radius)))) * crocs[i].radius;
							tY = pond.transform.position.y + Mathf.Sin(Mathf.Deg2Rad * (crocs[i].angle - (j * ((768 + adjust) / crocs[i].radius)))) * crocs[i].radius;
						} else {
							tX = (crocs[i].body[j].transform.position.x * (intervalDistance - 1) + crocs[i].body[j - 1].transform.position.x) / intervalDistance;
							tY = (crocs[i].body[j].transform.position.y * (intervalDistance - 1) + crocs[i].body[j - 1].transform.position.y) / intervalDistance;
						}
					} else if (crocs[i].state == CROC_STATE_JUMP) {
						// While jumping, n = 40 / (5 × gameSpeed), which is 8 at speed 1, so the
						// body trails more tightly.
						intervalDistance = 40 / (gameSpeed * 5);
						if (j == 0) {
							tX = pond.transform.position.x + Mathf.Cos(Mathf.Deg2Rad * crocs[i].angle) * (crocs[i].radius + (j * 12) + (adjust / 10));
							tY = pond.transform.position.y + Mathf.Sin(Mathf.Deg2Rad * crocs[i].angle) * (crocs[i].radius + (j * 12) + (adjust / 10));
						} else {
							tX = (crocs[i].body[j].transform.position.x * (intervalDistance - 1) + crocs[i].body[j - 1].transform.position.x) / intervalDistance;
							tY = (crocs[i].body[j].transform.position.y * (intervalDistance - 1) + crocs[i].body[j - 1].transform.position.y) / intervalDistance;
						}
					}

					// Positions are held during hit-stop.
					if (pauseTimer <= 0) {
						crocs[i].body[j].transform.position = new Vector3(tX, tY, tZ);
					}
					// Once surfaced, any segment without a sprite snaps to the head before being
					// shown, so the body unfurls from the head. The head splashes and plays the
					// spawn sound. Sprites switch to green while the frog is armed.
					if (crocs[i].appearanceTimer >= hideTimer) {
						if (crocs[i].body[j].sprite == null) {
							crocs[i].body[j].transform.position = crocs[i].body[0].transform.position;
							if (j == 0) {
								Splash(crocs[i].body[j].transform.position);
								FPAudio.PlayStaticSfx(sfxCrocSpawn);
							}
						}
						if (j == crocs[i].body.Length - 1) {
							if (playerIsArmed) {
								crocs[i].body[j].sprite = spriteGreenCrocTail;
							} else {
								crocs[i].body[j].sprite = spriteCrocTail;
							}
						} else {
							if (playerIsArmed) {
								crocs[i].body[j].sprite = spriteGreenCrocBody;
							} else {
								crocs[i].body[j].sprite = spriteCrocBody;
							}
						}
					}
					// A jumping croc faces along its radius. A circling croc faces its direction
					// of travel, 90 degrees off the radius.
					if (crocs[i].body[0].sprite != null) {
						float ang = 0;
						if (crocs[i].state == CROC_STATE_JUMP) {
							ang = Mathf.Repeat(crocs[i].angle, 360);
						} else {
							if (crocs[i].moveDirection == 1) {
								ang = Mathf.Repeat(crocs[i].angle - 90, 360);
							} else {
								ang = Mathf.Repeat(crocs[i].angle + 90, 360);
							}
						}
						if (playerIsArmed) {
							SetSpriteRotation(crocs[i].body[0], spriteGreenCrocHead, ang);
						} else {
							SetSpriteRotation(crocs[i].body[0], spriteCrocHead, ang);
						}
					}
					if (pauseTimer <= 0) {
						if (crocs[i].appearanceTimer >= hideTimer && crocs[i].body[j].sprite != null) {
							// Only fully surfaced, visible segments collide, using a 10-unit box.
							// An unarmed frog dies on any segment except the tail. An armed frog
							// dies only when it touches a head while on the ring.
							if (CollisionCheck(player.gameObject, crocs[i].body[j].gameObject, 10)) {
								// collision and death
								if (playerIsArmed) {
									// kill croc
									if (playerState == PLAYER_STATE_JUMP && playerRadius < 80) {
										// A knockout needs an armed frog that is mid-jump and more
										// than 16 units inside the ring. It starts the croc's
										// death sequence and a 20-tick hit-stop.
										crocs[i].body[0].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
										crocs[i].body[0].sprite = spriteGreenCrocHeadKO;
										crocs[i].deathTimer = 1;
										pauseTimer = 20;
										// Example: the first knockout in a level pays 100 and the
										// second in the same jump pays 200. A later jump's first
										// knockout pays nothing, because scoreCombo 0 is below
										// maxChain 2.
										if (scoreCombo >= maxChain) {
											playerScore += (100 * (scoreCombo + 1));
											maxChain++;
											ShowPoints(crocs[i].body[j].transform.position, (100 * (scoreCombo + 1)));
										}
										scoreCombo++;
										FPAudio.PlayStaticSfx(sfxCrocKO);
									} else if (playerState == PLAYER_STATE_NORMAL && j == 0) {
										// instant death, nuff said
										state = State_Death;
									}
								} else {
									if (j != crocs[i].body.Length - 1) {
										state = State_Death;
									}
								}
							}
						}
					}
				} else {
					// deathTimer is advanced inside the segment loop, so it grows body.Length
					// times per frame. It also runs during hit-stop.
					crocs[i].deathTimer += 1 * FPStage.deltaTime;
					// Segments sink from the tail toward the head. With 5 segments, the tail goes
					// at 20 and the head at 60.
					if (crocs[i].body[j].sprite != null && crocs[i].deathTimer >= ((crocs[i].body.Length * 10) - (j * 10) + 10)) {
						Splash(crocs[i].body[j].transform.position);
						crocs[i].body[j].sprite = null;
					}
					if (crocs[i].deathTimer >= (crocs[i].body.Length * 10) + 30) {
						crocs[i].deathTimer = 0;
						crocs[i].appearanceTimer = 0;
						crocs[i].jumpTimer = 0;
						// A negative start radius makes the croc reappear on the far side of its
						// start point, and its cleared timers mean it has to surface again.
						crocs[i].radius = -crocs[i].startRadius;
						crocs[i].state = CROC_STATE_NORMAL;
					}
				}
			}

			if (pauseTimer <= 0) {
				if (crocs[i].state == CROC_STATE_NORMAL) {
					if (crocs[i].appearanceTimer <= 0 || crocs[i].appearanceTimer >= hideTimer) {
						// At radius 96 and speed 1 a croc turns 1 degree per tick. It does not
						// move while it is partway through surfacing.
						crocs[i].angle += (24 / crocs[i].radius) * (gameSpeed * 4) * crocs[i].moveDirection * FPStage.deltaTime;
					}
				}
			}
			// Only the upper wrap is applied here. Negative angles are left as they are, and head
			// rotation copes with them through Mathf.Repeat.
			if (crocs[i].angle >= 360) {
				crocs[i].angle -= 360;
			}
		}
	}

	/// <summary>
	/// Each splash shows spriteSplash frames for 10 ticks apiece and is destroyed after the last
	/// one.
	/// </summary>
	void SplashUpdate() {
		for (int i = 0; i < splashTimer.Length; i++) {
			if (splashes[i] != null) {
				if (splashTimer[i] < spriteSplash.Length * 10) {
					splashTimer[i] += 1 * FPStage.deltaTime;
					splashes[i].sprite = spriteSplash[Mathf.Min((int)(splashTimer[i] / 10), spriteSplash.Length - 1)];
					if (splashTimer[i] >= spriteSplash.Length * 10) {
						Destroy(splashes[i]);
					}
				}
			}
		}

		// Score popups stay hidden until tick 40, are shown until tick 100, and are then
		// destroyed.
		for (int i = 0; i < pointTimer.Length; i++) {
			if (points[i] != null) {
				if (pointTimer[i] < 100) {
					pointTimer[i] += 1 * FPStage.deltaTime;
					if (pointTimer[i] >= 100) {
						Destroy(points[i]);
					} else if (pointTimer[i] > 40) {
						points[i].enabled = true;
					}
				}
			}
		}
	}

}
