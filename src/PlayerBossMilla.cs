/*
 * Runs a boss opponent as a per-frame state machine on top of PlayerBoss: Update and LateUpdate
 * call the base updates, and the State_ method held in `state` decides movement, animation and
 * attacks. The boss waits in State_Default until a player enters its activation box, then loops:
 * Running, Jumping, then a cube summon, air combo or shield attack, then back to Running. The
 * nextAttack counter (0 to 3) and millaCubeEnergy together pick the next attack. genericTimer is
 * shared by every state and is reset or preset at each change, so a state's timing depends on the
 * value the previous step left. InteractWithObjects, called from most states, handles flinching,
 * KO and damage results.
 */
using System;
using UnityEngine;

public class PlayerBossMilla : PlayerBoss
{
	/// <summary>
	/// Draws the walkRange box as four lines around the object's current position; CheckBoundaries
	/// measures the same left and right offsets from `start` instead.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 a = default(Vector3);
		a.z = 0f;
		Vector3 b = default(Vector3);
		b.z = 0f;
		if (this.walkRange.visible)
		{
			Gizmos.color = new Color(1f, 1f, 1f, 1f);
			a.x = base.transform.position.x + this.walkRange.left;
			b.x = base.transform.position.x + this.walkRange.right;
			a.y = base.transform.position.y + this.walkRange.top;
			b.y = base.transform.position.y + this.walkRange.top;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.walkRange.left;
			b.x = base.transform.position.x + this.walkRange.right;
			a.y = base.transform.position.y + this.walkRange.bottom;
			b.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.walkRange.left;
			b.x = base.transform.position.x + this.walkRange.left;
			a.y = base.transform.position.y + this.walkRange.top;
			b.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(a, b);
			a.x = base.transform.position.x + this.walkRange.right;
			b.x = base.transform.position.x + this.walkRange.right;
			a.y = base.transform.position.y + this.walkRange.top;
			b.y = base.transform.position.y + this.walkRange.bottom;
			Gizmos.DrawLine(a, b);
		}
	}

	/// <summary>
	/// Sets the first flinch threshold 25 health below the starting value, then registers this type
	/// so classID holds its pool ID. When the selected character is MILLA, body and tail are tinted
	/// cyan and their outlines enabled; the tail takes the body's material first.
	/// </summary>
	private void Start()
	{
		this.healthToFlinch = this.health - 25f;
		base.Start();
		PlayerBossMilla.classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
		this.objectID = PlayerBossMilla.classID;
		if (FPSaveManager.character == FPCharacterID.MILLA)
		{
			SpriteRenderer bodyRenderer = base.GetComponent<SpriteRenderer>();
			if (bodyRenderer != null)
			{
				bodyRenderer.color = new Color(0f, 1f, 1f);
			}
			SpriteOutline bodyOutline = base.GetComponent<SpriteOutline>();
			if (bodyOutline != null)
			{
				bodyOutline.enabled = true;
			}
			if (this.tail != null)
			{
				SpriteRenderer tailRenderer = this.tail.GetComponent<SpriteRenderer>();
				if (tailRenderer != null)
				{
					if (bodyRenderer != null)
					{
						tailRenderer.material = bodyRenderer.material;
					}
					tailRenderer.color = new Color(0f, 1f, 1f);
				}
				SpriteOutline tailOutline = this.tail.GetComponent<SpriteOutline>();
				if (tailOutline != null)
				{
					tailOutline.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Puts classID back to -1 so the next Start registers the type again.
	/// </summary>
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		PlayerBossMilla.classID = -1;
	}

	/// <summary>
	/// Per-frame hit handling: flinches at each 25-health threshold, starts the KO once, and reacts
	/// to the DamageCheck result. The threshold drops by only 25 per call, so health falling from
	/// 80 to 40 against a threshold of 75 flinches now (threshold 50) and again on the next call
	/// (threshold 25).
	/// </summary>
	private void InteractWithObjects()
	{
		if (this.health <= this.healthToFlinch)
		{
			this.healthToFlinch -= 25f;
			this.invincibility = 60f;
			this.Action_Hurt();
		}
		// KO runs once, because State_KO is set at the end of this block; an ice block is removed
		// first so the frozen visuals don't remain.
		if (this.state != new FPObjectState(this.State_KO) && this.health <= 0f)
		{
			if (this.frozen)
			{
				this.defrostTimer = 0f;
				this.DestroyIceBlock();
				this.animator.SetSpeed(1f);
				this.frozen = false;
			}
			this.Action_PlaySound(this.sfxKO);
			this.Action_PlayVoice(this.vaKO, -1);
			this.genericTimer = 35f;
			if (this.bgmBoss != null)
			{
				FPAudio.StopMusic();
			}
			FPStage.SetGameSpeed(0.25f);
			// KO launch: horizontal speed is 0.75 of the current speed plus the knockback, raised
			// to at least 3 either way. Example: speed 2 with knockback -1 gives 0.5, which
			// becomes -3 because the knockback is not positive.
			this.velocity.x = this.velocity.x * 0.75f + this.hurtKnockbackX;
			this.velocity.y = 8f;
			this.onGround = false;
			if (this.velocity.x < 3f && this.velocity.x > -3f)
			{
				if (this.hurtKnockbackX > 0f)
				{
					this.velocity.x = 3f;
				}
				else
				{
					this.velocity.x = -3f;
				}
			}
			this.genericTimer = -20f;
			this.invincibility = 200f;
			this.hitStun = 0f;
			this.state = new FPObjectState(this.State_KO);
		}
		int damageResult = base.DamageCheck();
		// DamageCheck results: DAMAGED flashes the sprite, KILLED lifts the boss with vertical
		// speed 4.5 and keeps it always active, and FROZEN moves it to State_Frozen. Any other
		// value does nothing here.
		if (damageResult != DAMAGED)
		{
			if (damageResult != KILLED)
			{
				if (damageResult == FROZEN)
				{
					this.state = new FPObjectState(this.State_Frozen);
				}
			}
			else
			{
				this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				this.velocity.y = 4.5f;
			}
		}
		else
		{
			this.flashTime = 2f;
		}
		// Cleared on every call, so freezing stays possible whatever the earlier hit handling did.
		this.cannotBeFrozen = false;
	}

	/// <summary>
	/// Waits until stage objects are registered, runs the base update, finds a target once, and
	/// resolves the transient State_Init. It then applies contact damage to players unless the boss
	/// is frozen or KO'd.
	/// </summary>
	private void Update()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}
		base.PlayerBossUpdate();
		if (this.targetPlayer == null)
		{
			this.targetPlayer = FPStage.FindNearestPlayer(this, 100000f);
		}
		// State_Init only forwards: to State_Default before activation, or to State_Running after
		// it, as when thawing from State_Frozen.
		if (this.state == new FPObjectState(this.State_Init))
		{
			this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			if (!this.bossActivated)
			{
				this.state = new FPObjectState(this.State_Default);
			}
			else
			{
				this.state = new FPObjectState(this.State_Running);
			}
		}
		else if (this.state == new FPObjectState(this.State_Guard))
		{
			this.CheckBoundaries();
			this.Process360Movement();
		}
		if (this.state != new FPObjectState(this.State_Frozen) && this.state != new FPObjectState(this.State_KO))
		{
			// Contact knockback is half the boss's own speed: groundVel 6 on the ground gives 3.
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
				FPBaseObject fpbaseObject = null;
				while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
				{
					FPPlayer fpplayer = (FPPlayer)fpbaseObject;
					// A player is hit only if not invincible, of another faction, and its touch
					// box overlaps the boss's attack box. Each hit adds 0.5 damage, and stuns the
					// player only when its guardTime is 15 or less.
					if (fpplayer.invincibilityTime <= 0f && this.faction != fpplayer.faction && FPCollision.CheckOOBB(this, this.hbAttack, fpbaseObject, fpplayer.hbTouch, false, false, false))
					{
						if (fpplayer.guardTime <= 15f)
						{
							fpplayer.hitStun = 4f;
						}
						fpplayer.hurtKnockbackX = this.attackKnockback.x;
						fpplayer.hurtKnockbackY = this.attackKnockback.y;
						fpplayer.healthDamage += 0.5f;
						fpplayer.Action_HitSpark(this);
						this.hitStun = 4f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the ice block if the boss left State_Frozen by any other path, such as a KO, while
	/// still flagged frozen.
	/// </summary>
	private void LateUpdate()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}
		base.PlayerBossLateUpdate();
		if (this.frozen && this.state != new FPObjectState(this.State_Frozen))
		{
			this.defrostTimer = 0f;
			this.DestroyIceBlock();
			this.animator.SetSpeed(1f);
			this.frozen = false;
		}
	}

	/// <summary>
	/// On the first frozen frame the front and back ice sprites are created, and the frozen flag
	/// keeps this from repeating. The animation is held at speed 0 for 60 time units, then the ice
	/// is removed and control passes to State_Init.
	/// </summary>
	public void State_Frozen()
	{
		if (!this.frozen && this.freezeTimer > 0f)
		{
			this.iceBlockBack = UnityEngine.Object.Instantiate<FPChildSprite>(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			this.iceBlockBack.parentObject = this;
			this.iceBlockBack.yOffset = 6f;
			this.iceBlock = UnityEngine.Object.Instantiate<FPChildSprite>(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			this.iceBlock.parentObject = this;
			this.iceBlock.yOffset = 6f;
			this.frozen = true;
		}
		if (this.defrostTimer < 60f)
		{
			this.defrostTimer += FPStage.deltaTime;
			this.animator.SetSpeed(0f);
		}
		else
		{
			this.defrostTimer = 0f;
			this.DestroyIceBlock();
			this.animator.SetSpeed(1f);
			this.frozen = false;
			this.state = new FPObjectState(this.State_Init);
		}
		this.InteractWithObjects();
	}

	/// <summary>
	/// Turns toward targetPlayer; equal x positions leave the facing unchanged.
	/// </summary>
	public void Action_FacePlayer()
	{
		if (this.targetPlayer != null)
		{
			if (this.position.x > this.targetPlayer.position.x)
			{
				this.direction = FPDirection.FACING_LEFT;
			}
			else if (this.position.x < this.targetPlayer.position.x)
			{
				this.direction = FPDirection.FACING_RIGHT;
			}
		}
	}

	/// <summary>
	/// Chooses facing, then turns it into left or right input for Process360Movement. An
	/// enemy-faction boss follows the nearest player within 640 units, and a Player-faction boss
	/// follows targetToPursue. While invincible it turns once more than 10 units past the target;
	/// while running, only once beyond pursuitRange. Later steps override the result.
	/// </summary>
	private void CheckBoundaries()
	{
		if (this.faction != "Player")
		{
			FPPlayer fpplayer = FPStage.FindNearestPlayer(this, 640f);
			if (fpplayer != null)
			{
				if (this.invincibility > 0f)
				{
					if (this.position.x > fpplayer.position.x + 10f)
					{
						this.direction = FPDirection.FACING_LEFT;
					}
					else if (this.position.x < fpplayer.position.x - 10f)
					{
						this.direction = FPDirection.FACING_RIGHT;
					}
				}
				else if (this.state == new FPObjectState(this.State_Running))
				{
					if (this.position.x > fpplayer.position.x + this.pursuitRange)
					{
						this.direction = FPDirection.FACING_LEFT;
					}
					else if (this.position.x < fpplayer.position.x - this.pursuitRange)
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
				if (this.position.x > this.targetToPursue.position.x + 10f)
				{
					this.direction = FPDirection.FACING_LEFT;
				}
				else if (this.position.x < this.targetToPursue.position.x - 10f)
				{
					this.direction = FPDirection.FACING_RIGHT;
				}
			}
			else if (this.state == new FPObjectState(this.State_Running))
			{
				if (this.position.x > this.targetToPursue.position.x + this.pursuitRange)
				{
					this.direction = FPDirection.FACING_LEFT;
				}
				else if (this.position.x < this.targetToPursue.position.x - this.pursuitRange)
				{
					this.direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		// Patrol limits are offsets from the spawn point `start` and take priority over pursuit.
		if (this.walkRange.enabled && this.position.x > this.start.x + this.walkRange.right)
		{
			this.direction = FPDirection.FACING_LEFT;
		}
		else if (this.walkRange.enabled && this.position.x < this.start.x + this.walkRange.left)
		{
			this.direction = FPDirection.FACING_RIGHT;
		}
		// Touching a wall reverses the speed in use (ground speed, or last frame's air speed) and
		// flips the facing.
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
		if (this.direction == FPDirection.FACING_RIGHT)
		{
			this.input.right = true;
			this.input.left = false;
		}
		else
		{
			this.input.left = true;
			this.input.right = false;
		}
	}

	/// <summary>
	/// Refills cube energy to 100 and spawns the master cube once per boss, as cubeSpawned is never
	/// cleared here. Also enters a guard pose with 30 guard time and at least 20 invincibility.
	/// </summary>
	private void Action_CubeSummon()
	{
		this.millaCubeEnergy = 100f;
		if (!this.cubeSpawned)
		{
			MillaMasterCube millaMasterCube = (MillaMasterCube)FPStage.CreateStageObject(MillaMasterCube.classID, this.position.x, this.position.y);
			millaMasterCube.parentBoss = this;
			this.cubeSpawned = true;
		}
		this.Action_PlaySoundUninterruptable(this.sfxMillaCubeSpawn);
		if (!this.onGround)
		{
			this.SetPlayerAnimation("GuardAir", 0f, 0f);
		}
		else if (this.onGround && !this.input.right && !this.input.left)
		{
			this.SetPlayerAnimation("Guard", 0f, 0f);
		}
		else
		{
			this.SetPlayerAnimation("GuardRun", 0f, 0f);
			// Run animation speed is 0.7 plus 5% of horizontal speed, never below 1: speed 10
			// gives 1.2, speed 4 gives 1.
			this.animator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f)));
			this.childAnimator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f)));
		}
		this.state = new FPObjectState(this.State_CubeSummon);
		this.genericTimer = 0f;
		this.guardTime = 30f;
		this.invincibility = Mathf.Max(this.invincibility, 20f);
		GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
		guardFlash.parentObject = this;
		this.CheckBoundaries();
		this.Process360Movement();
	}

	/// <summary>
	/// Spawns a normal shield (power 2) at (-100, -100) and moves to State_Shield. When chained
	/// from State_ShieldRelease the summon sound is skipped, so only the first shot of a volley
	/// plays it.
	/// </summary>
	private void Action_CubeBlaster()
	{
		MillaShield millaShield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100f, -100f);
		millaShield.parentBoss = this;
		millaShield.faction = this.faction;
		millaShield.superShield = false;
		millaShield.attackPower = 2f;
		millaShield.attackEnemyInvTime = 5f;
		millaShield.animator.Play("Spawn", -1, 0f);
		if (this.state != new FPObjectState(this.State_ShieldRelease))
		{
			this.Action_PlaySoundUninterruptable(this.sfxMillaShieldSummon);
		}
		this.state = new FPObjectState(this.State_Shield);
	}

	/// <summary>
	/// Idle before the fight. Activation needs stage time running and a target strictly inside
	/// ±bossActivation of the boss on both axes. It then starts boss music and an intro voice line,
	/// shows the boss HUD and switches to running.
	/// </summary>
	private void State_Default()
	{
		this.SetPlayerAnimation("FightStance", 0f, 0f);
		this.spriteRenderer.sprite = null;
		if (!this.bossActivated && FPStage.timeEnabled && this.targetPlayer != null && this.targetPlayer.position.x > this.position.x - this.bossActivation.x && this.targetPlayer.position.x < this.position.x + this.bossActivation.x && this.targetPlayer.position.y > this.position.y - this.bossActivation.y && this.targetPlayer.position.y < this.position.y + this.bossActivation.y)
		{
			if (this.bgmBoss != null)
			{
				FPAudio.PlayMusic(this.bgmBoss, 0f);
			}
			this.Action_PlayVoice(this.vaStart[UnityEngine.Random.Range(0, this.vaStart.Length - 1)], -1);
			this.isTalking = true;
			this.voiceTimer = 240f;
			this.bossActivated = true;
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}
			this.state = new FPObjectState(this.State_Running);
		}
		// With no player pool at all, the boss activates at once instead of waiting forever.
		if (!FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			this.bossActivated = true;
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
			if (bossHud != null)
			{
				bossHud.MoveIn();
			}
			this.state = new FPObjectState(this.State_Running);
		}
	}

	/// <summary>
	/// Input is cleared so the boss stands still; after more than 40 time units on the ground it
	/// resumes running. Running enters here with a timer of -60 to -30, so a pause lasts about 70
	/// to 100 units.
	/// </summary>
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
			if (this.genericTimer > 40f)
			{
				this.state = new FPObjectState(this.State_Running);
				this.genericTimer = 0f;
				return;
			}
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (this.currentAnimation == "Walking" || this.currentAnimation == "Running" || this.currentAnimation == "TopSpeed" || this.currentAnimation == "Hit1" || this.currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.animator.SetSpeed(1f);
			}
		}
		this.ApplyGroundAnimation();
		this.genericTimer += FPStage.deltaTime;
	}

	/// <summary>
	/// Main loop state. While stage time is stopped, energies are zeroed and each 50-unit cycle
	/// ends in a pause. Otherwise each cycle advances nextAttack (0, 1, 2, 3, then back to 0) and
	/// jumps at vertical speed 10.
	/// </summary>
	private void State_Running()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		if (!FPStage.timeEnabled)
		{
			this.energy = 0f;
			this.millaCubeEnergy = 0f;
		}
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.ApplyGroundAnimation();
			// Odd nextAttack with cube energy left fires a grounded volley: this first shot plus
			// the 4 counted in shotsToFire.
			if (this.nextAttack % 2 == 1 && this.millaCubeEnergy > 0f)
			{
				this.shotsToFire = 4;
				this.input.up = false;
				this.input.down = false;
				this.genericTimer = 0f;
				this.Action_CubeBlaster();
			}
			if (this.genericTimer > 50f && !FPStage.timeEnabled)
			{
				this.genericTimer = UnityEngine.Random.Range(-60f, -30f);
				this.state = new FPObjectState(this.State_Idle);
				return;
			}
			if (this.genericTimer > 50f)
			{
				this.nextAttack++;
				if (this.nextAttack > 3)
				{
					this.nextAttack = 0;
				}
				this.genericTimer = 0f;
				this.velocity.y = 10f;
				this.onGround = false;
				this.state = new FPObjectState(this.State_Jumping);
				this.Action_PlaySound(this.sfxJump);
				return;
			}
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (this.currentAnimation == "Walking" || this.currentAnimation == "Running" || this.currentAnimation == "TopSpeed" || this.currentAnimation == "Hit1" || this.currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.animator.SetSpeed(1f);
			}
		}
		// A Player-faction boss with no enemy within pursuitRange drains energy and does not
		// advance its attack timer.
		if (this.faction == "Player" && FPStage.FindNearestEnemy(this, this.pursuitRange, string.Empty) == null)
		{
			this.energy -= 0.4f * FPStage.deltaTime;
		}
		else
		{
			this.genericTimer += FPStage.deltaTime;
		}
		this.CheckBoundaries();
	}

	/// <summary>
	/// Airborne attack choice. With nextAttack 0 and no cube energy, a cube is summoned at once.
	/// Otherwise, once more than 20 units have passed and the boss is falling: an even count
	/// summons a cube if energy is empty or else fires a downward super shield, and an odd count
	/// starts the air combo.
	/// </summary>
	private void State_Jumping()
	{
		this.InteractWithObjects();
		this.Process360Movement();
		this.RotatePlayerUpright();
		this.genericTimer += FPStage.deltaTime;
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.state = new FPObjectState(this.State_Running);
		}
		else
		{
			this.SetPlayerAnimation("Jumping", 0f, 0f);
			this.animator.SetSpeed(1f);
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (this.genericTimer >= 0f && this.nextAttack == 0 && this.millaCubeEnergy <= 0f)
			{
				this.Action_CubeSummon();
			}
			else if (this.genericTimer > 20f && this.velocity.y < 0f)
			{
				this.genericTimer = 0f;
				if (this.nextAttack % 2 == 0)
				{
					if (this.millaCubeEnergy <= 0f)
					{
						this.Action_CubeSummon();
					}
					else
					{
						this.input.right = false;
						this.input.left = false;
						this.input.up = false;
						this.input.down = true;
						this.Action_SuperShieldBurst();
					}
				}
				else
				{
					this.SetPlayerAnimation("AirAttack", 0f, 0f);
					this.state = new FPObjectState(this.State_Combo);
				}
			}
		}
	}

	/// <summary>
	/// Plays the air attack until its animation reaches normalizedTime 1, then returns to running.
	/// </summary>
	public void State_Combo()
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
		}
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			this.state = new FPObjectState(this.State_Running);
			this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
		}
		this.CheckBoundaries();
		this.InteractWithObjects();
		this.Process360Movement();
	}

	/// <summary>
	/// Holds the guard pose from Action_CubeSummon until genericTimer reaches 20, then returns to
	/// running.
	/// </summary>
	private void State_CubeSummon()
	{
		if (this.onGround)
		{
			this.ApplyGroundForces();
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		this.CheckBoundaries();
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer >= 30f && this.millaCubeEnergy > 0f)
		{
			// Before the burst, inputs set the aim: straight down when airborne on an even
			// nextAttack, otherwise toward the back.
			if (this.nextAttack % 2 == 0 && !this.onGround)
			{
				this.input.right = false;
				this.input.left = false;
				this.input.up = false;
				this.input.down = true;
			}
			else
			{
				if (this.direction == FPDirection.FACING_RIGHT)
				{
					this.input.right = false;
					this.input.left = true;
				}
				else
				{
					this.input.right = true;
					this.input.left = false;
				}
				this.input.up = false;
				this.input.down = false;
			}
			this.Action_SuperShieldBurst();
		}
		else if (this.genericTimer >= 20f)
		{
			this.state = new FPObjectState(this.State_Running);
		}
		this.Process360Movement();
	}

	/// <summary>
	/// Fires a super shield (power 10, enemy invincibility 20) and spends all cube energy.
	/// Deceleration is zeroed so the boss keeps its speed until State_ShieldRelease restores it.
	/// Presetting genericTimer to 99 makes State_Shield release on its first frame.
	/// </summary>
	private void Action_SuperShieldBurst()
	{
		this.skidTimer = 0f;
		this.deceleration = 0f;
		MillaShield millaShield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100f, -100f);
		millaShield.parentBoss = this;
		millaShield.faction = this.faction;
		millaShield.superShield = true;
		millaShield.attackPower = 10f;
		millaShield.attackEnemyInvTime = 20f;
		millaShield.animator.Play("SuperShield", -1, 0f);
		this.state = new FPObjectState(this.State_Shield);
		this.Action_PlayVoiceArray("Attack", -1);
		this.millaCubeEnergy = 0f;
		this.genericTimer = 99f;
	}

	private void State_CubeBlaster()
	{
	}

	private void State_Floating()
	{
	}

	/// <summary>
	/// Sets the shield aim in specialAttackDirection (90, 45, 0, -45 or -90) from the up/down and
	/// left/right inputs. In the air, moving against the facing selects the Back animations. After
	/// 2 time units it moves to State_ShieldRelease with the direction locked and plays the fire
	/// sound.
	/// </summary>
	public void State_Shield()
	{
		if (this.onGround)
		{
			this.deceleration = 0.110625f;
			if (this.input.up && !this.input.down)
			{
				if (!this.input.right && !this.input.left)
				{
					this.SetPlayerAnimation("Shield_Up90", 1f, 1f);
					this.specialAttackDirection = 90;
				}
				else
				{
					this.SetPlayerAnimation("Shield_Up45", 1f, 1f);
					this.specialAttackDirection = 45;
				}
			}
			else if (this.input.down && !this.input.up)
			{
				this.SetPlayerAnimation("Shield_Down45", 1f, 1f);
				this.specialAttackDirection = -45;
			}
			else
			{
				this.SetPlayerAnimation("Shield_Straight", 1f, 1f);
				this.specialAttackDirection = 0;
			}
			if (this.input.left)
			{
				this.direction = FPDirection.FACING_LEFT;
			}
			else if (this.input.right)
			{
				this.direction = FPDirection.FACING_RIGHT;
			}
			this.angle = this.groundAngle;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			if (this.input.up && !this.input.down)
			{
				if (!this.input.right && !this.input.left)
				{
					this.SetPlayerAnimation("AirShield_Up90", 0f, 0f);
					this.specialAttackDirection = 90;
				}
				else if ((this.velocity.x > 0f && this.direction == FPDirection.FACING_LEFT) || (this.velocity.x < 0f && this.direction == FPDirection.FACING_RIGHT))
				{
					this.SetPlayerAnimation("AirShield_UpBack45", 0f, 0f);
					this.specialAttackDirection = 45;
				}
				else
				{
					this.SetPlayerAnimation("AirShield_Up45", 0f, 0f);
					this.specialAttackDirection = 45;
				}
			}
			else if (this.input.down && !this.input.up)
			{
				if (!this.input.right && !this.input.left)
				{
					this.SetPlayerAnimation("AirShield_Down90", 0f, 0f);
					this.specialAttackDirection = -90;
				}
				else if ((this.velocity.x > 0f && this.direction == FPDirection.FACING_LEFT) || (this.velocity.x < 0f && this.direction == FPDirection.FACING_RIGHT))
				{
					this.SetPlayerAnimation("AirShield_DownBack45", 0f, 0f);
					this.specialAttackDirection = -45;
				}
				else
				{
					this.SetPlayerAnimation("AirShield_Down45", 0f, 0f);
					this.specialAttackDirection = -45;
				}
			}
			else if ((this.velocity.x > 0f && this.direction == FPDirection.FACING_LEFT) || (this.velocity.x < 0f && this.direction == FPDirection.FACING_RIGHT))
			{
				this.SetPlayerAnimation("AirShield_Back", 0f, 0f);
				this.specialAttackDirection = 0;
			}
			else
			{
				this.SetPlayerAnimation("AirShield_Straight", 0f, 0f);
				this.specialAttackDirection = 0;
			}
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer >= 2f)
		{
			if (this.onGround)
			{
				// Blanks currentAnimation before setting the same name again, so the ground shield
				// animation restarts from its first frame.
				string animationName = this.currentAnimation;
				this.currentAnimation = string.Empty;
				this.animator.Play(animationName, -1, 0f);
				this.SetPlayerAnimation(animationName, 0f, 0f);
			}
			this.genericTimer = 0f;
			this.directionLock = true;
			this.state = new FPObjectState(this.State_ShieldRelease);
			this.idleTimer = -this.fightStanceTime;
			this.Action_PlaySoundUninterruptable(this.sfxMillaShieldFire);
		}
	}

	/// <summary>
	/// Fires the remaining volley shots more than 5 units apart by changing inputs and calling
	/// Action_CubeBlaster, which returns to State_Shield so each shot is aimed again. After more
	/// than 15 units with nothing left, it unlocks direction, restores deceleration and advances
	/// nextAttack.
	/// </summary>
	public void State_ShieldRelease()
	{
		this.directionLock = true;
		if (this.onGround)
		{
			this.input.left = false;
			this.input.right = false;
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.shotsToFire > 0 && this.genericTimer > 5f)
		{
			this.shotsToFire--;
			this.genericTimer = 0f;
			// The count after decrementing picks the aim of the next shot: 3 is forward and up, 2
			// keeps only up, 1 adds the backward input, and 0 drops up.
			switch (this.shotsToFire)
			{
			case 0:
				this.input.up = false;
				break;
			case 1:
				if (this.direction == FPDirection.FACING_RIGHT)
				{
					this.input.left = true;
				}
				else
				{
					this.input.right = true;
				}
				break;
			case 2:
				this.input.left = false;
				this.input.right = false;
				break;
			case 3:
				if (this.direction == FPDirection.FACING_RIGHT)
				{
					this.input.right = true;
				}
				else
				{
					this.input.left = true;
				}
				this.input.up = true;
				break;
			}
			this.Action_CubeBlaster();
		}
		else if (this.genericTimer > 15f)
		{
			this.directionLock = false;
			this.deceleration = 0.110625f;
			if (this.onGround)
			{
				this.state = new FPObjectState(this.State_Running);
				this.nextAttack++;
			}
			else
			{
				this.state = new FPObjectState(this.State_Running);
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.nextAttack++;
			}
		}
		this.Process360Movement();
	}

	/// <summary>
	/// Pool type ID from FPStage.RegisterObjectType; -1 until Start runs.
	/// </summary>
	public static int classID = -1;

	/// <summary>
	/// Patrol box offsets from the spawn point; left and right bound movement in CheckBoundaries,
	/// and visible draws the box as a gizmo.
	/// </summary>
	[Header("Boss Settings")]
	public FPHitBox walkRange;

	/// <summary>
	/// Horizontal distance from the target beyond which the running boss turns back toward it; also
	/// the enemy search radius for a Player-faction boss.
	/// </summary>
	public float pursuitRange;

	/// <summary>
	/// Chase target used only when faction is "Player".
	/// </summary>
	public FPBaseObject targetToPursue;

	public AudioClip sfxMillaShieldSummon;

	public AudioClip sfxMillaShieldFire;

	public AudioClip sfxMillaSuperShield;

	public AudioClip sfxMillaCubeSpawn;

	private int nextMotion;

	/// <summary>
	/// Shots left in the current volley; set to 4 in State_Running and counted down by
	/// State_ShieldRelease.
	/// </summary>
	private int shotsToFire;
}
