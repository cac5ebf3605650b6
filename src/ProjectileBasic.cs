/*
 * Moves a pooled stage projectile each frame, applies damage and deflection on contact, and ends
 * it in a configurable explosion effect. Update integrates gravity, sine-wave or parent-relative
 * motion, then runs CollisionCheck once the short grace timer runs out. CollisionCheck tests
 * terrain, players, shield objects and rockets, and it may destroy the projectile or start a brief
 * hitbox-off stun. Every destruction path calls CreateExplosion before FPStage.DestroyStageObject,
 * so the trail, callback and spawned effects are handled first. ObjectCreated must reset per-shot
 * fields, because spawners set values such as faction or explodeType only after creation.
 */
using System;
using UnityEngine;

public class ProjectileBasic : FPBaseObject
{

	/// <summary>
	/// Draws the four edges of hbTouch in dark red. Its edges are offsets from the transform
	/// position, so a box with left -8 and right 8 at x 100 spans x 92 to 108.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 lineStart = Vector3.zero;
		Vector3 lineEnd = Vector3.zero;
		if (this.hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			lineStart.x = base.transform.position.x + this.hbTouch.left;
			lineEnd.x = base.transform.position.x + this.hbTouch.right;
			lineStart.y = (lineEnd.y = base.transform.position.y + this.hbTouch.top);
			Gizmos.DrawLine(lineStart, lineEnd);
			lineStart.x = base.transform.position.x + this.hbTouch.left;
			lineEnd.x = base.transform.position.x + this.hbTouch.right;
			lineStart.y = (lineEnd.y = base.transform.position.y + this.hbTouch.bottom);
			Gizmos.DrawLine(lineStart, lineEnd);
			lineStart.x = (lineEnd.x = base.transform.position.x + this.hbTouch.left);
			lineStart.y = base.transform.position.y + this.hbTouch.top;
			lineEnd.y = base.transform.position.y + this.hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);
			lineStart.x = (lineEnd.x = base.transform.position.x + this.hbTouch.right);
			lineStart.y = base.transform.position.y + this.hbTouch.top;
			lineEnd.y = base.transform.position.y + this.hbTouch.bottom;
			Gizmos.DrawLine(lineStart, lineEnd);
		}
	}

	private void Start()
	{
		// The controller is assigned before base.Start so the Animator already plays this
		// projectile's clips when the base setup runs.
		this.animator = base.GetComponent<Animator>();
		this.animator.runtimeAnimatorController = this.animatorController;
		base.Start();
		// The type id is static and shared by all instances, so each instance's objectID matches
		// the one id used for pool lookups.
		ProjectileBasic.classID = FPStage.RegisterObjectType(this, base.GetType(), 128);
		this.objectID = ProjectileBasic.classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		// Puts the shared id back to the same -1 value as its initializer.
		ProjectileBasic.classID = -1;
	}

	/// <summary>
	/// Resets every per-shot field, because an instance can be reused. Any value a spawner needs,
	/// such as faction, explodeType or numberOfRebounds, has to be set after this runs.
	/// </summary>
	public override void ObjectCreated()
	{
		this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// start is the vertical baseline for sine-wave motion in Update.
		this.start.x = this.position.x;
		this.start.y = this.position.y;
		this.collision = false;
		this.timeToExplode = 0f;
		if (base.GetComponent<SpriteRenderer>() != null)
		{
			base.GetComponent<SpriteRenderer>().sortingOrder = 2;
		}
		// The projectile ignores collisions for its first 0.5 of stage time, counted down in
		// Update.
		this.timeBeforeCollisions = 0.5f;
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, 0f);
		this.ignoreInvincibility = false;
		this.currentRebound = 0;
		this.numberOfRebounds = 0;
		this.sineWaveLength = 0f;
		this.sineWaveSpeed = 0f;
		this.sineWaveOffset = 0f;
		this.terminalVelocity = 0f;
		this.longSpecials = false;
		this.destroyWhenOffscreenFor = 0f;
		this.offScreenTimer = 0f;
		this.sfxEnemyHit = FPAudio.SFX_HIT_MEDIUM;
		this.terrainDelay = 0f;
		this.terrainDelayCollisionActivated = false;
		this.targetWaterSurface = null;
		this.initPos = Vector2.zero;
		this.hbTouch.enabled = true;
		this.hitstunDisabledHitbox = false;
		// An empty faction differs from any player or rocket with a non-empty faction, so those
		// are all valid targets.
		this.faction = string.Empty;
		this.damageElementType = -1;
		// With NONE, CreateExplosion falls to its default case and spawns no effect.
		this.explodeType = FPExplodeType.NONE;
	}

	private void Update()
	{
		// While the terrain-hit countdown runs, the projectile neither moves nor checks
		// collisions; it only waits to explode.
		if (this.terrainDelayCollisionActivated)
		{
			this.TerrainDelayCountdown();
			return;
		}
		// Objects with a targetWaterSurface skip gravity and keep their current vertical velocity.
		if (this.targetWaterSurface == null)
		{
			if (this.terminalVelocity != 0f)
			{
				// For example, with terminalVelocity 8, velocity.y -7.5 and gravity adding -1 this
				// step, the sum -8.5 is clamped to -8.
				this.velocity.y = Mathf.Clamp(this.velocity.y + this.gravityStrength * FPStage.deltaTime, -this.terminalVelocity, this.terminalVelocity);
			}
			else
			{
				this.velocity.y = this.velocity.y + this.gravityStrength * FPStage.deltaTime;
			}
		}
		this.position.x = this.position.x + this.velocity.x * FPStage.deltaTime;
		if (this.sineWaveLength == 0f)
		{
			this.position.y = this.position.y + this.velocity.y * FPStage.deltaTime;
		}
		else
		{
			// In sine mode, vertical velocity moves the baseline and the wave rides on top of it.
			// With sineWaveLength 16 and sineWaveOffset 90 degrees, y is start.y + 16.
			this.start.y = this.start.y + this.velocity.y * FPStage.deltaTime;
			this.position.y = this.start.y + Mathf.Sin(Mathf.Deg2Rad * this.sineWaveOffset) * this.sineWaveLength;
			this.sineWaveOffset += this.sineWaveSpeed * FPStage.deltaTime;
		}
		if (this.moveWithParent)
		{
			// initPos accumulates this projectile's own motion as an offset, and the offset is
			// then added to the parent's position. That replaces the position computed above, so
			// the projectile moves along with its parent.
			this.initPos.x = this.initPos.x + this.velocity.x * FPStage.deltaTime;
			this.initPos.y = this.initPos.y + this.velocity.y * FPStage.deltaTime;
			this.position = this.parentObject.position + this.initPos;
		}
		// The sprite is mirrored for left-facing projectiles, and DoRotation and UpdateAngle
		// depend on this flip.
		if (this.direction == FPDirection.FACING_LEFT)
		{
			this.scale.x = -1f;
		}
		else
		{
			this.scale.x = 1f;
		}
		if (this.timeBeforeCollisions > 0f)
		{
			this.timeBeforeCollisions -= FPStage.deltaTime;
		}
		else
		{
			this.CollisionCheck();
		}
		// playSounds is true while the projectile lies inside the camera rectangle widened by
		// soundRange on every side. The collision and countdown sounds depend on it.
		if (this.position.x >= FPCamera.stageCamera.left - this.soundRange && this.position.x <= FPCamera.stageCamera.right + this.soundRange && this.position.y <= FPCamera.stageCamera.top + this.soundRange && this.position.y >= FPCamera.stageCamera.bottom - this.soundRange)
		{
			this.playSounds = true;
		}
		else
		{
			this.playSounds = false;
		}
		// Any positive destroyWhenOffscreenFor turns this on. Time spent more than 64 units
		// outside the view adds up, coming back on screen resets the count, and the object is
		// destroyed at 60.
		if (this.destroyWhenOffscreenFor > 0f)
		{
			if (base.OnScreen(64f, 64f, 64f, 64f))
			{
				this.offScreenTimer = 0f;
			}
			else
			{
				this.offScreenTimer += FPStage.deltaTime;
				if (this.offScreenTimer >= 60f)
				{
					FPStage.DestroyStageObject(this);
				}
			}
		}
		// The default explodeTimer of -1 turns off timed detonation. A non-negative value
		// detonates once accumulated stage time reaches it.
		if (this.explodeTimer > -1f)
		{
			this.timeToExplode += FPStage.deltaTime;
			if (this.timeToExplode >= this.explodeTimer)
			{
				this.CreateExplosion();
				FPStage.DestroyStageObject(this);
				return;
			}
		}
	}

	private void CollisionCheck()
	{
		// Bounce mode applies only while currentRebound is below numberOfRebounds. Nothing
		// increments currentRebound, and ObjectCreated sets numberOfRebounds to zero, so this path
		// runs only if something sets a count after creation.
		if (this.currentRebound < this.numberOfRebounds)
		{
			// With angle zeroed, the tall, thin probe stays axis-aligned. If it touches terrain
			// above or below, vertical velocity is reversed, and a -6 cooldown stops both probes
			// from firing again right away.
			if (this.terrainDelay >= 0f)
			{
				float savedAngle = this.angle;
				this.angle = 0f;
				FPHitBox tallProbe = this.hbTouch;
				tallProbe.enabled = true;
				tallProbe.left = -1f;
				tallProbe.right = 1f;
				tallProbe.bottom = -12f;
				tallProbe.top = 12f;
				if (FPCollision.CheckTerrainOOBB(this, tallProbe, false))
				{
					this.velocity.y = this.velocity.y * -1f;
					this.terrainDelay = -6f;
				}
				this.angle = savedAngle;
			}
			if (this.terrainDelay >= 0f)
			{
				// The wide, flat probe catches terrain to the sides and reverses horizontal
				// velocity. The first probe's cooldown skips this check in the same frame.
				float savedAngle = this.angle;
				this.angle = 0f;
				FPHitBox flatProbe = this.hbTouch;
				flatProbe.enabled = true;
				flatProbe.left = -12f;
				flatProbe.right = 12f;
				flatProbe.bottom = -1f;
				flatProbe.top = 1f;
				if (FPCollision.CheckTerrainOOBB(this, flatProbe, false))
				{
					this.velocity.x = this.velocity.x * -1f;
					this.terrainDelay = -6f;
				}
				this.angle = savedAngle;
			}
			if (this.terrainDelay < 0f)
			{
				// The cooldown counts up toward 0 by stage time and stops at 0, when the probes
				// run again.
				this.terrainDelay = Mathf.Min(this.terrainDelay + FPStage.deltaTime, 0f);
			}
		}
		else if (!this.collision && !this.ignoreTerrain)
		{
			// The first terrain hit freezes the projectile and starts the countdown. The call made
			// here already counts the first tick.
			if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f))
			{
				this.terrainDelayCollisionActivated = true;
				this.TerrainDelayCountdown();
			}
		}
		// A projectile with no attack power still moves, bounces and hits terrain, but it skips
		// the player, shield and rocket checks.
		if (this.attackPower <= 0f)
		{
			return;
		}
		FPBaseObject fpbaseObject = null;
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			while (FPStage.ForEach(FPPlayer.classID, ref fpbaseObject))
			{
				FPPlayer fpplayer = (FPPlayer)fpbaseObject;
				if (this.faction != fpplayer.faction)
				{
					if (FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, fpplayer.hbTouch, false, false, false))
					{
						if (this.ignoreInvincibility == false)
						{
							if (fpplayer.invincibilityTime <= 0f)
							{
								// Max keeps the larger pending damage when several sources hit in
								// one frame. The default attackPower of 5 gives 0.5.
								fpplayer.healthDamage = Mathf.Max(fpplayer.healthDamage, this.attackPower * 0.1f);
								fpplayer.damageType = this.damageElementType;
								fpplayer.hurtKnockbackX = this.velocity.x * 0.5f;
							}
						}
						else if (fpplayer.invincibilityTime <= 0f)
						{
							fpplayer.superArmor = false;
							fpplayer.superArmorTimer = 0f;
							if (fpplayer.guardTime <= 15f)
							{
								fpplayer.hitStun = 4f;
								fpplayer.velocity.x = this.velocity.x * 0.5f;
								fpplayer.velocity.y = this.velocity.y * 0.5f;
							}
							fpplayer.healthDamage = Mathf.Max(fpplayer.healthDamage, this.attackPower * 0.1f);
							fpplayer.Action_HitSpark(this);
						}
						else if (fpplayer.state == new FPObjectState(fpplayer.State_Hurt) || fpplayer.state == new FPObjectState(fpplayer.State_Ground) || fpplayer.state == new FPObjectState(fpplayer.State_InAir))
						{
							if (fpplayer.invincibilityTime <= 57f && fpplayer.health > 0f)
							{
								fpplayer.superArmor = false;
								fpplayer.superArmorTimer = 0f;
								if (fpplayer.guardTime <= 15f)
								{
									fpplayer.hitStun = 4f;
									fpplayer.velocity.x = this.velocity.x * 0.5f;
									fpplayer.velocity.y = this.velocity.y * 0.5f;
								}
								fpplayer.healthDamage += 0.1f;
								fpplayer.invincibilityTime = 0f;
								fpplayer.Action_HitSpark(this);
							}
						}
						// A player guarding with guardTime above 15 does not consume a
						// destroyOnHit projectile.
						if (this.destroyOnHit && fpplayer.guardTime <= 15f)
						{
							this.CreateExplosion();
							FPStage.DestroyStageObject(this);
							if (this.playSounds)
							{
								FPAudio.PlayStaticSfx(this.sfxExplode);
							}
							// Iteration is stopped before returning, because the projectile was
							// just destroyed inside the loop.
							FPStage.ForEachBreak();
							return;
						}
					}
				}
			}
		}
		fpbaseObject = null;
		while (FPStage.ForEach(MillaShield.classID, ref fpbaseObject))
		{
			MillaShield millaShield = (MillaShield)fpbaseObject;
			FPBaseObject newOwner = null;
			string newFaction = string.Empty;
			bool deflected = false;
			// The owner checks form a priority chain: the first parent that is set and has a
			// different faction is tested. parentGeneric is checked separately and can override
			// the result, and it compares against the shield's own faction.
			if (millaShield.parentObject != null && this.faction != millaShield.parentObject.faction)
			{
				if (FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, millaShield.hbBlock, false, false, false))
				{
					newOwner = millaShield.parentObject;
					newFaction = millaShield.parentObject.faction;
					deflected = true;
				}
			}
			else if (millaShield.parentBoss != null && this.faction != millaShield.parentBoss.faction)
			{
				if (FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, millaShield.hbBlock, false, false, false))
				{
					newOwner = millaShield.parentBoss;
					newFaction = millaShield.parentBoss.faction;
					deflected = true;
				}
			}
			else if (millaShield.parentShadow != null && this.faction != millaShield.parentShadow.faction && FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, millaShield.hbBlock, false, false, false))
			{
				newOwner = millaShield.parentShadow;
				newFaction = millaShield.parentShadow.faction;
				deflected = true;
			}
			if (millaShield.parentGeneric != null && this.faction != millaShield.faction && FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, millaShield.hbBlock, false, false, false))
			{
				newOwner = millaShield.parentGeneric;
				newFaction = millaShield.faction;
				deflected = true;
			}
			// A deflection reverses the projectile and hands it the shield side's owner and
			// faction. The faction then matches, which stops the same shield from reflecting it
			// again on the next frame.
			if (deflected)
			{
				FPAudio.PlaySfx(millaShield.sfxBlock);
				this.velocity.x = 0f - this.velocity.x;
				this.velocity.y = 0f - this.velocity.y;
				this.parentObject = newOwner;
				this.faction = newFaction;
				// The block spark spawns at the midpoint between shield and projectile, jittered
				// by up to 10 units on each axis.
				FPStage.CreateStageObject(HitBlock.classID, (millaShield.position.x + this.position.x) * 0.5f + UnityEngine.Random.Range(-10f, 10f), (millaShield.position.y + this.position.y) * 0.5f + UnityEngine.Random.Range(-10f, 10f));
			}
		}
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileRocket), ProjectileRocket.classID))
		{
			fpbaseObject = null;
			while (FPStage.ForEach(ProjectileRocket.classID, ref fpbaseObject))
			{
				ProjectileRocket projectileRocket = (ProjectileRocket)fpbaseObject;
				if (this.faction != projectileRocket.faction)
				{
					if (FPCollision.CheckOOBB(this, this.hbTouch, fpbaseObject, projectileRocket.hbTouch, false, false, false))
					{
						// Both the rocket and this projectile are flagged, and each handles its
						// own flag.
						projectileRocket.collision = true;
						this.collision = true;
					}
				}
			}
		}
		if (this.collision)
		{
			if (this.destroyOnHit)
			{
				this.CreateExplosion();
				FPStage.DestroyStageObject(this);
				if (this.playSounds)
				{
					FPAudio.PlaySfx(this.sfxExplode);
				}
				return;
			}
			// A projectile that is not destroyed on hit turns its hitbox off for 5 units of stage
			// time. The flag below records that the stun turned it off, so only that case turns it
			// back on.
			this.hitstun = 5f;
			this.hbTouch.enabled = false;
			this.hitstunDisabledHitbox = true;
			this.collision = false;
		}
		if (this.hitstun > 0f)
		{
			this.hitstun -= FPStage.deltaTime;
			return;
		}
		if (this.hitstunDisabledHitbox)
		{
			this.hbTouch.enabled = true;
			this.hitstunDisabledHitbox = false;
		}
	}

	private void CreateExplosion()
	{
		if (this.trail != null)
		{
			this.CutSmokeTrail();
		}
		// Clearing the controller and sprite hides the projectile at once, even though destruction
		// follows this call.
		this.animator.runtimeAnimatorController = null;
		base.GetComponent<SpriteRenderer>().sprite = null;
		if (this.onExplodeAction != null)
		{
			// The callback is cleared after it runs, so it fires only once for each explosion.
			this.onExplodeAction(this);
			this.onExplodeAction = null;
		}
		switch (this.explodeType)
		{
		case FPExplodeType.EXPLOSION:
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
			return;
		case FPExplodeType.SMOKEBLAST:
			FPStage.CreateStageObject(SmokeBlast.classID, this.position.x, this.position.y);
			return;
		case FPExplodeType.WHITEBURST:
		case FPExplodeType.WOODBURST:
		case FPExplodeType.EARTHBURST:
		case FPExplodeType.WATERBURST:
		case FPExplodeType.FIREBURST:
		case FPExplodeType.METALBURST:
		{
			// Elemental bursts spawn at a random point inside the central half of the hitbox, and
			// the burst then takes on the matching type.
			WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, this.position.x + UnityEngine.Random.Range(this.hbTouch.left * 0.5f, this.hbTouch.right * 0.5f), this.position.y + UnityEngine.Random.Range(this.hbTouch.bottom * 0.5f, this.hbTouch.top * 0.5f));
			whiteBurst.SetType(this.explodeType);
			return;
		}
		case FPExplodeType.EGGBOMB:
		{
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
			for (int i = 0; i < 20; i++)
			{
				PellerBomb pellerBomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, this.position.x, this.position.y + 5f);
				pellerBomb.direction = this.direction;
				// Launch angles are (i*33 mod 150)+15, which gives 15 to 164 degrees; for i=1 that
				// is 48 degrees. Integer division makes the speed 3 for bombs 0 to 14 and 6 for
				// bombs 15 to 19.
				pellerBomb.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((float)(i * 33 % 150) + 15f)) * ((float)(i / 15) + 1f) * 3f;
				pellerBomb.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((float)(i * 33 % 150) + 15f)) * ((float)(i / 15) + 1f) * 3f + UnityEngine.Random.Range(0f, 3f);
				// Fuses spread between 60 and 120. For example, i=0 gives 90, and i=2 gives 90 +
				// sin(76)*30, about 119.
				pellerBomb.explodeTimer = 90f + Mathf.Sin(Mathf.Deg2Rad * (float)i * 38f) * 30f;
				// The bombs inherit parent and faction, so they damage the same sides this
				// projectile would.
				pellerBomb.parentObject = this.parentObject;
				pellerBomb.faction = this.faction;
			}
			FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 20f);
			return;
		}
		case FPExplodeType.ICEWALL:
		{
			WhiteBurst whiteBurst2 = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, this.position.x + UnityEngine.Random.Range(this.hbTouch.left * 0.5f, this.hbTouch.right * 0.5f), this.position.y + UnityEngine.Random.Range(this.hbTouch.bottom * 0.5f, this.hbTouch.top * 0.5f));
			whiteBurst2.SetType(this.explodeType);
			NeeraIceWall neeraIceWall = (NeeraIceWall)FPStage.CreateStageObject(NeeraIceWall.classID, this.position.x, this.position.y + 4f);
			neeraIceWall.faction = this.faction;
			// The ice wall moves opposite to the projectile's horizontal velocity.
			neeraIceWall.velocity.x = this.velocity.x * -1f;
			if (this.longSpecials)
			{
				neeraIceWall.explodeTimer = 600f;
			}
			return;
		}
		case FPExplodeType.BIGEXPLOSION:
			// This case and the warhead case play sfxExplode themselves, whatever the state of
			// playSounds.
			FPStage.CreateStageObject(BigExplosion.classID, this.position.x, this.position.y);
			FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15f);
			FPAudio.PlaySfx(this.sfxExplode);
			return;
		case FPExplodeType.WARHEADEXPLOSION:
		{
			WarheadExplosion warheadExplosion = (WarheadExplosion)FPStage.CreateStageObject(WarheadExplosion.classID, this.position.x, this.position.y);
			warheadExplosion.faction = this.faction;
			FPAudio.PlaySfx(this.sfxExplode);
			return;
		}
		case FPExplodeType.SPLASHBOMB:
		{
			FPStage.CreateStageObject(WhiteBurst.classID, this.position.x, this.position.y);
			FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 12f);
			// One burst at the center plus eight spread over twice the hitbox extents.
			for (int j = 0; j < 8; j++)
			{
				FPStage.CreateStageObject(WhiteBurst.classID, this.position.x + UnityEngine.Random.Range(this.hbTouch.left * 2f, this.hbTouch.right * 2f), this.position.y + UnityEngine.Random.Range(this.hbTouch.bottom * 2f, this.hbTouch.top * 2f));
			}
			return;
		}
		default:
			return;
		}
	}

	public void AddSmokeTrail()
	{
		// The trail follows this projectile through its parentObject link until CutSmokeTrail
		// detaches it.
		this.trail = (SmokeTrail)FPStage.CreateStageObject(SmokeTrail.classID, this.position.x, this.position.y);
		this.trail.parentObject = this;
		Debug.Log("Adding Smoke Trail");
	}

	private void CutSmokeTrail()
	{
		// The trail is unlinked before CutTrail, and the reference is then cleared, so
		// CreateExplosion's null check skips any second cut.
		this.trail.parentObject = null;
		this.trail.CutTrail();
		this.trail = null;
	}

	/// <summary>
	/// Adds degrees when facing right and subtracts them when facing left, matching the mirrored
	/// sprite.
	/// </summary>
	private void DoRotation(float degrees)
	{
		if (this.direction == FPDirection.FACING_RIGHT)
		{
			this.angle += degrees;
			return;
		}
		this.angle -= degrees;
	}

	private void UpdateAngle(float offset)
	{
		// Angle follows the velocity heading. Facing right with velocity (3,3), the angle is 45
		// minus offset. Facing left, 180 plus offset is added for the mirrored sprite.
		this.angle = Mathf.Atan2(this.velocity.y, this.velocity.x) * Mathf.Rad2Deg;
		if (this.direction == FPDirection.FACING_LEFT)
		{
			this.angle += 180f + offset;
			return;
		}
		this.angle -= offset;
	}

	private void TerrainDelayCountdown()
	{
		if (!this.terrainDelayCollisionActivated)
		{
			return;
		}
		this.velocity.x = 0f;
		this.velocity.y = 0f;
		// This counts calls, not stage time. The first call comes from CollisionCheck, so the
		// explosion fires on the third Update afterward, when the value passes 3.
		this.terrainDelay++;
		if (this.terrainDelay > 3f)
		{
			this.CreateExplosion();
			FPStage.DestroyStageObject(this);
			if (this.playSounds)
			{
				FPAudio.PlaySfx(this.sfxExplode);
			}
			return;
		}
	}

    [Header("Projectile Settings")]
    public string faction;

    public RuntimeAnimatorController animatorController;

    public FPExplodeType explodeType;

    public bool destroyOnHit;

    public float gravityStrength;

    public float sineWaveLength;

    public float sineWaveSpeed;

    public bool ignoreTerrain;

    public int numberOfRebounds;

    public float despawnBelow;

    public float terminalVelocity;

    public FPHitBox hbTouch;

    public bool ignoreInvincibility;

    [HideInInspector]
    public FPBaseObject parentObject;

    [HideInInspector]
    public bool moveWithParent;

    [HideInInspector]
    public bool collision;

    /// <summary>
    /// This field has two uses: a negative bounce cooldown in bounce mode, and the tick count
    /// before a terrain-hit explosion.
    /// </summary>
    private float terrainDelay;

    private bool terrainDelayCollisionActivated;

    [HideInInspector]
    public Animator animator;

    [HideInInspector]
    public float timeBeforeCollisions;

    /// <summary>
    /// Stun time left after a non-destroying hit, counted down only while CollisionCheck runs.
    /// </summary>
    private float hitstun;

    private bool hitstunDisabledHitbox;

    [HideInInspector]
    public float timeToExplode;

    private int currentRebound;

    [HideInInspector]
    public Vector2 start;

    [HideInInspector]
    public float sineWaveOffset;

    [HideInInspector]
    public bool longSpecials;

    [HideInInspector]
    public float angleOffset;

    [HideInInspector]
    public FPBaseObject targetWaterSurface;

    [HideInInspector]
    public float destroyWhenOffscreenFor;

    private float offScreenTimer;

    [Header("Sfx Settings")]
    public float soundRange;

    private bool playSounds;

    public AudioClip sfxExplode;

    public SmokeTrail trail;

	public int damageElementType = -1;

    /// <summary>
    /// Called once from CreateExplosion, before the configured effect spawns.
    /// </summary>
    public ProjectileBasic.ExplodeAction onExplodeAction;

    public float explodeTimer = -1f;

    public float attackPower = 5f;

    [HideInInspector]
    public Vector2 initPos = Vector2.zero;

    public int sfxEnemyHit = 5;

    public static int classID = -1;

    public delegate void ExplodeAction(ProjectileBasic projectile);
}
