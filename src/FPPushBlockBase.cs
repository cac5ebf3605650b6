/*
 * Drives a physics block that rests on terrain, slides down steep slopes, falls under gravity and
 * can be pushed by players. When isKickable is set, damage launches it as a kick. Start sizes the
 * solid, push and weakpoint hitboxes from the BoxCollider2D before the base setup runs. After
 * that, Update calls the current state delegate each frame, but only once stage objects are
 * registered. State_Default orders the work: kicks first, then the block's own movement, whose
 * displacement (deltaPos) is used to carry riding players and resolve solid collisions. A
 * wall-rebound lock shared by Kick and its countdown keeps a rebounded kick's direction for a set
 * time.
 */
using UnityEngine;

public class FPPushBlockBase : FPBaseEnemy {
	//Hitboxes
	[Header("PushBlock Hitboxes")]
	public FPHitBox hbSolid;
	public FPHitBox hbPush;
	/// <summary>
	/// Set in SetupProperties to this object's BoxCollider2D, or null if it has none. Player ground
	/// and wall colliders are compared against it to tell whether a player stands on or pushes this
	/// block.
	/// </summary>
	[HideInInspector] public Collider2D colliderBlock;

	//States
	protected Vector2 prevPos;
	/// <summary>
	/// Displacement made by UpdateOwnMovement in the current frame. It is used to carry a standing
	/// player and to set that player's platformVelocity.
	/// </summary>
	protected Vector2 deltaPos;

	//Additional Properties
	public float kickPrevVelocityYMultiplier = 0;
	public bool isKickable = false;
	public float extraWeakpointOffsetX = 0f;
	public float extraWeakpointOffsetY = 0f;

	//Sfx Settings
	[Header("Sfx Settings")]
	public AudioClip sfxPush;
	public AudioClip sfxSlam;
	protected float sfxTimer = 0;
	protected int wallReboundDirectionLock = 0;		//If a pushblock hits a wall after being kicked, a timer will be set after the collision, locking the direction regardless of the circumstances.
	/// <summary>
	/// Counts down by FPStage.deltaTime. While it is above zero, Kick uses wallReboundDirectionLock
	/// as its sign and skips the wall check.
	/// </summary>
	protected float wallReboundDirectionLockTimer = 0;
	
	[Header("Physics Stats")]
	public float groundDeceleration = 0.875f;
	public float gravityStrength = -0.375f;
	public float terminalVelocityY = -24f;

	[Header("Physics Stats - Pushing")]
	public float pushVelocity = 1.75f;

	[Header("Physics Stats - Sliding")]
	public bool canSlideOffSlopes = true;
	public float slideOffAngle = 30f;
	public float slidingVelocity = 0.375f;
	public float topSlideSpeed = 6f;

	[Header("Physics Stats - Kicking")]
	//If a value is set to 0, the attribute will not be considered, factoring in the previous velocity.
	public float kickVelocityX = 3f;
	public float kickVelocityY = 3f;
	public float kickPrevVelocityXMultiplier = 1f;
	public float kickTerminalVelocityX = 6f;
	public float kickTerminalVelocityY = 3f;

	[Header("Behaviour Settings")]
	public bool isPushable = true;
	public bool isPushableFromTopSide = true;
	public bool losesXVelocityWhenPushedOff = true;
	public float wallReboundDirectionLockDuration = 15f;

