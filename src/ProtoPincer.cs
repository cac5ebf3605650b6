/*
 * Runs a boss enemy as a state machine: the `state` delegate is called once per frame from
 * `Update`, and each state method moves the boss, checks for player hits and then calls
 * `InteractWithObjects` and `ShaderUpdate`. The boss waits as a ball until a player enters
 * `engageRange` around its start position. It then rises, bounces around in ball form, drops down
 * to walk, and cycles claw, slam and kick attacks. Each time health falls another 50 below the
 * last threshold, the boss flinches back into ball form. The single `genericTimer` is shared by
 * every state, so each transition resets or seeds it.
 */
using UnityEngine;

public class ProtoPincer : FPBaseEnemy {
	/// <summary>
	/// Stays -1 until `Start` registers the type, and `ResetStaticVars` puts it back to -1.
	/// </summary>
	public static int classID = -1;

	[Header ("Boss Settings")]
	public FPActivationMode engageType = FPActivationMode.ALWAYS_ACTIVE;
	/// <summary>
	/// Box offsets added to the recorded start position; a player strictly inside the box activates
	/// the boss.
	/// </summary>
	public FPHitBox engageRange;
	/// <summary>
	/// Added to `start.y` while waiting; `State_Initialize` then rises back up to `start.y`.
	/// </summary>
	public float startYOffset = 0;

	/// <summary>
	/// Contact box used against players in ball mode and in the claw and kick states.
	/// </summary>
	public FPHitBox		hbAttack;
	/// <summary>
	/// `leftBoundary` and `rightBoundary` are offsets from `start.x` at which `Movement` turns the
	/// walk around.
	/// </summary>
	public float		leftBoundary 	= 0;
	public float		rightBoundary 	= 0;
	public float		walkSpeed 		= 1;
	/// <summary>
	/// Fixes the first launch speed from `State_Initialize` at 12; launches from
	/// `State_BallModeEnter` still use the health-based formula.
	/// </summary>
	public bool			slowBounces;

	[Header ("Child Settings")]
	public GameObject		body;
	public BossWeakpoint	childLeftEye;
	public BossWeakpoint	childRightEye;
	public GameObject		deathExplosion;
	/// <summary>
	/// Ball-mode time, counted in `genericTimer`, after which the next ground bounce ends ball
	/// mode.
	/// </summary>
	public float			bounceDuration = 150;

	[Header ("Projectile Settings")]
	public RuntimeAnimatorController	bulletAnimator;

