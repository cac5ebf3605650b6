using System;
using UnityEngine;

public class PlayerBossNeera : PlayerBoss
{
	[Header("Boss Settings")]
	public FPHitBox walkRange;				// the range the player is allowed to stay within
	public float pursuitRange;				// the max range AI players are allowed to chase the player
	public FPBaseObject targetToPursue;		// who should AI players follow when they are out of the walk range?
	public bool useDownSpecial;
	public FPBaseObject[] jumpPoints;
	public AudioClip sfxSlam;
	private int nextMotion;
	private int comboState;
	private int nextSpecial;
	public static int classID = -1;

	// Editor
	private void OnDrawGizmosSelected()
	{
		Vector3 a = new Vector3(0f, 0f);
		Vector3 b = new Vector3(0f, 0f);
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

	// Runtime
	private void Start()
	{
		// store original health as the flinch damage variable
		this.healthToFlinch = this.health - 25f;

		// do general startup
        base.Start();

		// save id
        classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
        // The id is stored statically and per instance; ResetStaticVars puts it back to -1 so a
        // reloaded stage registers again.
        this.objectID = classID;

		// don't change color if this is the default player! it's already the correct color
		if (FPSaveManager.character == FPCharacterID.NEERA)
		{
			// change palette colors
			SpriteRenderer currentRenderer = GetComponent<SpriteRenderer>();
			if (currentRenderer != null) // normal
				currentRenderer.color = new Color(0f, 1f, 1f);
			SpriteOutline currentRendererOutline = GetComponent<SpriteOutline>(); // color outline
			if (currentRendererOutline != null)
				currentRendererOutline.enabled = true;
		}
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
        
        classID = -1;
	}

	// Boss
	private void InteractWithObjects()
	{
		// Damage Checks
		// Flinch?
		if (this.health <= this.healthToFlinch)
		{
			// Lowers the threshold by one 25 step per flinch, so each further 25 points of damage
			// gives one more flinch; Start sets the first threshold 25 below starting health.
			this.healthToFlinch -= 25f;

			// invincibility
			this.invincibility = 60f;

			// Hurt
			this.Action_Hurt();
		}

		// KO?
		if (this.state != State_KO && this.health <= 0f)
		{
			// Defrost
			if (this.frozen == true)
			{
				// init defrost counter
				this.defrostTimer = 0f;

				// destroy ice block
				this.DestroyIceBlock();

                // set speed
                FPExtensions.SetSpeed(this.animator, 1f);

                // unfreeze
                this.frozen = false;
			}
			
			// sfx
			this.Action_PlaySound(this.sfxKO);

			// vo
			this.Action_PlayVoice(this.vaKO);

			// init KO timer
			this.genericTimer = 35f;

			// stop BGM if it is for a boss
			if (this.bgmBoss != null)
                FPAudio.StopMusic();

            // use slowdown effect
            FPStage.SetGameSpeed(0.25f);
            // Carries three quarters of the current horizontal speed and adds the last hit's
            // knockback, so the KO launch keeps momentum; e.g. 4 * 0.75 + 2 = 5.
            this.velocity.x = (this.velocity.x * 0.75f) + this.hurtKnockbackX;
			this.velocity.y = 8f;
			this.onGround = false;

			// adjust speed
			if (this.velocity.x < 3f && this.velocity.x > -3f)
			{
				// A knockback of exactly zero falls to the left launch, so a KO with no knockback
				// always flies at -3.
				if (this.hurtKnockbackX > 0f)
					this.velocity.x = 3f;
				else
					this.velocity.x = -3f;
			}

            // Fix KO timer
            this.genericTimer = -20f;

			// make invincible
			this.invincibility = 200f;

			// remove hitstun
			this.hitStun = 0f;
            
			// state == KO
			this.state = this.State_KO;
		}

		// Make touch hitbox passable to player
		switch (this.DamageCheck())
		{
			case DAMAGED:
				this.flashTime = 2f;
				break;
			case KILLED:
				// Keeps the boss updating while off screen so the knocked-out fall can finish.
				this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				this.velocity.y = 4.5f;
				break;
			case FROZEN:
				// Any current state is replaced; State_Frozen builds the ice block on its next run
				// and returns to State_Init when it thaws.
				this.state = this.State_Frozen;
				break;
		}

        // fix iceblock
		this.cannotBeFrozen = false;
	}
	
	private void Update()
	{
		// wait for register
		if (!FPStage.objectsRegistered)
			return;

		// Player Boss Updates Generic
		this.PlayerBossUpdate();

        // get player if target is not valid
        if (this.targetPlayer == null)
            this.targetPlayer = FPStage.FindNearestPlayer(this, 100000f);

		// check if we need to intialize the boss
		if (this.state == this.State_Init)
		{
			// Init lasts a single frame: it sets the airborne pose, then moves on to the waiting
			// or the running state depending on activation.
			this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			if (!this.bossActivated)
				this.state = this.State_Default;
			else
				this.state = this.State_Running;
		}
		else if (this.state == this.State_Guard)
		{
			// stay near player if on ground (for now)
			this.CheckBoundaries();
            // Only Guard runs movement from Update; the other states call Process360Movement
            // themselves.
            this.Process360Movement();
		}

		// get attack knockback
        if (this.state != State_Frozen && this.state != State_KO)
        {
            // Knockback handed to touched players is half the boss's own speed, ground speed on
            // the ground and air speed in the air.
            if (this.onGround == true)
                this.attackKnockback.x = this.groundVel * 0.5f;
            else
                this.attackKnockback.x = this.velocity.x * 0.5f;
            this.attackKnockback.y = this.velocity.y * 0.5f;

			// if active, check for player attack collision
			if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == true)
			{
                FPBaseObject player = null;
                while (FPStage.ForEach(FPPlayer.classID, ref player))
                {
                    FPPlayer hitPlayer = (FPPlayer)player;
                    
                    // Hits need an opposing faction and no invincibility on the player; the boss's
                    // attack hitbox is tested against the player's touch hitbox.
                    if (hitPlayer.invincibilityTime <= 0f && this.faction != hitPlayer.faction && FPCollision.CheckOOBB(this, this.hbAttack, player, hitPlayer.hbTouch) == true)
                    {
						// set hitstun
						if (hitPlayer.guardTime <= 15f)
	                        hitPlayer.hitStun = 4f;

                        // set knockback
						hitPlayer.hurtKnockbackX = this.attackKnockback.x;
						hitPlayer.hurtKnockbackY = this.attackKnockback.y;

						// damage player
						hitPlayer.healthDamage += 0.5f;

                        // hitspark
                        hitPlayer.Action_HitSpark(this);

						// stop bosses movement
						this.hitStun = 4f;
                    }
                }
            }
		}
	}
	