	//*********Funcs*********//
	protected virtual void SetupProperties() {
		BoxCollider2D collider = gameObject.GetComponent<BoxCollider2D>();
		colliderBlock = collider;
		//Hitboxes
		if(collider != null) {										//Solid//
			// The solid box matches the collider exactly. For example, a 32x32 collider with zero
			// offset gives top 16, bottom -16, right 16 and left -16.
			hbSolid.top = collider.size.y * 0.5f + collider.offset.y;
			hbSolid.bottom = collider.size.y * -0.5f + collider.offset.y;
			hbSolid.right = collider.size.x * 0.5f + collider.offset.x;
			hbSolid.left = collider.size.x * -0.5f + collider.offset.x;
			hbSolid.enabled = true;

																//Push//
			hbPush.top = collider.size.y * 0.5f + collider.offset.y - 8;
			hbPush.bottom = collider.size.y * -0.5f + collider.offset.y + 8;
			hbPush.right = collider.size.x * 0.5f + collider.offset.x + 8;
			hbPush.left = collider.size.x * -0.5f + collider.offset.x - 8;
			hbPush.enabled = true;

																//Hit//
			hbWeakpoint.top = collider.size.y * 0.5f + collider.offset.y + extraWeakpointOffsetY;
			hbWeakpoint.bottom = collider.size.y * -0.5f + collider.offset.y - extraWeakpointOffsetY;
			hbWeakpoint.right = collider.size.x * 0.5f + collider.offset.x + extraWeakpointOffsetX;
			hbWeakpoint.left = collider.size.x * -0.5f + collider.offset.x - extraWeakpointOffsetX;
			hbWeakpoint.enabled = true;
		}
		else {
			// Without a BoxCollider2D all three hitboxes are disabled and colliderBlock stays
			// null.
			hbSolid.enabled = false;
			hbPush.enabled = false;
			hbWeakpoint.enabled = false;
		}

		//Physics
		enablePhysics = true;
		// Starting grounded means the first frame applies no gravity and does not trigger the
		// landing sound in PlaySfxOnLanding.
		onGroundLastFrame = true;
		onGround = true;

		isHarmless = true;
		cannotBeFrozen = true;
		noLifesteal = true;
		cannotBeKilled = true;

		// Clears any leftover rebound lock, so the first kick picks its direction from the damage
		// source.
		wallReboundDirectionLock = 0;
		wallReboundDirectionLockTimer = 0;

		//Default state
		state = State_Default;
	}
	/// <summary>
	/// SetupProperties runs before base.Start so the hitboxes and state already exist when the base
	/// setup runs. FPPushBlock.Start registers the object type after both.
	/// </summary>
	protected void Start () {
		SetupProperties();
		base.Start();
	}
	public override bool CanBeTargeted() {
		return false;
	}
	// Update is called once per frame
	protected void Update () {
		// Frames before stage registration are skipped entirely, timers included.
		if(!FPStage.objectsRegistered) return;

		if(state != null)
			state();
	}
	/// <summary>
	/// prevPos is taken after the kick and just before movement, so deltaPos holds only this
	/// frame's movement, which InteractWithPlayer then applies to riders. The landing check comes
	/// last, after movement has updated onGround.
	/// </summary>
	void State_Default() {
		UpdateInvincibilityTimer();
		if(isKickable)
			InteractWithObjects();
		UpdateWallReboundDirectionLockTimer();
		prevPos = position;
		UpdateOwnMovement();
		deltaPos = position - prevPos;
		InteractWithPlayer();
		PlaySfxOnLanding();
	}
	/// <summary>
	/// A hit that damages or would kill is turned into a kick. Clearing onGround makes the next
	/// UpdateOwnMovement take the airborne branch.
	/// </summary>
	protected virtual void InteractWithObjects() {
		int dmgCheck = DamageCheck();
		if(dmgCheck == DAMAGED || dmgCheck == KILLED) {
			Kick();
			onGround = false;
			health = 1; //Always keep one heart.
		}
	}
	/// <summary>
	/// kickSign pushes away from the damage source: a source to the right gives -1, otherwise 1.
	/// With no source it is 0, so only the old velocity carries over. While the rebound lock runs,
	/// the locked direction wins instead.
	/// </summary>
	protected virtual void Kick() {
		int kickSign = 1;
		if(wallReboundDirectionLockTimer <= 0) {
			if(damageSource != null) {
				if(damageSource.position.x > position.x) kickSign = -1;
			}
			else kickSign = 0;
		}
		else kickSign = wallReboundDirectionLock;

		// With the defaults, a block moving at 2 and hit from the left gets 2*1 + 3 = 5
		// horizontally, clamped to ±kickTerminalVelocityX (6). Vertically it gets 0*old + 3 = 3,
		// and Y is capped upward only.
		velocity.x = velocity.x * kickPrevVelocityXMultiplier + kickSign * kickVelocityX;
		velocity.y = velocity.y * kickPrevVelocityYMultiplier + kickVelocityY;
		
		if(velocity.x > kickTerminalVelocityX) velocity.x = kickTerminalVelocityX;
		if(velocity.x < -kickTerminalVelocityX) velocity.x = -kickTerminalVelocityX;
		
		if(velocity.y > kickTerminalVelocityY) velocity.y = kickTerminalVelocityY;

		// When touching a wall, the collision sensors are scanned in steps of 2, from 6 when
		// moving right or 5 otherwise, up to 10. A sensor hitting that wall reverses the kick and
		// starts the lock, so later kicks keep the rebound direction.
		if(colliderWall != null && velocity.x != 0 && wallReboundDirectionLockTimer <= 0) {
			for(int i=5+(velocity.x > 0 ? 1 : 0);i<=10;i+=2) {
				if(collisionSensors[i].collision && collisionSensors[i].result[0].collider == colliderWall) {
					velocity.x *= -1f;
					wallReboundDirectionLock = velocity.x > 0 ? 1 : -1;
					wallReboundDirectionLockTimer = wallReboundDirectionLockDuration;
					break;
				}
			}
		}
	}
	protected virtual void UpdateOwnMovement() {
		if(onGround) {
			// Ground angles from 80 to 280 degrees are walls or ceilings, so the block detaches
			// from them.
			if(80 <= groundAngle && groundAngle <= 280) {
				onGround = false;
			}
			else if(canSlideOffSlopes && slideOffAngle <= groundAngle && groundAngle <= 360 - slideOffAngle) {
				groundVel += Mathf.Sin(groundAngle * FPStage.radians) * -slidingVelocity * FPStage.deltaTime;
				groundVel = Mathf.Clamp(groundVel, -topSlideSpeed, topSlideSpeed);
			}
			else {
				if(groundVel > 0) {
					groundVel -= groundDeceleration;
					if(groundVel < 0) groundVel = 0;
				}
				if(groundVel < 0) {
					groundVel += groundDeceleration;
					if(groundVel > 0) groundVel = 0;
				}
			}
		}
		else {
			// In the air, gravity lowers velocity.y, floored at terminalVelocityY.
			velocity.y += gravityStrength * FPStage.deltaTime;
			if(velocity.y < terminalVelocityY) velocity.y = terminalVelocityY;
		}
		Process360Movement();
		// Only while grounded is the sprite angle matched to the ground.
		if(onGround == true) angle = groundAngle;
	}
	protected virtual void InteractWithPlayer() {
		FPBaseObject targetPlayer = null;
		while(FPStage.ForEach(FPPlayer.classID, ref targetPlayer)) {
			FPPlayer targetPlayerScript = (FPPlayer)targetPlayer;

			// A player standing on the block inherits half of this frame's movement as
			// platformVelocity.
			if(targetPlayerScript.colliderGround == colliderBlock)
				targetPlayer.platformVelocity = deltaPos * 0.5f;

			CollisionInteraction(targetPlayerScript);

			// Pushing needs the block grounded, solid and pushable.
			if(onGround && tag == "Terrain Solid" && isPushable) {
				PushingInteraction(targetPlayerScript);
			}
		}
	}
	protected virtual void PushingInteraction(FPPlayer playerRef) {
		// The player must be grounded, playing its pushing animation and have a pushTimer of at
		// least 2.
		if(playerRef.onGround && playerRef.pushTimer >= 2 && playerRef.currentAnimation == "Pushing") {
			float prevGroundVelocity = groundVel;
			
			// Top-side push: the player stands on the block while walled by another collider. The
			// block moves at pushVelocity scaled by the cosine of the angle between the two
			// grounds. groundVel is then restored, so the push never becomes the block's own
			// momentum.
			if(isPushableFromTopSide == true && playerRef.colliderWall != null && playerRef.colliderWall != colliderBlock && playerRef.colliderGround == colliderBlock) {
				if(playerRef.input.right) {
					//Player is pushing from top
					groundVel = pushVelocity * Mathf.Cos((playerRef.groundAngle - 180 - groundAngle) * FPStage.radians);
					Process360Movement();
					UpdateTransform();
					groundVel = prevGroundVelocity;
					if(losesXVelocityWhenPushedOff == true && !onGround)
						velocity.x = 0;

					// The push sound plays once per 8 accumulated time units, and the remainder is
					// kept.
					sfxTimer += FPStage.deltaTime;
					if(sfxTimer >= 8) {
						sfxTimer %= 8;
						FPAudio.PlaySfx(sfxPush);
					}
				}
				else if(playerRef.input.left) {
					groundVel = -pushVelocity * Mathf.Cos((playerRef.groundAngle - 180 - groundAngle) * FPStage.radians);
					Process360Movement();
					UpdateTransform();
					groundVel = prevGroundVelocity;
					if(losesXVelocityWhenPushedOff == true && !onGround)
						velocity.x = 0;
					
					sfxTimer += FPStage.deltaTime;
					if(sfxTimer >= 8) {
						sfxTimer %= 8;
						FPAudio.PlaySfx(sfxPush);
					}
				}
			}
			else if(playerRef.colliderWall == colliderBlock && FPCollision.CheckOOBB(this, hbPush, playerRef, playerRef.hbTouch)) {
				if(playerRef.input.right && playerRef.position.x < position.x) {
					//Player is pushing from horizontal left
					groundVel = pushVelocity;
					Process360Movement();
					UpdateTransform();
					groundVel = prevGroundVelocity;
					if(losesXVelocityWhenPushedOff == true && !onGround)
						velocity.x = 0;

					sfxTimer += FPStage.deltaTime;
					if(sfxTimer >= 8) {
						sfxTimer %= 8;
						FPAudio.PlaySfx(sfxPush);
					}

					playerRef.groundVel = pushVelocity + 1.001f/FPStage.deltaTime;				//Compensates the boost done in FPPlayer.State_Pushing()
					// The player is moved right away, and its pushTimer is raised by 2.
					playerRef.Process360Movement();
					playerRef.pushTimer += 2;
				}
				else if(playerRef.input.left && playerRef.position.x > position.x) {
					//Player is pushing from horizontal right
					groundVel = -pushVelocity;
					Process360Movement();
					UpdateTransform();
					groundVel = prevGroundVelocity;
					if(losesXVelocityWhenPushedOff == true && !onGround)
						velocity.x = 0;

					sfxTimer += FPStage.deltaTime;
					if(sfxTimer >= 8) {
						sfxTimer %= 8;
						FPAudio.PlaySfx(sfxPush);
					}

					playerRef.groundVel = -pushVelocity - 1.001f/FPStage.deltaTime;				//Compensates the boost done in FPPlayer.State_Pushing()
					playerRef.Process360Movement();
					playerRef.pushTimer += 2;
				}
			}
		}
	}
	protected virtual void CollisionInteraction(FPPlayer playerRef) {
		// The transform is synced first so the collision test uses this frame's position. A player
		// standing on the block is moved by the same deltaPos.
		UpdateTransform();
		if(playerRef.colliderGround == colliderBlock) {
			playerRef.position.x += deltaPos.x;
			playerRef.position.y += deltaPos.y;
		}
		if(tag == "Terrain Solid" && playerRef.state != playerRef.State_KO) {
			// During State_Lilac_DragonBoostPt2, the case handlers below change no player
			// velocity.
			bool onTopCollision = (playerRef.state != playerRef.State_Lilac_DragonBoostPt2);
			// alwaysPush is true when the block is moving and the player is either airborne or
			// grounded elsewhere and standing still. It is passed on to SolidAABB.
			bool alwaysPush = ((onGround && Mathf.Abs(groundVel) >= 0.001f) || (!onGround && velocity != Vector2.zero)) &&
							  (!playerRef.onGround ||
							   (playerRef.onGround && playerRef.colliderGround != colliderBlock && Mathf.Abs(playerRef.groundVel) < 0.001f));

			// The returned side names the face of hbSolid the player met. Only velocity heading
			// into that face is zeroed, and a top landing grounds the player at the block's angle
			// when useRotation is set, otherwise at 0.
			switch(FPCollision.SolidAABB(this, hbSolid, playerRef, playerRef.hbTouch, alwaysPush, onTopCollision, false)) {
				case FPCollision.SIDE_TOP:
					if(onTopCollision && playerRef.velocity.y <= 0) {
						playerRef.onGround = true;
						playerRef.groundAngle = useRotation ? angle : 0;
						playerRef.mustRotate = true;
						playerRef.velocity.y = 0f;
					}
					break;
				case FPCollision.SIDE_LEFT:
					if(onTopCollision && playerRef.velocity.x > 0) {
						playerRef.velocity.x = 0f;
						if(playerRef.onGround) playerRef.groundVel = 0f;
					}
					break;
				case FPCollision.SIDE_RIGHT:
					if(onTopCollision && playerRef.velocity.x < 0) {
						playerRef.velocity.x = 0f;
						if(playerRef.onGround) playerRef.groundVel = 0f;
					}
					break;
				case FPCollision.SIDE_BOTTOM:
					if(onTopCollision && playerRef.velocity.y > 0) {
						playerRef.velocity.y = 0f;
					}
					break;
				default:
					break;
			}
		}
	}
	/// <summary>
	/// Like the invincibility countdown below, this counts down only while positive and may end
	/// slightly below zero.
	/// </summary>
	protected virtual void UpdateWallReboundDirectionLockTimer() {
		if(wallReboundDirectionLockTimer > 0)
			wallReboundDirectionLockTimer -= FPStage.deltaTime;
	}
	protected virtual void UpdateInvincibilityTimer() {
		if(invincibility > 0)
			invincibility -= FPStage.deltaTime;
	}
	/// <summary>
	/// Plays sfxSlam on the first grounded frame after being airborne, judged against
	/// onGroundLastFrame.
	/// </summary>
	protected virtual void PlaySfxOnLanding() {
		if(!onGroundLastFrame && onGround)
			FPAudio.PlaySfx(sfxSlam);
	}
}