	[Header ("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header ("Theme Song")]
	public AudioClip	bgmBoss;
	
	[Header ("Sfx Settings")]
	public AudioClip sfxStep;
	public AudioClip sfxBallFormEnter;
	public AudioClip sfxBallFormExit;
	public AudioClip sfxRebound;
	public AudioClip sfxSlamAttack;
	public AudioClip sfxHitGround;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;
	
	/// <summary>
	/// Set once in `State_Default`; flinch checks and the engage-box gizmo depend on it.
	/// </summary>
	bool	bossActivated;

	/// <summary>
	/// Lets the gizmo anchor the engage box to the recorded start once `Start` has run, instead of
	/// the current transform.
	/// </summary>
	bool	startPositionReceived;
	Vector2	start;
	float	startHealth;

	Animator animator;

	/// <summary>
	/// Per-state counter; in `State_Initialize` it doubles as the upward speed.
	/// </summary>
	float genericTimer;

	/// <summary>
	/// True when the target player is at or right of the boss's x position.
	/// </summary>
	bool clawDirection;
	bool wallCollision;
	float targetX;

	/// <summary>
	/// Either 1 or -1, multiplied into `groundVel` by `Movement`.
	/// </summary>
	float walkDirection = 1;

	FPPlayer	targetPlayer;

	/// <summary>
	/// Counted down in `ShaderUpdate`; while it is positive the flash material is shown.
	/// </summary>
	float	flashTime;
	bool	flashing;

	/// <summary>
	/// Attack counter: claw, slam and kick each raise it when they finish, and choosing the kick
	/// resets it to 0.
	/// </summary>
	int		nextAction;
	bool	genericFlag;

	/// <summary>
	/// Starts 50 below the starting health and drops 50 per flinch; it also raises ball speed as it
	/// falls.
	/// </summary>
	float	healthToFlinch;
	/// <summary>
	/// Set after each bounce to block more rebounds and gravity for 12 or 13 frames.
	/// </summary>
	float	hitStun;

	float	explodeTimer;

	SpriteTrail	trailEffect;

	/// <summary>
	/// Time spent touching a wall, accumulated in `Movement`; after 10 it forces a turn.
	/// </summary>
	float wallTimer;

	/// <summary>
	/// Editor gizmos draw each box as four lines offset from the transform: the weakpoint in dark
	/// red, the attack box in white and the engage box in orange.
	/// </summary>
	void OnDrawGizmosSelected() {
		Vector3 p1 = new Vector3();
		p1.z = 0;
		Vector3 p2 = new Vector3();
		p2.z = 0;
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color (0.75f, 0, 0, 1);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.bottom;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.left;
			p2.x = transform.position.x + hbWeakpoint.left;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbWeakpoint.right;
			p2.x = transform.position.x + hbWeakpoint.right;
			p1.y = transform.position.y + hbWeakpoint.top;
			p2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(p1, p2);
		}
		if (hbAttack.visible) {
			Gizmos.color = new Color (1, 1, 1, 1);
			p1.x = transform.position.x + hbAttack.left;
			p2.x = transform.position.x + hbAttack.right;
			p1.y = transform.position.y + hbAttack.top;
			p2.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbAttack.left;
			p2.x = transform.position.x + hbAttack.right;
			p1.y = transform.position.y + hbAttack.bottom;
			p2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbAttack.left;
			p2.x = transform.position.x + hbAttack.left;
			p1.y = transform.position.y + hbAttack.top;
			p2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(p1, p2);
			p1.x = transform.position.x + hbAttack.right;
			p2.x = transform.position.x + hbAttack.right;
			p1.y = transform.position.y + hbAttack.top;
			p2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(p1, p2);
		}
		// Reduces to "not yet activated", because `bossActivated` can only become true after
		// `Start` has set `startPositionReceived`.
		if (!startPositionReceived || (startPositionReceived) && (!bossActivated)) {
			if (engageRange.visible) {
				Gizmos.color = new Color (1, 0.75f, 0, 1);
				Vector2 dp = startPositionReceived ? start : new Vector2 (transform.position.x, transform.position.y);
				p1.x = dp.x + engageRange.left;
				p2.x = dp.x + engageRange.right;
				p1.y = dp.y + engageRange.top;
				p2.y = dp.y + engageRange.top;
				Gizmos.DrawLine(p1, p2);
				p1.x = dp.x + engageRange.left;
				p2.x = dp.x + engageRange.right;
				p1.y = dp.y + engageRange.bottom;
				p2.y = dp.y + engageRange.bottom;
				Gizmos.DrawLine(p1, p2);
				p1.x = dp.x + engageRange.left;
				p2.x = dp.x + engageRange.left;
				p1.y = dp.y + engageRange.top;
				p2.y = dp.y + engageRange.bottom;
				Gizmos.DrawLine(p1, p2);
				p1.x = dp.x + engageRange.right;
				p2.x = dp.x + engageRange.right;
				p1.y = dp.y + engageRange.top;
				p2.y = dp.y + engageRange.bottom;
				Gizmos.DrawLine(p1, p2);
			}
		}
	}

	/// <summary>
	/// Records the spawn point as `start`, moves the boss to the waiting height and keeps the full
	/// health so activation can restore it.
	/// </summary>
	void Start () {
		base.Start ();
		start.x = transform.position.x;
		start.y = transform.position.y;
		startPositionReceived = true;
		position.y = start.y + startYOffset;
		UpdateTransform();
		startHealth = health;
		// Example: 200 health gives a first flinch at 150.
		healthToFlinch = health - 50;

		state = new FPObjectState (State_Default);
		animator = GetComponent<Animator>();
		trailEffect = GetComponent<SpriteTrail>();
		
		// Registration gives the type its pool id, and this object takes the same id.
		classID = FPStage.RegisterObjectType(this, GetType());

		this.objectID = classID;
	}

	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// Does nothing until stage objects are registered, then counts down invincibility and runs the
	/// current state.
	/// </summary>
	void Update () {
		if (!FPStage.objectsRegistered)
			return;
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;
		
		if (FPStage.objectsRegistered) {
			if (state != null) state();
		}

		if (targetPlayer == null) {
			// Looks up a target only while none is held, with a search radius large enough to
			// cover the stage.
			targetPlayer = FPStage.FindNearestPlayer(this, 100000);
		}
	}

	/// <summary>
	/// Applies the frame's damage result, then handles flinching, eye-hit blinking and a
	/// zero-health fallback into the death state.
	/// </summary>
	void InteractWithObjects () {
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
				break;
			case BLOCKED:
				FPAudio.PlaySfx(sfxBlock);
				break;
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				state = new FPObjectState (State_Death);
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				
				if (trailEffect != null) {
					trailEffect.DisableTrail();
				}
				// Clears the marker that this boss sets on the save manager whenever it hurts a
				// player.
				if (FPSaveManager.previousBoss == "ProtoPincer") {
					FPSaveManager.previousBoss = "";
				}
				break;
		}

		if (bossActivated) {
			// Example: with a threshold of 150, health 140 lowers the threshold to 100, makes both
			// eyes invincible and flashing for 60 frames, and sends the walking or attack states
			// into ball form. Only one threshold is consumed per call, so a hit that crosses two
			// flinches again on the next frame.
			if (health <= healthToFlinch) {
				healthToFlinch -= 50;
				childLeftEye.invincibility = 60;
				childRightEye.invincibility = 60;
				childLeftEye.flashTime = 60;
				childRightEye.flashTime = 60;
				FPAudio.PlaySfx(FPAudio.SFX_HIT_BOSS);
				if (state == State_Walking || state == State_Claw || state == State_Slam || state == State_Kick) {
					state = new FPObjectState(State_BallModeEnter);
					genericTimer = 0;
					FPExtensions.SetSpeed(animator, 1);
					FPAudio.PlaySfx(sfxBallFormEnter);
				}
			}
		}

		// While an eye's invincibility is above 5, the body flashes on frames where that value
		// modulo 4 is below 1, which gives a blink.
		if ((childLeftEye.invincibility > 5) && (((childLeftEye.invincibility) % 4) < 1)) {
			flashTime = 2;
		}
		if ((childRightEye.invincibility > 5) && (((childRightEye.invincibility) % 4) < 1)) {
			flashTime = 2;
		}

		// Catches zero health reached without a KILLED result. Setting the timer to 35 skips half
		// of the first death phase; with boss music set, the music stops and the game runs at
		// quarter speed.
		if (state != State_Death) {
			if (health <= 0) {
				FPAudio.PlaySfx(sfxKO);
				genericTimer = 35;
				if (bgmBoss != null) {
					FPAudio.StopMusic();
					FPStage.SetGameSpeed(0.25f);
				}
				state = new FPObjectState(State_Death);
			}
		}
	}

