/*
 * Runs a boss version of Carol as a state machine: Update and LateUpdate handle shared per-frame
 * work, while the current state method handles movement and attacks. The states cycle between
 * idle, running, jumping into a punch combo or pounce, rolling into a claw, and throwing a jump
 * disc. After a throw, the boss can warp to the disc: Action_Carol_JumpDiscWarp hands control to
 * State_JumpDiscWarp, which flies the boss to the disc and ends in a burst. nextAttack,
 * genericTimer, combo and energy carry the choice of the next move from one state to the next.
 * InteractWithObjects handles flinching, knockout and damage results, and CheckBoundaries turns
 * movement into left and right input.
 */
using UnityEngine;

public class PlayerBossCarol : PlayerBoss
{
	/// <summary>
	/// Stays -1 until Start registers the type with FPStage, and ResetStaticVars sets it back to
	/// -1.
	/// </summary>
	public static int classID = -1;

	[Header("Boss Settings")]
	public FPHitBox walkRange;
	/// <summary>
	/// Used in two ways: as the horizontal distance past which a running boss turns back toward its
	/// target, and as the search radius for enemies when the boss is on the "Player" side.
	/// </summary>
	public float pursuitRange;
	/// <summary>
	/// Only read when faction is "Player"; any other faction chases the nearest FPPlayer instead.
	/// </summary>
	public FPBaseObject targetToPursue;
	#region Audio Clips
	public AudioClip sfxPounce;
	public AudioClip sfxWallCling;
	public AudioClip sfxRolling;
	public AudioClip sfxJumpDiscThrow;
	public AudioClip sfxJumpDiscWarp;
	public AudioClip sfxJumpDiscBurst;
	#endregion
	#region Variables
	[HideInInspector] public CarolJumpDisc carolJumpDisc;
	/// <summary>
	/// Random roll from 0 to 2 made when a punch combo ends; 0 sends the boss to State_Idle and any
	/// other value to State_Running.
	/// </summary>
	private int nextMotion;
	/// <summary>
	/// Counts the punches chained in State_Punch; 7 or more ends the combo, and Pounce and Rolling
	/// set it to 9 so only a single attack animation plays.
	/// </summary>
	private int comboState;
	#endregion
	#region Jump Disc Warp Variables
	/// <summary>
	/// Warp time budget in FPStage time units; genericTimer counts down from this value during
	/// State_JumpDiscWarp.
	/// </summary>
	protected static readonly float SINGLE_CarolDiscWarp_TimeLimit = 25f;
	/// <summary>
	/// Lower and upper limits on the speed at which the boss flies toward the disc.
	/// </summary>
	protected static readonly float SINGLE_CarolDiscWarp_MinVelocity = 4f;
	protected static readonly float SINGLE_CarolDiscWarp_MaxVelocity = 16f;
	/// <summary>
	/// How long the boss pauses after a throw, while the disc's target is still up, before it tries
	/// to warp.
	/// </summary>
	protected static readonly float SINGLE_CarolDiscWarp_WaitBeforeWarping = 15f;
	/// <summary>
	/// Horizontal speed magnitude saved when the warp starts, so the exit burst can give that speed
	/// back.
	/// </summary>
	private float storedVelocity;
	private float timerPauseBeforeWarping;
	#endregion
	