	private void LateUpdate()
	{
		// wait for register
		if (!FPStage.objectsRegistered)
			return;

		// check if frozen
		this.PlayerBossLateUpdate();
		// Catches leaving State_Frozen by any route other than the thaw, such as the KO check, so
		// the ice block and animator speed never stay behind.
		if (this.frozen == true && this.state != State_Frozen)
		{
			// init defrost counter
			this.defrostTimer = 0f;

			// destroy ice block
			this.DestroyIceBlock();

            // set speed
            FPExtensions.SetSpeed(this.animator, 1f);

			// unfreeze
			this.frozen = false;
		}

		// Current boss should build up energy
		if (this.state != this.State_Default && this.energy < 100f)
			this.energy += 0.4f * FPStage.deltaTime;
	}
	
	public void State_Frozen()
	{
		// Check if frozen
		if (this.frozen == false && this.freezeTimer > 0f)
		{
			// init ice block
			this.iceBlockBack = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			this.iceBlockBack.parentObject = this;
			this.iceBlockBack.yOffset = 6f;
			
			// init ice block
			this.iceBlock = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			this.iceBlock.parentObject = this;
			this.iceBlock.yOffset = 6f;
			
			// frozen!
			this.frozen = true;
		}

		// decrease defrostTimer
		if (this.defrostTimer < 60f)
		{
			// The freeze lasts 60 units of stage time, after which the boss thaws and restarts
			// from State_Init.
			this.defrostTimer += FPStage.deltaTime;

			// Freeze Character
			FPExtensions.SetSpeed(this.animator, 0f);
		}
		else
		{
			// init defrost counter
			this.defrostTimer = 0f;

			// destroy ice block
			this.DestroyIceBlock();

            // set speed
            FPExtensions.SetSpeed(this.animator, 1f);

			// unfreeze
			this.frozen = false;

            // back to idle state if iceblock fails
			this.state = this.State_Init;
		}

		this.InteractWithObjects();
	}