	/// <summary>
	/// Swaps renderer material to the low-flash material while `flashTime` is positive and back to
	/// the default afterwards; the `flashing` flag limits each swap to the moment the state
	/// changes.
	/// </summary>
	void ShaderUpdate () {
		if (this != null) {
			if (flashTime > 0) {
				flashTime -= FPStage.deltaTime;
				if (!flashing) {
					for (int i = 0;i < GetComponentsInChildren<Renderer>().Length;i++) {
						GetComponentsInChildren<Renderer>()[0].material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
					}
					flashing = true;
				}
			} else {
				if (flashing) {
					for (int i = 0;i < GetComponentsInChildren<Renderer>().Length;i++) {
						GetComponentsInChildren<Renderer>()[0].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					}
					flashing = false;
				}
			}
		}
	}

/// STATES

	void State_Default () {
		// Waits in ball form at the offset height. Activation needs a target player strictly
		// inside `engageRange` around `start`, then restores full health and switches to
		// `State_Initialize`.
		animator.Play("Ball");
		position.y = start.y + startYOffset;
		if (!bossActivated) {
			if (targetPlayer != null) {
				if ((start.x + engageRange.left < targetPlayer.position.x) && (targetPlayer.position.x < start.x + engageRange.right) && (start.y + engageRange.bottom < targetPlayer.position.y) && (targetPlayer.position.y < start.y + engageRange.top)) {
					bossActivated = true;
					FPBossHud mainHud = GetComponent<FPBossHud>();
					if (mainHud != null){
						mainHud.MoveIn();
					}
					health = startHealth;
					state = new FPObjectState(State_Initialize);
					activationMode = engageType;
				}
			}
		} else {
			animator.Play("Default");
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 30) {
				// Gives low health a head start toward the 120 walking threshold. Example: health
				// 40 seeds 50, while health 90 or more seeds 0.
				genericTimer = 90 - Mathf.Min(health, 90);
				state = new FPObjectState (State_Walking);
			}
			InteractWithObjects();
			ShaderUpdate();
		}
	}

	/// <summary>
	/// While below `start.y` the boss rises at a fixed 16 per frame. After that, `genericTimer`
	/// acts as an upward speed that decays by 0.75 per frame, climbing about 170 more units before
	/// the ball launches.
	/// </summary>
	void State_Initialize () {
		animator.Play("Ball");
		FPExtensions.SetSpeed(animator, 1);
		if (position.y < start.y) {
			genericTimer = 16;
			position.y += genericTimer * FPStage.deltaTime;
		} else {
			genericTimer-=0.75f * FPStage.deltaTime;
			position.y += genericTimer * FPStage.deltaTime;
			
			if (genericTimer <= 0) {
				genericTimer = 0;
				state = new FPObjectState (State_BallMode);
				if (trailEffect != null) {
					trailEffect.enabled = true;
					trailEffect.EnableTrail();
				}
				// Example: a threshold of 150 gives 10 + 50 × 0.05 = 12.5, and each further flinch
				// adds 2.5.
				float speed = 10 + ((200 - healthToFlinch) * 0.05f);
				if (slowBounces) {
					speed = 12;
				}
				velocity = new Vector2 (speed, speed);
				if (bgmBoss != null) {
					FPAudio.PlayMusic(bgmBoss, 0f);
				}
			}			
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Bounces as a ball and hurts players on contact. Motion and the animation pause while
	/// `hitStun` is above 10 or either eye is still invincible, unless the left eye's flash is
	/// above 4.
	/// </summary>
	void State_BallMode () {

		if (bgmBoss != null) {
			FPCamera.stageCamera.RequestZoom(FPCamera.stageCamera.GetStandardZoomIncrementedValue(), FPCamera.ZoomPriority_Medium);
		}
		animator.Play("Ball");
		halfHeight = 64;
		genericTimer += FPStage.deltaTime;
		if (((hitStun <= 10) && (childLeftEye.invincibility <= 4) && (childRightEye.invincibility <= 4)) || childLeftEye.flashTime > 4) {
			FPExtensions.SetSpeed(animator, 2);
			onGround = false;
			float speed = 10 + ((200 - healthToFlinch) * 0.05f);
			// Restores any velocity component that has dropped to zero, so the ball cannot stall
			// on an axis.
			if (velocity.x == 0) {
				velocity.x = speed;
			}
			if (velocity.y == 0) {
				velocity.y = speed;
			}
			Process360Movement ();
			// During `hitStun` gravity and rebounds are skipped, so a surface that is still
			// touching cannot flip the velocity again on the next frame.
			if (hitStun <= 0) {
				velocity.y -= 0.5f * FPStage.deltaTime;
				if (colliderWall != null) {
					hitStun = 12;
					// Reflects the velocity held before this frame's movement.
					velocity.x = -prevVelocity.x;
					FPAudio.PlaySfx(sfxRebound);
				}
				if (colliderRoof != null) {
					hitStun = 12;
					velocity.y = -prevVelocity.y;
					FPAudio.PlaySfx(sfxRebound);
				} else if (colliderGround != null) {
					hitStun = 13;
					velocity.y = speed;
					FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 20);
					StingerBomb bomb = (StingerBomb)FPStage.CreateStageObject (StingerBomb.classID, position.x, position.y - 56);
					bomb.explodeTimer = 999;
					bomb.faction = faction;

					// Ball mode ends only on a floor bounce once `bounceDuration` has passed,
					// leaving with a small hop and half the horizontal speed.
					if (genericTimer > bounceDuration) {
						if (trailEffect != null) {
							trailEffect.DisableTrail();
						}
						state = new FPObjectState(State_BallModeExit);
						velocity.y = 8;
						velocity.x *= 0.5f;
						onGround = false;
						FPExtensions.SetSpeed(animator, 1);
						genericTimer = 0;
						FPAudio.PlaySfx(sfxBallFormExit);
					}
				}
			}
			
			FPBaseObject target = null;
			// Each overlapping player without invincibility takes one point of damage, with
			// knockback equal to 0.6 of the ball's velocity.
			while (FPStage.ForEach(FPPlayer.classID, ref target)) {
				FPPlayer ptarget = (FPPlayer)target;
				if ((FPCollision.CheckOOBB (this, hbAttack, target, ptarget.hbTouch))) {
					if (ptarget.invincibilityTime <= 0) {
						ptarget.healthDamage++;
						ptarget.hurtKnockbackX = velocity.x * 0.6f;
						ptarget.hurtKnockbackY = velocity.y * 0.6f;
						ptarget.Action_HitSpark(this);
						FPSaveManager.previousBoss = "ProtoPincer";
					}
				}
			}
		} else {
			FPExtensions.SetSpeed(animator, 0);
		}
		
		if (hitStun > 0) {
			hitStun -= FPStage.deltaTime;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Falls with its own gravity of 0.5 until grounded and no longer rising. It then plays the
	/// exit animation in place and walks once more than 5 frames have passed and the animation has
	/// finished.
	/// </summary>
	void State_BallModeExit () {
		if (onGround && (velocity.y <= 0)) {
			animator.Play("Ball_Exit");
			velocity.x = 0;
			groundVel = 0;
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 5) {
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
					state = new FPObjectState(State_Walking);
					genericTimer = 0;
				}
			}
		} else {
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
			if (velocity.y < 0) {
				// Switches to the taller half-height once descending.
				halfHeight = 88;
			}
		}
		FPExtensions.SetSpeed(animator, 1);
		Process360Movement ();
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Stands still for the enter animation, then launches with the health-based speed. This state
	/// doesn't call `InteractWithObjects`, so damage and death checks wait until ball mode.
	/// </summary>
	void State_BallModeEnter () {

		if (bgmBoss != null) {
			FPCamera.stageCamera.RequestZoom(FPCamera.stageCamera.GetStandardZoomIncrementedValue(), FPCamera.ZoomPriority_Medium);
		}
		
		halfHeight = 64;
		animator.Play("Ball_Enter");
		FPExtensions.SetSpeed(animator, 1);
		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				genericTimer = 0;
				if (trailEffect != null) {
					trailEffect.EnableTrail();
				}
				state = new FPObjectState(State_BallMode);
				float speed = 10 + ((200 - healthToFlinch) * 0.05f);
				velocity = new Vector2 (speed, speed);
			}
		}
		ShaderUpdate();
	}

	/// <summary>
	/// The timer advances 1 per frame, or 3 per frame within 160 units of the player horizontally.
	/// The 120 threshold is therefore reached in 120 frames far away and in 40 frames up close, and
	/// the animation cycle must finish before an attack starts.
	/// </summary>
	void State_Walking () {
		animator.Play("Walk");

		genericTimer += FPStage.deltaTime;
		if ((position.x > (targetPlayer.position.x - 160)) && (position.x < (targetPlayer.position.x + 160))) {
			genericTimer += (2) * FPStage.deltaTime;
		}
		
		if (targetPlayer != null) {
			if (position.x > targetPlayer.position.x) {
				clawDirection = false;
			} else {
				clawDirection = true;
			}
		}

		if (genericTimer > 120) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				FPExtensions.SetSpeed(animator, 1);
				// Trace: 0 claw, 1 claw, 2 slam, 3 claw, 4 kick, which resets to 0. The kick's
				// finish then raises it to 1, so later cycles run slam, claw, kick, claw.
				switch (nextAction) {
					case 0:
					case 1:
						genericTimer = 0;
						state = new FPObjectState (State_Claw);
						break;
					case 2:
						genericTimer = 0;
						state = new FPObjectState (State_Slam);
						FPAudio.PlaySfx(sfxSlamAttack);
						break;
					case 3:
						genericTimer = 0;
						state = new FPObjectState (State_Claw);
						break;
					case 4:
						genericTimer = 0;
						state = new FPObjectState (State_Kick);
						nextAction = 0;
						break;
				}
			}
		}

		// Same freeze rule as ball mode: walking stops while an eye is still invincible.
		if (((childLeftEye.invincibility <= 4) && (childRightEye.invincibility <= 4)) || childLeftEye.flashTime > 4) {
			FPExtensions.SetSpeed(animator, walkSpeed);
			Process360Movement();
		} else {
			FPExtensions.SetSpeed(animator, 0);
		}
		InteractWithObjects();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// Swipes on the side chosen by the last walking frame. It returns to walking once more than 5
	/// frames have passed and the animation is done, advancing `nextAction`.
	/// </summary>
	void State_Claw () {
		if (clawDirection) {
			animator.Play("RightClaw");
		} else {
			animator.Play("LeftClaw");
		}
		FPExtensions.SetSpeed(animator, 1);
		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				state = new FPObjectState (State_Walking);
				nextAction++;
				genericTimer = 0;
			}
		}
		
		// A hit deals half a point of damage and fixed knockback: 6 in the claw direction and 6
		// upward.
		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target)) {
			FPPlayer ptarget = (FPPlayer)target;
			if ((FPCollision.CheckOOBB (this, hbAttack, target, ptarget.hbTouch))) {
				if (ptarget.invincibilityTime <= 0) {
					ptarget.healthDamage += 0.5f;
					if (clawDirection) {
						ptarget.hurtKnockbackX = 6;
					} else {
						ptarget.hurtKnockbackX = -6;
					}
					ptarget.hurtKnockbackY = 6;
					ptarget.Action_HitSpark(this);
					FPSaveManager.previousBoss = "ProtoPincer";
				}
			}
		}

		Process360Movement();
		InteractWithObjects();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// Stands and kicks. The completion rule and `nextAction` advance are the same as for the claw.
	/// </summary>
	void State_Kick () {
		animator.Play("Kick");
		FPExtensions.SetSpeed(animator, 1);
		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				state = new FPObjectState (State_Walking);
				nextAction++;
				genericTimer = 0;
			}
		}
		
		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target)) {
			FPPlayer ptarget = (FPPlayer)target;
			if ((FPCollision.CheckOOBB (this, hbAttack, target, ptarget.hbTouch))) {
				if (ptarget.invincibilityTime <= 0) {
					// Stun is applied only when the player's `guardTime` is 15 or less.
					if (ptarget.guardTime <= 15) {
						ptarget.hitStun = 4;
					}
					// `Vector2.Angle` is unsigned from 0 to 180. A player directly right gives
					// knockback (-5, 3), and one directly above gives (0, -2).
					ptarget.hurtKnockbackX = Mathf.Cos((Mathf.Deg2Rad) * Vector2.Angle(Vector2.right, ptarget.position - position)) * -5;
					ptarget.hurtKnockbackY = (Mathf.Sin((Mathf.Deg2Rad) * Vector2.Angle(Vector2.right, ptarget.position - position)) * -5) + 3;
					ptarget.healthDamage += 0.5f;
					ptarget.Action_HitSpark(this);
					FPSaveManager.previousBoss = "ProtoPincer";
				} else if ((ptarget.state == ptarget.State_Hurt) && ((ptarget.invincibilityTime <= 54) && (ptarget.health > 0))) {
					if (ptarget.guardTime <= 15) {
						ptarget.hitStun = 4;
					}
					ptarget.hurtKnockbackX = Mathf.Cos((Mathf.Deg2Rad) * Vector2.Angle(Vector2.right, ptarget.position - position)) * -5;
					ptarget.hurtKnockbackY = (Mathf.Sin((Mathf.Deg2Rad) * Vector2.Angle(Vector2.right, ptarget.position - position)) * -5) + 3;
					ptarget.healthDamage += 0.1f;
					ptarget.invincibilityTime = 0;
					ptarget.Action_HitSpark(this);
					FPSaveManager.previousBoss = "ProtoPincer";
				}
			}
		}
		
		Process360Movement ();
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Plays the slam in place with the same completion rule; this state makes no player hit check
	/// of its own.
	/// </summary>
	void State_Slam () {
		animator.Play("Slam");
		FPExtensions.SetSpeed(animator, 1);
		velocity.x = 0;
		groundVel = 0;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 5) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
				state = new FPObjectState (State_Walking);
				nextAction++;
				genericTimer = 0;
			}
		}
		Process360Movement();
		InteractWithObjects();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// Three phases by timer: below 70, KO flashes and small explosions; from 70 to 280, ball-form
	/// bouncing with big explosions; from 280, dismantling and then removal at 330.
	/// </summary>
	void State_Death () {
		genericTimer += FPStage.deltaTime;
		if (genericTimer < 70) {
			animator.Play("KO");
			FPExtensions.SetSpeed(animator, 1);

			genericFlag = false;
			groundVel = 0;
			halfHeight = 64;
			velocity = new Vector2 (0, 0);
			childLeftEye.health = 0;
			childRightEye.health = 0;

			// Fires when the timer lands within 0.25 past a multiple of 2; the sound test below
			// uses multiples of 4.
			if (Mathf.Repeat(genericTimer, 2) < 0.25f) {
				flashTime = 2;
				FPStage.CreateStageObject(Explosion.classID, position.x + Random.Range(-24f, 24f), position.y + Random.Range(-24f, 24f));
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 5);
				
			}
			if (Mathf.Repeat(genericTimer, 4) < 0.25f) {
				// The integer `Random.Range` upper bound is exclusive, so index 0 or 1 is chosen.
				FPAudio.PlaySfx(FPAudio.SFX_EXPLODESMALL[Random.Range(0, 2)]);
			}
			
			
		} else if ((genericTimer >= 70) && (genericTimer < 280)) {
			
			// Restores normal game speed once, at the start of phase two.
			if (!genericFlag) {
				FPStage.SetGameSpeed(1);
				genericFlag = true;
			}
			animator.Play("Ball");
			FPExtensions.SetSpeed(animator, 2);

			explodeTimer += FPStage.deltaTime;
			if (explodeTimer > 8) {
				// The random reset puts the next big explosion 7 to 10 time units later.
				explodeTimer = Random.Range(-2f, 1f);
				flashTime = 4;
				Vector2 pos = new Vector2 (transform.position.x + Random.Range(-80f, 80f), transform.position.y + Random.Range(-80f, 80f));
				FPStage.CreateStageObject(Explosion.classID, pos.x, pos.y);
				FPAudio.PlayStaticSfx(sfxBigExplode);
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);
			}
			// Bouncing runs only when boss music is set, at speed 32. After 260, a roof hit also
			// steers the boss horizontally toward `start.x` at half speed.
			if (bgmBoss != null) {
				onGround = false;
				float speed = 32;
				if (velocity.x == 0) {
					velocity.x = speed;
				}
				if (velocity.y == 0) {
					velocity.y = speed;
				}
				Process360Movement ();
				if (colliderWall != null) {
					velocity.x = -prevVelocity.x;
				}
				if (colliderRoof != null) {
					velocity.y = -speed;
					if (genericTimer > 260) {
						if (position.x > start.x) {
							velocity.x = -speed * 0.5f;
						} else {
							velocity.x = speed * 0.5f;
						}
					}
				} else if (colliderGround != null) {
					if (genericTimer < 280) {
						velocity.y = speed;
						onGround = false;
					} else {
						onGround = true;
					}
				}
			}
			
		} else if (genericTimer >= 280) {
			// `genericFlag`, left true by phase two, makes this dismantle run once. Holding the
			// timer at 280 leaves 50 units before removal at 330.
			if (genericFlag) {
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 40);
				genericFlag = false;
				// The field is replaced by the spawned instance, which is then placed at the boss.
				deathExplosion = Instantiate(deathExplosion);
				deathExplosion.transform.position = transform.position;
				FPStage.DismantleBoss(body.gameObject, animator, new System.Type[] {GetType()});
				FPAudio.PlaySfx(sfxBossExplode);
				velocity = new Vector2(0, 0);
				genericTimer = 280;
			}
			if (genericTimer >= 330) {
				// The star card spawns only for a music-backed boss whose card type is registered,
				// and it is sent to the start position.
				if (bgmBoss != null && FPStage.ConfirmClassWithPoolTypeID(typeof(ItemStarCard), ItemStarCard.classID)) {
					ItemStarCard star = (ItemStarCard)FPStage.CreateStageObject(ItemStarCard.classID, position.x, position.y);
					star.targetPosition = new Vector2(start.x, start.y);
				}
				FPStage.CreateStageObject(Shade.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
			}
		}
		// Before 280, any frame not on the ground moves the boss down another 20 units.
		if (!onGround && (genericTimer < 280)) {
			position.y -= 20 * FPStage.deltaTime;
		}
		ShaderUpdate();
	}

	/// <summary>
	/// Turns right past the left boundary, or after pushing a wall for more than 10 while walking
	/// left; the right side is handled the same way. Example: distance 2, direction -1 and
	/// `walkSpeed` 1.5 give a `groundVel` of -3.
	/// </summary>
	void Movement (float distance) {
		if ((position.x < start.x + leftBoundary) || ((wallTimer > 10) && (walkDirection == -1))) {
			walkDirection = 1;
		}
		if ((position.x > start.x + rightBoundary) || ((wallTimer > 10) && (walkDirection == 1))) {
			walkDirection = -1;
		}
		groundVel = distance * walkDirection * walkSpeed;
		if (colliderWall != null) {
			wallTimer += FPStage.deltaTime;
		} else {
			wallTimer = 0;
		}
	}

	void PlaySound (AudioClip clip) {
		FPAudio.PlaySfx(clip);
	}

	/// <summary>
	/// Attaches a 64 × 200 warning box to this object for 120 frames. It is marked on the left side
	/// when facing right and on the right side otherwise.
	/// </summary>
	void CreateWarning () {
		Warning warning = (Warning)FPStage.CreateStageObject (Warning.classID, position.x, position.y);
		warning.parentObject = gameObject;
		warning.warningBoxSize.x = 64;
		warning.warningBoxSize.y = 200;
		warning.top = false;
		if (direction == FPDirection.FACING_RIGHT) {
			warning.left = true;
			warning.right = false;
		} else {
			warning.left = false;
			warning.right = true;
		}
		warning.bottom = false;
		warning.duration = 120;
		warning.snapToParent = true;
		warning.parentOffset.x = 0;
		warning.parentOffset.y = 0;
	}

	/// <summary>
	/// Applies gravity of 0.375 while airborne and zeroes vertical speed on the ground.
	/// </summary>
	void FloorCheck () {
		if (onGround) {
			velocity.y = 0;
		} else {
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.375f * FPStage.deltaTime;
		}
	}