	/// <summary>
	/// Draws walkRange as a rectangle around the current transform in the editor, but at runtime
	/// CheckBoundaries measures the range from start.x.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 v1;
		v1.z = 0.0f;
		Vector3 v2;
		v2.z = 0.0f;
		if (this.walkRange.visible)
		{
			Gizmos.color = new Color(1f, 1f, 1f, 1f);
			v1.x = base.transform.position.x + this.walkRange.left;
			v2.x = base.transform.position.x + this.walkRange.right;
			v1.y = base.transform.position.y + this.walkRange.top;
			v2.y = base.transform.position.y + this.walkRange.top;
			Gizmos.DrawLine(v1, v2);
			v1.x = base.transform.position.x + this.walkRange.left;
			v2.x = base.transform.position.x + this.walkRange.right;
			v1.y = base.transform.position.y + this.walkRange.bottom;
			v2.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = base.transform.position.x + this.walkRange.left;
			v2.x = base.transform.position.x + this.walkRange.left;
			v1.y = base.transform.position.y + this.walkRange.top;
			v2.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(v1, v2);
			v1.x = base.transform.position.x + this.walkRange.right;
			v2.x = base.transform.position.x + this.walkRange.right;
			v1.y = base.transform.position.y + this.walkRange.top;
			v2.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(v1, v2);
		}
	}

	private void Start()
	{
		// Sets the first flinch threshold 25 health below the starting health; for example, 100
		// health gives a first flinch at 75.
		this.healthToFlinch = this.health - 25;
		base.Start();
		// Registering stores the pool type ID, which FPStage.CreateStageObject and ForEach use to
		// look up objects of this class.
		PlayerBossCarol.classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
		this.objectID = classID;

		// When the player is also Carol, the boss is tinted cyan and outlined so the two can be
		// told apart; the tail shares the body's material so it gets the same look.
		if (FPSaveManager.character == FPCharacterID.CAROL || FPSaveManager.character == FPCharacterID.BIKECAROL)
		{
			SpriteRenderer spriteRender = GetComponent<SpriteRenderer>();
			if (spriteRender != null)
			{
				spriteRender.color = new Color(0f, 1f, 1f, 1f);
			}
			SpriteOutline spriteOutline = GetComponent<SpriteOutline>();
			if (spriteOutline != null)
			{
				spriteOutline.enabled = true;
			}
			if (this.tail != null)
			{
				SpriteRenderer tailRender = this.tail.GetComponent<SpriteRenderer>();
				if (tailRender != null)
				{
					if (spriteRender != null)
					{
						tailRender.material = spriteRender.material;
					}
					tailRender.color = new Color(0f, 1f, 1f, 1f);
				}
				spriteOutline = this.tail.GetComponent<SpriteOutline>();
				if (spriteOutline != null)
				{
					spriteOutline.enabled = true;
				}
			}
		}
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		// Resets the cached ID so the next Start registers the type again instead of reusing a
		// stale ID.
		PlayerBossCarol.classID = -1;
	}

	/// <summary>
	/// Called by most states each frame to handle flinching, knockout and the result of this
	/// frame's damage check.
	/// </summary>
	private void InteractWithObjects()
	{
		// Only one 25-point step is taken per call, so a large hit that skips several thresholds
		// causes one flinch per frame until the threshold drops below health.
		if (this.health <= this.healthToFlinch)
		{
			this.healthToFlinch = this.healthToFlinch - 25f;
			this.invincibility = 60f;
			this.Action_Hurt();
		}
		// The state check keeps the knockout from starting again on every frame after it has
		// begun.
		if (this.state != State_KO && this.health <= 0)
		{
			if (this.frozen)
			{
				this.defrostTimer = 0;
				this.DestroyIceBlock();
				this.animator.SetSpeed(1f);
				this.frozen = false;
			}
			this.Action_PlaySound(this.sfxKO);
			this.Action_PlayVoice(this.vaKO);
			this.genericTimer = 35;
			if (this.bgmBoss != null)
			{
				FPAudio.StopMusic();
			}
			// Slows the whole stage to quarter speed for the knockout moment.
			FPStage.SetGameSpeed(0.25f);
			this.velocity.x = this.velocity.x * 0.75f + this.hurtKnockbackX;
			this.velocity.y = 8f;
			this.onGround = false;
			// Gives the knockout a minimum horizontal speed of 3 in the knockback's direction, so
			// the boss never drops straight down; for example, 1.2 becomes 3 and -0.5 with
			// negative knockback becomes -3.
			if (this.velocity.x < 3f && this.velocity.x > -3f)
			{
				if (this.hurtKnockbackX > 0f)
				{
					this.velocity.x = 3;
				}
				else
				{
					this.velocity.x = -3;
				}
			}
			this.genericTimer = -20;
			this.invincibility = 200;
			this.hitStun = 0;
			this.state = State_KO;
		}
		// DAMAGED flashes the sprite, KILLED keeps the object active and pops it upward, and
		// FROZEN switches to State_Frozen.
		switch (this.DamageCheck())
		{
			case DAMAGED:
				this.flashTime = 2;
				break;
			case KILLED:
				this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				this.velocity.y = 4.5f;
				break;
			case FROZEN:
				this.state = State_Frozen;
				break;
		}
		this.cannotBeFrozen = false;
	}

	private void Update()
	{
		// Does nothing until the stage has registered its objects, because the class IDs and pools
		// used below are not set before that.
		if (FPStage.objectsRegistered == false)
		{
			return;
		}
		PlayerBossUpdate();

		if (targetPlayer == null)
		{
			targetPlayer = FPStage.FindNearestPlayer(this, 100000f);
		}
		// State_Init only picks where to go next: Default (waiting) if the fight has not started,
		// otherwise Running.
		if (this.state == State_Init)
		{
			this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			if (this.bossActivated == false)
			{
				this.state = State_Default;
			}
			else
			{
				this.state = State_Running;
			}
		}
		else if (this.state == State_Guard)
		{
			this.CheckBoundaries();
			this.Process360Movement();
		}
		// Touch damage: any FPPlayer of another faction that overlaps hbAttack and is not
		// invincible takes 0.5 damage and is knocked back by half the boss's current speed.
		if (this.state != State_Frozen && this.state != State_KO)
		{
			if (this.onGround)
			{
				this.attackKnockback.x = this.groundVel * 0.5f;
			}
			else
			{
				this.attackKnockback.x = this.velocity.x * 0.5f;
			}
			this.attackKnockback.y = this.velocity.y * 0.5f;

			if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
			{
				FPBaseObject fPBaseObject = null;
				while (FPStage.ForEach(FPPlayer.classID, ref fPBaseObject))
				{
					FPPlayer fPPlayer = (FPPlayer)fPBaseObject;
					if (this.faction != fPPlayer.faction && FPCollision.CheckOOBB(this, this.hbAttack, fPBaseObject, fPPlayer.hbTouch, false, false, false) == true && fPPlayer.invincibilityTime <= 0f)
					{
						// A player with a guard time of 15 or less is stunned; the boss always
						// takes 4 hit-stun.
						if (fPPlayer.guardTime <= 15f)
						{
							fPPlayer.hitStun = 4;
						}
						fPPlayer.hurtKnockbackX = this.attackKnockback.x;
						fPPlayer.hurtKnockbackY = this.attackKnockback.y;
						fPPlayer.healthDamage += 0.5f;
						fPPlayer.Action_HitSpark(this);
						this.hitStun = 4;
					}
				}
			}
		}
	}

	private void LateUpdate()
	{
		if (FPStage.objectsRegistered == false)
		{
			return;
		}
		PlayerBossLateUpdate();
		// Removes the ice block if the boss left State_Frozen some other way, for example by being
		// knocked out.
		if (this.frozen && this.state != State_Frozen)
		{
			this.defrostTimer = 0;
			this.DestroyIceBlock();
			this.animator.SetSpeed(1f);
			this.frozen = false;
		}
		// Energy refills at 0.6 per time unit up to 100, and 100 is what State_Running needs
		// before it will throw a disc.
		if (this.state != State_Default && this.energy < 100f)
		{
			this.energy += 0.6f * FPStage.deltaTime;
		}
	}

	public void State_Frozen()
	{
		// Ice sprites are created only once, on the first frozen frame; the frozen flag guards
		// against making more.
		if (this.frozen == false && this.freezeTimer > 0)
		{
			this.iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			this.iceBlockBack.parentObject = this;
			this.iceBlockBack.yOffset = 6f;
			this.iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			this.iceBlock.parentObject = this;
			this.iceBlock.yOffset = 6f;
			this.frozen = true;
		}
		// The boss stays frozen with its animation paused for 60 time units, then goes back
		// through State_Init.
		if (this.defrostTimer < 60)
		{
			this.defrostTimer += FPStage.deltaTime;
			this.animator.SetSpeed(0f);
		}
		else
		{
			this.defrostTimer = 0;
			this.DestroyIceBlock();
			this.animator.SetSpeed(1f);
			this.frozen = false;
			this.state = State_Init;
		}
		this.InteractWithObjects();
	}

	/// <summary>
	/// Ties are left alone, so the facing stays the same when both x positions are equal.
	/// </summary>
	public void Action_FacePlayer()
	{
		if (targetPlayer != null)
		{
			if (this.position.x > targetPlayer.position.x)
			{
				this.direction = FPDirection.FACING_LEFT;
				return;
			}
			if (this.position.x < targetPlayer.position.x)
			{
				this.direction = FPDirection.FACING_RIGHT;
				return;
			}
		}
	}

	/// <summary>
	/// Decides facing from the target, the walk range and walls, then turns that facing into left
	/// or right input for the movement code.
	/// </summary>
	private void CheckBoundaries()
	{
		if (this.faction != "Player")
		{
			FPPlayer fPPlayer = FPStage.FindNearestPlayer(this, 640f);
			if (fPPlayer != null)
			{
				// While invincible, the boss turns toward the target once it is more than 10 units
				// away; while running and not invincible, it waits until the target is more than
				// pursuitRange away.
				if (this.invincibility > 0f)
				{
					if(this.position.x > fPPlayer.position.x + (10f))
					{
						this.direction = FPDirection.FACING_LEFT;
					}
					else if (this.position.x < fPPlayer.position.x - (10f))
					{
						this.direction = FPDirection.FACING_RIGHT;
					}
				}
				else if(this.state == State_Running)
				{
					if(this.position.x > fPPlayer.position.x + (pursuitRange))
					{
						this.direction = FPDirection.FACING_LEFT;
					}
					else if (this.position.x < fPPlayer.position.x - (pursuitRange))
					{
						this.direction = FPDirection.FACING_RIGHT;
					}
				}
			}
		}
		else if (this.targetToPursue != null)
		{
			if (this.invincibility > 0f)
			{
				if(this.position.x > this.targetToPursue.position.x + (10f))
				{
					this.direction = FPDirection.FACING_LEFT;
				}
				else if (this.position.x < this.targetToPursue.position.x - (10f))
				{
					this.direction = FPDirection.FACING_RIGHT;
				}
			}
			else if(this.state == State_Running)
			{
				if(this.position.x > this.targetToPursue.position.x + (pursuitRange))
				{
					this.direction = FPDirection.FACING_LEFT;
				}
				else if (this.position.x < this.targetToPursue.position.x - (pursuitRange))
				{
					this.direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		// The walk range overrides target chasing and is measured from the spawn point, so the
		// boss turns back at either edge.
		if (this.walkRange.enabled && this.position.x > this.start.x + this.walkRange.right)
		{
			this.direction = FPDirection.FACING_LEFT;
		}
		else if (this.walkRange.enabled && this.position.x < this.start.x + this.walkRange.left)
		{
			this.direction = FPDirection.FACING_RIGHT;
		}
		// On wall contact, the ground speed is negated, or in the air the previous frame's x speed
		// is mirrored, and the facing flag is XORed with FACING_RIGHT.
		if (this.colliderWall != null)
		{
			if (this.onGround)
			{
				this.groundVel = -this.groundVel;
			}
			else
			{
				this.velocity.x = -this.prevVelocity.x;
			}
			this.direction ^= FPDirection.FACING_RIGHT;
		}
		// Any facing other than FACING_RIGHT gives left input.
		if (this.direction == FPDirection.FACING_RIGHT)
		{
			this.input.right = true;
			this.input.left = false;
			return;
		}
		this.input.left = true;
		this.input.right = false;
	}

	private void State_Default()
	{
		this.SetPlayerAnimation("FightStance", 0f, 0f);
		// Clears the sprite so the boss is not drawn until it activates.
		this.spriteRenderer.sprite = null;
		// Starts the fight once the target player is within ±bossActivation of the boss on both
		// axes while stage time is running.
		if (this.bossActivated == false && FPStage.timeEnabled && this.targetPlayer != null && this.targetPlayer.position.x > this.position.x - this.bossActivation.x && this.targetPlayer.position.x < this.position.x + this.bossActivation.x && this.targetPlayer.position.y > this.position.y - this.bossActivation.y && this.targetPlayer.position.y < this.position.y + this.bossActivation.y)
		{
			if (this.bgmBoss != null)
			{
				FPAudio.PlayMusic(this.bgmBoss);
			}
			this.Action_PlayVoice(this.vaStart[UnityEngine.Random.Range(0, this.vaStart.Length - 1)]);
			this.isTalking = true;
			this.voiceTimer = 240;
			this.bossActivated = true;
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}
			this.state = State_Running;
		}
		// If no FPPlayer type is registered, the boss activates at once without music or voice.
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == false)
		{
			this.bossActivated = true;
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}
			this.state = State_Running;
		}
	}

	private void State_Idle()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		this.input.left = false;
		this.input.right = false;
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.ApplyGroundAnimation();
			// Idle lasts until genericTimer passes 40; a timer set negative on entry makes the
			// idle longer.
			if (this.genericTimer > 40)
			{
				this.state = State_Running;
				// Sets genericTimer to -30 so Running waits 30 more units before a roll, or 80
				// before a jump.
				if(this.nextAttack == 1 || !FPStage.timeEnabled)
				{
					this.genericTimer = -30;
				}
				return;
			}
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.animator.SetSpeed(1f);
			}
		}
		this.ApplyGroundAnimation();		
		this.genericTimer += FPStage.deltaTime;
	}

	private void State_Running()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		// With stage time stopped, energy is held at 0 so no disc can be thrown.
		if(!FPStage.timeEnabled)
		{
			energy = 0;
		}
		
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.ApplyGroundAnimation();
			
			// nextAttack picks the move: 1 rolls once genericTimer is non-negative, 2 throws a
			// disc when energy is full, and otherwise the boss jumps after 50 time units; the jump
			// leads to a punch when nextAttack is 0.
			if(this.nextAttack == 1 && this.genericTimer >= 0)
			{
				this.SetPlayerAnimation("Rolling", 0f, 0f);
				this.state = State_Rolling;
				this.Action_PlaySoundUninterruptable(this.sfxRolling);
				nextAttack = UnityEngine.Random.Range(0, 3);
			}
			else if(this.nextAttack >= 2 && this.energy >= 100f)
			{
				this.specialAttackDirection = 0;
				this.nextAttack = UnityEngine.Random.Range(0, 3);
				this.combo = false;
				this.genericTimer = 0;
				this.SetPlayerAnimation("Throw", 0f, 0f);
				// Turns around before throwing if the disc would start within 300 units of the
				// walk-range edge it is heading toward.
				if((this.direction == FPDirection.FACING_RIGHT && this.position.x > this.start.x + this.walkRange.right - 300) || (this.direction == FPDirection.FACING_LEFT && this.position.x < this.start.x + this.walkRange.left + 300))
				{
					this.direction ^= FPDirection.FACING_RIGHT;
				}
				this.state = State_JumpDiscThrow;
			}
			else if(this.genericTimer > 50 && !FPStage.timeEnabled)
			{
				// With time stopped, the boss idles instead of jumping, starting from -60 to -30;
				// from -45, for example, the idle lasts about 85 time units.
				this.genericTimer = UnityEngine.Random.Range(-60f, -30f);
				this.state = State_Idle;
				return;
			}
			else if (this.genericTimer > 50)
			{
				this.genericTimer = 0;
				this.velocity.y = 10f;
				this.onGround = false;
				this.state = State_Jumping;
				this.Action_PlaySound(this.sfxJump);
				return;
			}
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.animator.SetSpeed(1F);
			}
		}
		// A "Player"-side boss with no enemy within pursuitRange drains 0.4 energy per unit
		// instead of advancing its timer; with LateUpdate's +0.6 this nets +0.2, and it cannot
		// reach a jump.
		if(faction == "Player" && FPStage.FindNearestEnemy(this, pursuitRange) == null)
		{
			energy -= 0.4f * FPStage.deltaTime;
		}
		else
		{
			this.genericTimer += FPStage.deltaTime;
		}
		this.CheckBoundaries();
	}

	private void State_Jumping()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		this.RotatePlayerUpright();
		this.genericTimer += FPStage.deltaTime;
		
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.state = State_Running;
			return;
		}

		this.SetPlayerAnimation("Jumping", 0, 0);
		this.animator.SetSpeed(1f);
		this.ApplyAirForces();
		this.ApplyGravityForce();
		// genericTimer is 0 when the jump starts, so with nextAttack 0 the punch starts on about
		// the second airborne frame.
		if(this.genericTimer > 0 && this.nextAttack == 0)
		{
			this.nextAttack = UnityEngine.Random.Range(0, 3);
			this.comboState = 0;
			this.SetPlayerAnimation("Punch1", 0f, 0f);
			this.state = State_Punch;
			this.combo = false;
			this.Action_StopSound();
		}
		// Otherwise, after 20 time units and once falling, the boss pounces with at least 12 units
		// of horizontal speed in its facing direction.
		if(this.genericTimer > 20 && this.velocity.y < 0)
		{
			this.genericTimer = 0;
			if(this.direction == FPDirection.FACING_RIGHT)
			{
				this.velocity.x = Mathf.Max(this.velocity.x, 12f);
			}
			else if(this.direction == FPDirection.FACING_LEFT)
			{
				this.velocity.x = Mathf.Min(this.velocity.x, -12f);
			}
			this.SetPlayerAnimation("Pounce", 0f, 0f);
			this.state = State_Pounce;
			this.Action_PlaySoundUninterruptable(this.sfxPounce);
		}
	}

	private void State_Punch()
	{
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.jumpAbilityFlag = false;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.RotatePlayerUpright();
			if (this.input.jumpHold == false && this.jumpReleaseFlag == true)
			{
				this.jumpReleaseFlag = false;
				if (this.velocity.y > this.jumpRelease)
				{
					this.velocity.y = this.jumpRelease;
				}
			}
			if (this.inWater == true)
			{
				this.ApplyWaterForces();
				this.velocity.y += 0.3f * FPStage.deltaTime;
				if (this.velocity.y < -4.5f)
				{
					this.velocity.y = -4.5f;
				}
			}
		}
		// Allows the next punch once half the clip has played and starts it at 75%; the clip is
		// Punch(comboState % 3 + 1), so comboState 0 to 6 plays Punch1, Punch2, Punch3, Punch1,
		// Punch2, Punch3, Punch1 after the first Punch1.
		if (this.comboState < 7)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
			{
				this.combo = true;
			}
		}
		
		if (this.combo)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
			{
				this.combo = false;
				this.SetPlayerAnimation("Punch" + (this.comboState % 3 + 1), 0f, 0f);
				this.comboState++;
			}
		}
		// Waits for the last clip to finish, then picks Idle or Running; a grounded boss returns
		// to Running with a timer from -20 to 40, so the next jump comes sooner or later.
		if (this.comboState >= 7)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				if (this.onGround)
				{
					this.nextMotion = UnityEngine.Random.Range(0, 3);
					if (this.nextMotion == 0)
					{
						this.state = State_Idle;
						this.genericTimer = 0;
					}
					else
					{
						this.state = State_Running;
						this.genericTimer = UnityEngine.Random.Range(-20f, 40f);
					}
				}
				else
				{
					this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					this.nextMotion = UnityEngine.Random.Range(0, 3);
					if (this.nextMotion == 0)
					{
						this.state = State_Idle;
						this.genericTimer = 0;
					}
					else
					{
						this.state = State_Running;
						this.genericTimer = 0;
					}
				}
			}
			
		}
		// Sets the punch attack stats every frame, so they replace whatever an earlier state had
		// set.
		this.attackStats = new FPObjectState(this.AttackStats_CarolPunch);
		this.CheckBoundaries();
		this.InteractWithObjects();
		this.Process360Movement();
	}

	private void State_Pounce()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		this.RotatePlayerUpright();
		
		
		this.genericTimer += FPStage.deltaTime;
		if(!this.onGround)
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		// After 15 time units of pouncing, the boss ends with a single attack animation through
		// State_Punch; comboState 9 skips combo chaining.
		if(this.genericTimer > 15)
		{
			this.nextAttack = UnityEngine.Random.Range(0, 3);
			this.comboState = 9;
			int i = UnityEngine.Random.Range(0, 1);
			if(i == 0)
			{
				this.SetPlayerAnimation("AttackDown", 0f, 0f);
			}
			else
			{
				this.SetPlayerAnimation("Wild Claw", 0f, 0f);
			}
			this.state = State_Punch;
			this.combo = false;
		}
		this.CheckBoundaries();
	}

	private void State_WildClaw()
	{

	}

	private void State_Kick()
	{

	}

	private void State_Rolling()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		if (this.onGround)
		{
			this.ApplyGroundForces();

			this.angle = this.groundAngle;
			this.SetPlayerAnimation("Rolling", 0f, 0f);
			// The roll animation speed follows ground speed; for example, a ground speed of 10
			// plays it at 1.5.
			this.animator.SetSpeed(UnityEngine.Mathf.Abs(this.groundVel) * 0.15f);
			if(this.genericTimer > 40)
			{
				this.nextAttack = UnityEngine.Random.Range(0, 3);
				this.comboState = 9;
				this.SetPlayerAnimation("WildClaw", 0f, 0f);
				this.state = State_Punch;
				this.combo = false;
			}
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		this.genericTimer += FPStage.deltaTime;
		this.CheckBoundaries();
	}

	public void State_JumpDiscThrow()
	{
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.RotatePlayerUpright();

			if (this.input.jumpHold == false && this.jumpReleaseFlag == true)
			{
				this.jumpReleaseFlag = false;
				if (this.velocity.y > this.jumpRelease)
				{
					this.velocity.y = this.jumpRelease;
				}
			}
			if (this.inWater == true)
			{
				this.ApplyWaterForces();
				this.velocity.y += 0.3f * FPStage.deltaTime;
				if (this.velocity.y < -4.5f)
				{
					this.velocity.y = -4.5f;
				}
			}
		}
		AnimatorStateInfo currentAnimStateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
		if (currentAnimStateInfo.IsName("Throw"))
		{
			// Spawns the disc once, 30% into the Throw clip; combo keeps it from spawning again on
			// later frames.
			if (currentAnimStateInfo.normalizedTime >= 0.3f)
			{
				if (!this.combo)
				{
					this.combo = true;

					this.carolJumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, this.position.x, this.position.y);
					this.carolJumpDisc.parentBoss = this;
					this.carolJumpDisc.faction = this.faction;
					this.timerPauseBeforeWarping = SINGLE_CarolDiscWarp_WaitBeforeWarping;
					Vector2 storedCarolVelocity;
					storedCarolVelocity.x = this.velocity.x;
					storedCarolVelocity.y = this.velocity.y;
					if (!this.onGround)
					{
						// In the air the boss's vertical speed is not passed on, so the disc does
						// not inherit jump or fall speed.
						storedCarolVelocity.y = 0;
					}
					if (this.direction == FPDirection.FACING_LEFT)
					{
						// With specialAttackDirection at 0 the disc flies level at travelSpeed, plus
						// the boss's own horizontal speed.
						this.carolJumpDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * this.specialAttackDirection) * this.carolJumpDisc.travelSpeed * -1 + storedCarolVelocity.x;
					}
					else
					{
						this.carolJumpDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * this.specialAttackDirection) * this.carolJumpDisc.travelSpeed + storedCarolVelocity.x;
					}
					this.carolJumpDisc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * this.specialAttackDirection) * this.carolJumpDisc.travelSpeed + storedCarolVelocity.y;
					// Empties energy, which then has to refill to 100 before the next throw.
					this.energy = 0.0f;
					this.Action_PlaySoundUninterruptable(this.sfxJumpDiscThrow);
				}
			}
		}
		// The throw phase ends when the Throw clip finishes, or straight away if another clip has
		// replaced it.
		bool endJumpDiscThrowState = false;
		if (currentAnimStateInfo.IsName("Throw") == false)
		{
			endJumpDiscThrowState = true;
		}
		else if ((currentAnimStateInfo.IsName("Throw") == true) && (currentAnimStateInfo.normalizedTime >= 1.0f))
		{
			endJumpDiscThrowState = true;
		}
		if (endJumpDiscThrowState == true)
		{
			// The boss keeps waiting only while the pause timer is left and the disc's target, an
			// enemy or a player, is still up; with no target it warps at once.
			bool isStillHoldingDisc = (this.carolJumpDisc != null) && (this.timerPauseBeforeWarping > 0.001f);
			if (isStillHoldingDisc == true)
			{
				FPBaseEnemy targetFPBaseEnemy = this.carolJumpDisc.targetEnemy as FPBaseEnemy;
				if (targetFPBaseEnemy != null)
				{
					isStillHoldingDisc = targetFPBaseEnemy.health > 0.0f;
				}
				else
				{
					FPPlayer targetFPPlayer = this.carolJumpDisc.targetEnemy as FPPlayer;
					if (targetFPPlayer != null)
					{
						isStillHoldingDisc = ((targetFPPlayer.state != targetFPPlayer.State_KO) && (targetFPPlayer.state != targetFPPlayer.State_KO_Recover) && (targetFPPlayer.state != targetFPPlayer.State_CrushKO));
					}
					else
					{
						isStillHoldingDisc = false;
					}
				}
			}
			if (isStillHoldingDisc == false)
			{
				this.combo = false;
				bool finalizeAttack = false;
				if (this.carolJumpDisc != null)
				{
					// Warps only to a disc that is this boss's own, has not been used for a warp
					// yet and lies within maxDistanceFromParent; otherwise it goes back to
					// running.
					if ((this.carolJumpDisc.parentBoss == this) && (this.carolJumpDisc.parentIsWarping == false) && (this.carolJumpDisc.parentHasWarpedSuccessfully == false))
					{
						if ((this.carolJumpDisc.position - this.position).magnitude <= this.carolJumpDisc.maxDistanceFromParent)
						{
							if (this.Action_Carol_JumpDiscWarp(this.carolJumpDisc) == true)
							{
								this.useSpecialItem = true;
								// Returns straight away because State_JumpDiscWarp now owns the
								// boss.
								return;
							}
							else
							{
								finalizeAttack = true;
							}
						}
						else
						{
							finalizeAttack = true;
						}
					}
					else
					{
						finalizeAttack = true;
					}
				}
				else
				{
					finalizeAttack = true;
				}
				if (finalizeAttack == true)
				{
					if (this.onGround)
					{
						this.state = State_Running;
					}
					else
					{
						if (this.velocity.y > 0)
						{
							this.SetPlayerAnimation("Jumping", 0, 0);
						}
						else
						{
							this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
						}
						this.state = State_Running;
					}
				}
			}
			else
			{
				// Counts the 15-unit pause down while keeping a fitting ground or air animation;
				// once it runs out, the next frame tries the warp.
				if (this.timerPauseBeforeWarping > 0.001f)
				{
					this.timerPauseBeforeWarping -= FPStage.deltaTime;
					if (this.onGround)
					{
						this.ApplyGroundAnimation();
					}
					else
					{
						if (this.velocity.y > 0)
						{
							this.SetPlayerAnimation("Jumping", 0, 0);
						}
						else
						{
							this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
						}
					}
				}
			}
		}
		this.CheckBoundaries();
		this.Process360Movement();
	}

	public bool Action_Carol_JumpDiscWarp(CarolJumpDisc discClassRef)
	{
		// Refuses a missing disc, another boss's disc, or a disc that is already in use for a warp
		// or has finished one.
		if ((discClassRef == null) || (discClassRef.parentBoss != this) || (discClassRef.parentIsWarping == true) || (discClassRef.parentHasWarpedSuccessfully == true))
		{
			return false;
		}

		// Holds the disc in place for its hang time so the boss has a fixed point to fly to.
		discClassRef.state = discClassRef.State_Hang;
		discClassRef.genericTimer = discClassRef.hangTime;
		discClassRef.parentIsWarping = true;

		
		this.SetPlayerAnimation("Rolling", 0.0f, 0.0f);

		// Spawns the spin effect off-screen; parentBoss links it to this boss.
		CarolSpin carolSpinRef = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
		carolSpinRef.parentBoss = this;

		this.genericTimer = SINGLE_CarolDiscWarp_TimeLimit;
		if (this.onGround == true)
		{
			this.storedVelocity = Mathf.Abs(this.groundVel);
		}
		else
		{
			this.storedVelocity = Mathf.Abs(this.velocity.x);
		}
		// Stops the boss so State_JumpDiscWarp starts steering from zero speed.
		this.velocity = Vector2.zero;
		this.groundVel = 0.0f;
		this.state = State_JumpDiscWarp;
		return true;
	}

	public void State_JumpDiscWarp()
	{
		// Each warp frame the boss is invincible, has no attack hitbox and counts as airborne.
		this.attackStats = AttackStats_CarolRoll;

		this.hbAttack.enabled = false;
		this.onGround = false;

		this.invincibility = Mathf.Max(2.0f, this.invincibility);

		if (this.genericTimer > 0.0f)
		{
			if (this.carolJumpDisc != null)
			{
				// Hit-stun freezes the warp: speed and timer stay as they are until it wears off.
				if (this.hitStun <= 0.0f)
				{
					Vector2 distToDisc;
					distToDisc = this.carolJumpDisc.position - this.position;

					// A negative dot product means the boss has passed the disc, so the warp ends
					// instead of turning back.
					if (Vector2.Dot(this.velocity, distToDisc) < -1.0e-3f)
					{
						this.genericTimer = 0.0f;
					}
					else
					{
						float currVelMag = this.velocity.magnitude;
						float distMagAbs = distToDisc.magnitude;
						// This is the speed needed to cover the remaining distance in the time
						// left; for example, 100 units with 12.5 units of time left gives 200.
						float velExpectedMag = (distMagAbs / this.genericTimer) * SINGLE_CarolDiscWarp_TimeLimit;
						// This ratio equals velExpectedMag / maxDistanceFromParent, so for a
						// non-zero distance the next line gives maxDistanceFromParent / 25 clamped
						// to 4 to 16; for example, 200 gives 8 and 500 gives 16.
						float velRateOfDecayForDistance = 1f - ((this.carolJumpDisc.maxDistanceFromParent - velExpectedMag) / this.carolJumpDisc.maxDistanceFromParent);
						float velNewMag = Mathf.Clamp((velExpectedMag / (SINGLE_CarolDiscWarp_TimeLimit * velRateOfDecayForDistance)), SINGLE_CarolDiscWarp_MinVelocity, SINGLE_CarolDiscWarp_MaxVelocity);
						// Speed only rises during the warp, never falls.
						if (velNewMag > currVelMag)
						{
							currVelMag = velNewMag;
						}

						this.velocity = distToDisc.normalized * currVelMag;

						// Ends the warp if this frame's step would reach or pass the disc; for
						// example, a speed of 8 and deltaTime of 1 end it within 8 units.
						if ((currVelMag * FPStage.deltaTime) >= distMagAbs)
						{
							this.genericTimer = 0.0f;
						}
						else
						{
							this.genericTimer -= FPStage.deltaTime;
						}
					}
				}
			}
			else
			{
				this.genericTimer = 0.0f;
			}
		}
		else
		{
			WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, this.position.x, this.position.y);
			whiteBurst.SetParentObject(this);

			// Four sparks fly out at 45, 135, 225 and 315 degrees at speed 20.
			for (int i = 0; i < 4; ++i)
			{
				Spark sparkInstance = (Spark)FPStage.CreateStageObject(Spark.classID, this.position.x, this.position.y);
				sparkInstance.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 90) + 45)) * 20.0f;
				sparkInstance.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 90) + 45)) * 20.0f;
				sparkInstance.SetAngle();
			}
			this.animator.SetSpeed(2f);
			float warpDirection = 0.0f;
			if (this.velocity != Vector2.zero)
			{
				warpDirection = Mathf.Atan2(this.velocity.y, this.velocity.x);
			}
			else
			{
				warpDirection = ((this.direction == FPDirection.FACING_LEFT) ? Mathf.PI : 0.0f);
			}
			// Exits along the warp direction with at least 10 horizontal speed scaled by its
			// cosine; vertical speed is 5 plus up to ±2 from the angle.
			this.velocity.x = Mathf.Cos(warpDirection) * Mathf.Max(this.storedVelocity, 10.0f);
			this.velocity.y = Mathf.Sin(warpDirection) * 2.0f + 5.0f; // jump force
			this.storedVelocity = 0.0f;
			if (carolJumpDisc != null)
			{
				// Marks the disc as used so it cannot be warped to again.
				carolJumpDisc.parentHasWarpedSuccessfully = true;
				carolJumpDisc.parentIsWarping = false;
				JumpDiscWarpImpact jumpDiscWarpImpact = (JumpDiscWarpImpact)FPStage.CreateStageObject(JumpDiscWarpImpact.classID, this.position.x, this.position.y);
				jumpDiscWarpImpact.parentBoss = this;
				jumpDiscWarpImpact.faction = this.faction;

				jumpDiscWarpImpact.attackKnockback.x = this.velocity.x * 0.5f;
				jumpDiscWarpImpact.attackKnockback.y = this.velocity.y * 0.5f;

				this.hitStun = 10.0f;
				this.invincibility = Mathf.Max(this.invincibility, 50.0f);
				this.flashTime = Mathf.Max(this.flashTime, 50.0f);

				// If the disc's target is still up, the boss rises faster, at 8, instead of the
				// exit's normal upward speed.
				if (this.carolJumpDisc.targetEnemy != null)
				{
					FPBaseEnemy fpBaseEnemy = carolJumpDisc.targetEnemy as FPBaseEnemy;
					if ((fpBaseEnemy != null) && (fpBaseEnemy.health > 0.0f))
					{
						this.velocity.y = 8.0f; // pop up into air if the target still out
					}
					else
					{
						FPPlayer fpPlayer = carolJumpDisc.targetEnemy as FPPlayer;
						if (fpPlayer != null)
						{
							if ((fpPlayer.state != fpPlayer.State_KO) && (fpPlayer.state != fpPlayer.State_CrushKO) && (fpPlayer.state != fpPlayer.State_KO_Recover))
							{
								this.velocity.y = 8.0f; // pop up into air if the target still out
							}
						}
					}
				}
				
				// useSpecialItem is set when a warp starts from a throw, so the disc is removed
				// after that warp.
				if(this.useSpecialItem)
				{
					this.carolJumpDisc.parentBoss = null;
					FPStage.DestroyStageObject(carolJumpDisc);
					this.carolJumpDisc = null;
				}
			}
			this.state = State_Running;
			this.Action_PlaySoundUninterruptable(this.sfxJumpDiscBurst);
		}
		this.Process360Movement();
	}
}