	public void Action_FacePlayer()
	{
		if (this.targetPlayer != null)
		{
			// When the x positions are equal the facing is left as it is.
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

	private void CheckBoundaries()
	{
		// Meet player
		if (this.faction != "Player")
		{
            // Enemy-side bosses chase the nearest player within 640 units; player-faction bosses
            // follow targetToPursue instead.
            FPPlayer player = FPStage.FindNearestPlayer(this, 640f);
			if (player != null)
			{
				// Face player
				if (this.invincibility > 0f)
				{
					// While invincible the boss turns toward the target with a 10 unit dead zone,
					// so it does not flip every frame when standing on it.
					if (this.position.x > player.position.x + 10f)
						this.direction = FPDirection.FACING_LEFT;
					else if (this.position.x < player.position.x - 10f)
						this.direction = FPDirection.FACING_RIGHT;
				}
				else if (this.state == State_Running)
				{
					// While running it turns only once the target is more than pursuitRange away,
					// so inside that band it keeps walking the way it faces.
					if (this.position.x > player.position.x + this.pursuitRange)
						this.direction = FPDirection.FACING_LEFT;
					else if (this.position.x < player.position.x - this.pursuitRange)
						this.direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		else if (this.targetToPursue != null)
		{
			// Face player
			if (this.invincibility > 0f)
			{
				if (this.position.x > this.targetToPursue.position.x + 10f)
					this.direction = FPDirection.FACING_LEFT;
				else if (this.position.x < this.targetToPursue.position.x - 10f)
					this.direction = FPDirection.FACING_RIGHT;
			}
			else if (this.state == State_Running)
			{
				if (this.position.x > this.targetToPursue.position.x + this.pursuitRange)
					this.direction = FPDirection.FACING_LEFT;
				else if (this.position.x < this.targetToPursue.position.x - this.pursuitRange)
					this.direction = FPDirection.FACING_RIGHT;
			}
		}

		// Keep within boundaries
		if (this.walkRange.enabled && this.position.x > this.start.x + this.walkRange.right)
			this.direction = FPDirection.FACING_LEFT;
		else if (this.walkRange.enabled && this.position.x < this.start.x + this.walkRange.left)
   			this.direction = FPDirection.FACING_RIGHT;

		// reverse on wall collision if wall hitbox overlaps
		if (this.colliderWall != null)
		{
			if (this.onGround == true)
				this.groundVel = -this.groundVel;
			else
				this.velocity.x = -this.prevVelocity.x;
			// Toggles the facing flag; the velocity is flipped as well so the turn takes effect
			// this frame.
			this.direction = (this.direction ^ FPDirection.FACING_RIGHT);	// swap direction
		}

		// figure out what direction we're facing and move that way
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

	// Boss States
	private void State_Default()
	{
		// fight stance
		this.SetPlayerAnimation("FightStance", 0f, 0f);
		// Clears the sprite so the boss stays hidden until it activates.
		this.spriteRenderer.sprite = null;

		// check if boss is activated
		if (this.bossActivated == false && 
            FPStage.timeEnabled == true && 
            this.targetPlayer != null && 
            this.targetPlayer.position.x > this.position.x - this.bossActivation.x && 
            this.targetPlayer.position.x < this.position.x + this.bossActivation.x && 
            this.targetPlayer.position.y > this.position.y - this.bossActivation.y && 
            this.targetPlayer.position.y < this.position.y + this.bossActivation.y)
		{
			// BGM change if this is a boss
			if (this.bgmBoss != null)
                FPAudio.PlayMusic(this.bgmBoss);
						
			// play intro vo
            this.Action_PlayVoice(this.vaStart[UnityEngine.Random.Range(0, this.vaStart.Length)]);
			this.isTalking = true;

			// start talking animation time and state
			this.voiceTimer = 240f;
			this.bossActivated = true;

			// LOAD BOSS HUD
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
			if (bossHud != null)
				bossHud.MoveIn();

			// stand up
			this.genericTimer = -30f;
			this.state = this.State_Running;
		}

		// if player is offline, snap to active
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == false)
		{
			this.bossActivated = true;

			// LOAD BOSS HUD
			FPBossHud bossHud = base.GetComponent<FPBossHud>();
            if (bossHud != null)
                bossHud.MoveIn();

            // stand up
            this.state = this.State_Running;
        }
	}

	private void State_Idle()
	{
		this.InteractWithObjects();
        this.Process360Movement();

		// freeze movement
		this.input.left = false;
        this.input.right = false;

		// Perform speed update
		if (this.onGround == true)
		{
            this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.ApplyGroundAnimation();
			
			// endlag
			if (this.genericTimer > 40f)
			{
				this.state = this.State_Running;
				return;
			}
		}
		else
		{
            this.ApplyAirForces();
            this.ApplyGravityForce();

			// fix animation
			if (this.currentAnimation == "Walking" || this.currentAnimation == "Running" || this.currentAnimation == "TopSpeed" || this.currentAnimation == "Hit1" || this.currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                FPExtensions.SetSpeed(this.animator, 1f);
			}
		}
        this.ApplyGroundAnimation();

		// perform a "wait-state"
		this.genericTimer += FPStage.deltaTime;
	}
	
	private void State_Running()
	{
        this.InteractWithObjects();
        this.Process360Movement();

		// turn off
		if (FPStage.timeEnabled == false)
		{
			// energy loss
			this.energy = 0f;

			// remove attack motivation
			this.genericTimer = 0f;
		}

		// Perform speed update
		if (this.onGround == true)
		{
			// set ground variables for physics
            this.ApplyGroundForces();
			this.angle = this.groundAngle;

			// update animation
			this.ApplyGroundAnimation();

			// pick move
			if (this.genericTimer >= 0f)
			{
				// start moves if activated
				if (FPStage.timeEnabled == false)
				{
					// go back to standing
					this.state = this.State_Idle;
				}
				else if (this.energy >= 100f && this.nextSpecial == 0)
				{
					this.energy = 0f;
					if (this.useDownSpecial == true)
						this.nextSpecial++;
					if (this.onGround == true)
					{
						this.SetPlayerAnimation("Freeze", 0f, 0f);
					}
					else
					{
						this.SetPlayerAnimation("AirFreeze", 0f, 0f);
					}
					this.state = this.State_Attack;
				}
				else if (this.nextAttack % 3 == 0)
				{
					this.nextAttack++;
					this.SetPlayerAnimation("AttackNeutral", 0f, 0f);
					this.state = this.State_NeutralAttack;
				}
				else if (this.genericTimer > 30f)
				{
					// start over cooldown
					this.genericTimer = 0f;

					// hop into the air by default
					this.velocity.y = 10f;
					this.onGround = false;

					// Do action
					this.state = this.State_Jumping;
					this.Action_PlaySound(this.sfxJump);

					// end state
					return;
				}
			}
		}
		else
		{
            this.ApplyAirForces();
            this.ApplyGravityForce();

			// fix animation
			if (this.currentAnimation == "Walking" || this.currentAnimation == "Running" || this.currentAnimation == "TopSpeed" || this.currentAnimation == "Hit1" || this.currentAnimation == "Hit2")
			{
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                FPExtensions.SetSpeed(this.animator, 1f);
			}
		}

		// Get motivated to attack if no enemy is around (for now players only)
		if (this.faction == "Player" && FPStage.FindNearestEnemy(this, this.pursuitRange, string.Empty) == null)
		{
			this.energy -= 0.4f * FPStage.deltaTime;
		}
		else
		{
			// perform a "wait-state"
			this.genericTimer += FPStage.deltaTime;
		}

		// face targetPlayer and go towards them
		this.CheckBoundaries();
	}

	private void State_Jumping()
	{
        this.InteractWithObjects();
        this.Process360Movement();

		// revert rotation
		this.RotatePlayerUpright();

		// perform a "wait-state"
		this.genericTimer += FPStage.deltaTime;

		// wait until grounded to attack
		if (this.onGround == true)
		{
            this.ApplyGroundForces();

			// Landing after a jump moves index 0 to 1 so the next jump begins with the air
			// neutral.
			switch (this.nextAttack)
			{
			case 0:
				this.nextAttack++;
				break;
			}
		}
		else
		{
			this.SetPlayerAnimation("Jumping", 0f, 0f);
            FPExtensions.SetSpeed(this.animator, 1f);
            this.ApplyAirForces();
            this.ApplyGravityForce();

			// energy attack
			if (this.energy >= 100f && this.nextSpecial == 1)
			{
				this.energy = 0f;

				// pick next attack
                this.nextSpecial = 0;
				
				// Attack based on ground state
				if (this.onGround == true)
				{
					this.SetPlayerAnimation("SpecialDown", 0f, 0f);
				}
				else
				{
					this.SetPlayerAnimation("AirSpecialDown", 0f, 0f);
				}
				this.state = this.State_Attack;
			}
			else if (this.nextAttack % 3 == 1)
			{
				this.SetPlayerAnimation("AirAttackNeutral", 0f, 0f);
				this.state = this.State_NeutralAttack;
			}
			else if (this.nextAttack % 3 == 2)
			{
				this.nextAttack++;
				this.SetPlayerAnimation("AirAttackNeutral", 0f, 0f);
				this.state = this.State_NeutralAttack;
			}

            else if (this.genericTimer > 20f && this.velocity.y < 0f)
            {
                this.genericTimer = 0f;
                
				// Falling after 20 units alternates by parity between the downward slam and the
				// rising attack.
				switch (this.nextAttack % 2)
				{
					case 0:
						// drive down into ground
						this.nextAttack++;
						this.SetPlayerAnimation("AirAttackDown", 0f, 0f);
						this.state = this.State_Attack;
                        this.Action_PlaySoundUninterruptable(this.sfxSlam);
                        break;
					case 1:
						this.nextAttack++;
						this.SetPlayerAnimation("AirAttackUp", 0f, 0f);
						this.state = this.State_Attack;
						break;
                }
            }
		}
	}

	private void State_Icicles()
	{
		// Perform speed update
		if (this.onGround == true)
		{
            this.ApplyGroundForces();
			this.angle = this.groundAngle;
		}
		else
		{
            this.ApplyAirForces();
            this.ApplyGravityForce();
		}

		// check if on ground
		if (this.onGround == true)
		{
			// Starts the running cooldown at 20, so the next hop comes 10 units sooner than after
			// a normal landing.
			this.genericTimer = 20f; // overrun time for cooldown
			this.state = this.State_Running;
		}
		
		// face targetPlayer and go towards them
		this.CheckBoundaries();
        this.InteractWithObjects();
        this.Process360Movement();
	}
	
	private void State_NeutralAttack()
	{
		// Perform speed update
		if (this.onGround == true)
		{
            this.ApplyGroundForces();
			this.angle = this.groundAngle;
		}
		else
		{
            this.ApplyAirForces();
            this.ApplyGravityForce();
		}
		
		// Check if last motion is over
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.8f)
		{
			// start active timer
			this.genericTimer = 0f;

			// check if on ground
			if (this.onGround == true)
			{
				// set ground attack
				this.SetPlayerAnimation("AttackForward", 0f, 0f);
				this.state = this.State_Attack;
			}
			else if (this.nextAttack % 3 == 1)
			{
				// set air attack
				this.nextAttack++;
				this.SetPlayerAnimation("AirAttackNeutral_Loop", 0f, 0f);
				this.state = this.State_Icicles;
			}
			else
			{
				// set air attack
				this.SetPlayerAnimation("AirAttackForward", 0f, 0f);
				this.state = this.State_Attack;
			}
		}
		
		// face targetPlayer and go towards them
		this.CheckBoundaries();
        this.InteractWithObjects();
        this.Process360Movement();
	}
	
	private void State_Attack()
	{
		// Perform speed update
		if (this.onGround == true)
		{
            this.ApplyGroundForces();
			this.angle = this.groundAngle;
			this.input.left = false;
            this.input.right = false;

			// face targetPlayer and go towards them
			if (this.currentAnimation == "AttackForward")
			{
				this.CheckBoundaries();
			}
		}
		else
		{
            this.ApplyAirForces();
            this.ApplyGravityForce();

			// face targetPlayer and go towards them
			this.CheckBoundaries();
		}

		// wait a bit
		this.genericTimer += FPStage.deltaTime;
		// The 2 unit minimum stops the end check from reading the previous animation's time before
		// the new one has taken over.
		if (this.genericTimer > 2f)
		{
			// return to cooldown if last animation is over
			if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				// A random head start of 0 to 20 on the running cooldown varies the time until the
				// next hop.
				this.genericTimer = UnityEngine.Random.Range(0f, 20f);
				this.state = this.State_Running;
				this.SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			}
		}
        this.InteractWithObjects();
        this.Process360Movement();
	}
}