/// ACTION EVENTS

	void Action_StepSound () {
		FPAudio.PlaySfx(sfxStep);
	}
	
	/// <summary>
	/// Spawns a hit spark `yOffset` above the centre, jittered by up to 10 units each way.
	/// </summary>
	void Action_ClawSnap (float yOffset) {
		FPStage.CreateStageObject(HitSpark.classID, position.x + Random.Range(-10f, 10f), position.y + yOffset + Random.Range(-10f, 10f));
	}

	/// <summary>
	/// Drops one inert bomb 160 units to each side and 80 below, sharing this boss's faction.
	/// </summary>
	void Action_Shockwave () {
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 20);
		StingerBomb bomb = (StingerBomb)FPStage.CreateStageObject (StingerBomb.classID, position.x - 160, position.y - 80);
		bomb.explodeTimer = 999;
		bomb.faction = faction;
		bomb = (StingerBomb)FPStage.CreateStageObject (StingerBomb.classID, position.x + 160, position.y - 80);
		bomb.explodeTimer = 999;
		bomb.faction = faction;
	}

	void Action_Debris (int debrisIndex) {
		Debris debris = (Debris)FPStage.CreateStageObject (Debris.classID, position.x, position.y);
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);
		// With 4 sprites, index 0 centres at -8 + 0.5 × 4 = -6 (range -14 to 2), and index 3
		// centres at 6 (range -2 to 14). Faster sideways debris is thrown less high.
		debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((debrisIndex + 0.5f) * (16f / debrisSprites.Length));
		debris.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[debrisIndex];
		debris.playSound = true;
	}
}
