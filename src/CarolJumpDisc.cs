/*
 * A thrown disc that belongs to a player, a boss or another object, and runs one state delegate
 * per frame. It flies under gravity for travelTime, then hangs for hangTime while slowing down,
 * then flies back to its parent and destroys itself with a WhiteBurst. Update runs the current
 * state, counts down hitStun and forces the return once the disc is farther than
 * maxDistanceFromParent from its parent. When a target is set, MoveToWeakpoint steers the velocity
 * toward it, with a per-frame limit on how much the velocity can change. A disc owned by a boss
 * also damages any overlapping player of another faction.
 */
using UnityEngine;


public class CarolJumpDisc : FPBase360
{
	private void Start()
	{
		// Inspector values are forced non-negative because later code treats them as magnitudes:
		// the detach distances are negated to form lower bounds, and the deceleration and homing
		// deltas are multiplied by signed direction components, so a negative value would reverse
		// their effect.
		maxDistanceFromParent = Mathf.Abs(maxDistanceFromParent);
		targetDetachDistance.x = Mathf.Abs(targetDetachDistance.x);
		targetDetachDistance.y = Mathf.Abs(targetDetachDistance.y);
		velocityDeceleration = Mathf.Abs(velocityDeceleration);
		maxHomingVelocityDelta = Mathf.Abs(maxHomingVelocityDelta);
		maxReversalHomingVelocityDelta = Mathf.Abs(maxReversalHomingVelocityDelta);
		state = State_Default;
		animator = GetComponent<Animator>();
		base.Start();
		// The id returned by registration is stored in the static classID so other code can look
		// discs up through FPStage.
		classID = FPStage.RegisterObjectType(this, GetType(), 4);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	public override void ObjectCreated()
	{
		// genericTimer is reused across states: here it counts travelTime down, in State_Hang it
		// counts hangTime down, and in State_Return it rises from 0 to 1 as the return fraction.
		genericTimer = travelTime;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentIsWarping = false;
		parentHasWarpedSuccessfully = false;
		enemyCollision = false;
		onGround = false;
		velocity = Vector2.zero;
		targetEnemy = null;
		state = State_Default;
		parentObject = null;
		parentBoss = null;
		longSpecials = false;
	}

	private void Update()
	{
		// Nothing runs until the stage has registered its objects, because the state code and the
		// player loop below query FPStage.
		if (!FPStage.objectsRegistered)
		{
			return;
		}
		if (state != null)
		{
			state();
		}
		// While hitStun is positive the disc is held. State_Default skips gravity and movement
		// until hitStun falls to half of attackHitStun, and State_Return does not move until
		// hitStun reaches zero.
		if (hitStun > 0f)
		{
			hitStun -= FPStage.deltaTime;
		}
		if (parentObject != null)
		{
			// A warp flag is dropped once the player has left State_Carol_JumpDiscWarp without the
			// success flag having been set.
			if (!parentHasWarpedSuccessfully && parentIsWarping && parentObject.state != parentObject.State_Carol_JumpDiscWarp)
			{
				parentIsWarping = false;
			}
			// Leash rule: in any state except the return, moving beyond maxDistanceFromParent
			// starts the return from the current position. With a limit of 200 and a distance of
			// 250, startPoint becomes the current position and the return fraction restarts at 0.
			if (state != State_Return)
			{
				float distanceToParent = (parentObject.position - position).magnitude;
				if (Mathf.Abs(distanceToParent) > maxDistanceFromParent)
				{
					startPoint = new Vector2(position.x, position.y);
					genericTimer = 0f;
					state = State_Return;
				}
			}
		}
		else if (parentBoss != null)
		{
			if (!parentHasWarpedSuccessfully && parentIsWarping)
			{
				PlayerBossCarol playerBossCarol = parentBoss as PlayerBossCarol;
				// A PlayerBossCarol cancels the warp flag when it leaves State_JumpDiscWarp. Any
				// other boss cancels it only when it enters State_Hurt.
				if ((playerBossCarol != null && playerBossCarol.state != playerBossCarol.State_JumpDiscWarp) || (playerBossCarol == null && parentBoss.state == parentBoss.State_Hurt))
				{
					parentIsWarping = false;
				}
			}
			if (state != State_Return)
			{
				float distanceToParent = (parentBoss.position - position).magnitude;
				if (Mathf.Abs(distanceToParent) > maxDistanceFromParent)
				{
					startPoint = new Vector2(position.x, position.y);
					genericTimer = 0f;
					state = State_Return;
				}
			}
			// A boss-owned disc checks every registered player, skipping players of its own
			// faction and players whose touch box does not overlap the disc's oriented box.
			FPBaseObject obj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref obj))
			{
				FPPlayer fPPlayer = (FPPlayer)obj;
				if (fPPlayer.faction == faction || !FPCollision.CheckOOBB(this, hbTouch, obj, fPPlayer.hbTouch))
				{
					continue;
				}
				// There are two ways to hit. A player with no invincibility takes 0.2 damage. A
				// player who is still invincible but in Hurt, Ground or InAir, has at most 54
				// invincibility left and has health above zero takes 0.1, and the hit also clears
				// that invincibility, so the disc can keep hitting during short invincibility
				// windows.
				if (fPPlayer.invincibilityTime <= 0f)
				{
					// The hit holds the disc with its own hitStun and makes that player the homing
					// target, so the disc then follows the player's hurt box.
					hitStun = attackHitStun;
					targetEnemy = fPPlayer;
					// Only a player whose guardTime is 15 or less is stunned for 4.
					if (fPPlayer.guardTime <= 15f)
					{
						fPPlayer.hitStun = 4f;
					}
					// Vector2.Angle returns an unsigned angle from 0 to 180, so the sine is never
					// negative. X knockback lies between -5 and 5, and Y knockback lies between -2
					// and 3. With the player directly to the right (angle 0), X is -5 and Y is 3.
					// With the player directly above or below (angle 90), X is about 0 and Y is
					// -2.
					fPPlayer.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fPPlayer.position - position)) * -5f;
					fPPlayer.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fPPlayer.position - position)) * -5f + 3f;
					fPPlayer.healthDamage += 0.2f;
					fPPlayer.Action_HitSpark(this);
				}
				else if ((fPPlayer.state == fPPlayer.State_Hurt || fPPlayer.state == fPPlayer.State_Ground || fPPlayer.state == fPPlayer.State_InAir) && fPPlayer.invincibilityTime <= 54f && fPPlayer.health > 0f)
				{
					hitStun = attackHitStun;
					targetEnemy = fPPlayer;
					if (fPPlayer.guardTime <= 15f)
					{
						fPPlayer.hitStun = 4f;
					}
					fPPlayer.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fPPlayer.position - position)) * -5f;
					fPPlayer.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, fPPlayer.position - position)) * -5f + 3f;
					fPPlayer.healthDamage += 0.1f;
					fPPlayer.invincibilityTime = 0f;
					fPPlayer.Action_HitSpark(this);
				}
			}
		}
		else if (parentGeneric != null && state != State_Return)
		{
			float distanceToParent = (parentGeneric.position - position).magnitude;
			if (Mathf.Abs(distanceToParent) > maxDistanceFromParent)
			{
				startPoint = new Vector2(position.x, position.y);
				genericTimer = 0f;
				state = State_Return;
			}
		}
	}

	private void State_Default()
	{
		// Gravity and movement pause while hitStun is above half of attackHitStun. For example,
		// with an attackHitStun of 20, the disc is frozen while hitStun is above 10, but pushers
		// and the flight timer keep running.
		if (hitStun <= attackHitStun * 0.5f)
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
			GroundLiftoffCheck();
			Process360Movement();
		}
		PushersCheck();
		genericTimer -= FPStage.deltaTime;
		// attackKnockback is recomputed every flight frame as three quarters of the current
		// velocity.
		attackKnockback = new Vector2(velocity.x * 0.75f, velocity.y * 0.75f);
		// When the flight timer runs out, the velocity is bled once (unless there is a target),
		// and the timer is reloaded with hangTime, or twice hangTime when longSpecials is set.
		if (genericTimer < 0f)
		{
			DecelerateIfNoTarget();
			genericTimer = hangTime;
			if (longSpecials)
			{
				genericTimer = hangTime * 2f;
			}
			state = State_Hang;
		}
		// The enemyCollision flag is consumed exactly once: Collide runs, then the flag is
		// cleared.
		if (enemyCollision)
		{
			Collide();
			enemyCollision = false;
		}
		if (targetEnemy != null)
		{
			// Homing changes only the velocity, so pushers run a second time to reapply their
			// position push and velocity clamps on top of the homing result.
			MoveToWeakpoint();
			PushersCheck();
		}
		BoundariesCheck();
	}

	public void State_Hang()
	{
		// While hanging, the disc slows every frame unless it has a target. When hangTime runs
		// out, the disc stops, drops its target and starts the return from where it is, and a Bike
		// animation is reset to Default.
		DecelerateIfNoTarget();
		genericTimer -= FPStage.deltaTime;
		if (genericTimer < 0f)
		{
			startPoint = new Vector2(position.x, position.y);
			genericTimer = 0f;
			targetEnemy = null;
			velocity.x = 0f;
			velocity.y = 0f;
			groundVel = 0f;
			state = State_Return;
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Bike"))
			{
				animator.Play("Default");
			}
		}
		// The rest of this frame still runs the hang movement, which now uses the zeroed velocity.
		GroundLiftoffCheck();
		Process360Movement();
		PushersCheck();
		if (targetEnemy != null)
		{
			MoveToWeakpoint();
			PushersCheck();
		}
		BoundariesCheck();
	}

	/// <summary>
	/// The aim point is the enemy's weakpoint box, a player's hurt box, or otherwise the target's
	/// origin. Outside State_Default the target is dropped when the disc's touch box is farther
	/// than targetDetachDistance from that box on any side, so the target is never dropped during
	/// the initial flight.
	/// </summary>
	private void MoveToWeakpoint()
	{
		if (targetEnemy == null)
		{
			return;
		}
		FPHitBox? fPHitBox = null;
		FPBaseEnemy fPBaseEnemy = targetEnemy as FPBaseEnemy;
		if (fPBaseEnemy != null)
		{
			fPHitBox = fPBaseEnemy.hbWeakpoint;
		}
		else
		{
			FPPlayer fPPlayer = targetEnemy as FPPlayer;
			if (fPPlayer != null)
			{
				fPHitBox = fPPlayer.hbHurt;
			}
		}
		if ((fPHitBox != null && fPHitBox.Value.enabled) & (state != State_Default))
		{
			FPHitBox value = fPHitBox.Value;
			// Each side compares facing edges. With a detach x of 16, a disc right edge at 100 and
			// a weakpoint left edge at 120, 100 - 120 = -20 is below -16, so the target is
			// dropped.
			if (position.x + hbTouch.right - (targetEnemy.position.x + value.left) < 0f - targetDetachDistance.x || position.x + hbTouch.left - (targetEnemy.position.x + value.right) > targetDetachDistance.x || position.y + hbTouch.bottom - (targetEnemy.position.y + value.top) > targetDetachDistance.y || position.y + hbTouch.top - (targetEnemy.position.y + value.bottom) < 0f - targetDetachDistance.y)
			{
				targetEnemy = null;
				return;
			}
		}
		if (fPHitBox.HasValue && fPHitBox.Value.enabled)
		{
			FPHitBox value2 = fPHitBox.Value;
			Vector2 weakpointCenter = new Vector2(targetEnemy.position.x + (value2.left + value2.right) * 0.5f, targetEnemy.position.y + (value2.bottom + value2.top) * 0.5f);
			// This simplifies to 0.4 times the velocity plus 0.2 times the offset to the aim
			// point. With a velocity x of 5 and an offset of 30, the steer x is 2 + 6 = 8.
			Vector2 steerVelocity = new Vector2((velocity.x * 4f + (weakpointCenter.x - position.x - velocity.x * 2f) * 1f) * 0.2f, (velocity.y * 4f + (weakpointCenter.y - position.y - velocity.y * 2f) * 1f) * 0.2f);
			Vector2 normalized = steerVelocity.normalized;
			// Each axis moves toward the steer value without passing it: Min is used when rising
			// and Max when falling. The sign in front of the step is chosen so the step always
			// points toward the steer value. The larger reversal delta applies when the current
			// velocity points away from the aim point. For example, at a velocity x of -2 with the
			// target to the right, the result is Min(steer, -2 + 5 * nx * dt).
			if (steerVelocity.x > velocity.x)
			{
				if (position.x < weakpointCenter.x)
				{
					if (steerVelocity.x >= 0f)
					{
						if (velocity.x < 0f)
						{
							velocity.x = Mathf.Min(steerVelocity.x, velocity.x + maxReversalHomingVelocityDelta * normalized.x * FPStage.deltaTime);
						}
						else
						{
							velocity.x = Mathf.Min(steerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
						}
					}
					else
					{
						velocity.x = Mathf.Min(steerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
				}
				else
				{
					if (steerVelocity.x >= 0f)
					{
						velocity.x = Mathf.Min(steerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
					else
					{
						velocity.x = Mathf.Min(steerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
				}
			}
			else if (steerVelocity.x < velocity.x)
			{
				if (position.x > weakpointCenter.x)
				{
					if (steerVelocity.x <= 0f)
					{
						if (velocity.x > 0f)
						{
							velocity.x = Mathf.Max(steerVelocity.x, velocity.x + maxReversalHomingVelocityDelta * normalized.x * FPStage.deltaTime);
						}
						else
						{
							velocity.x = Mathf.Max(steerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
						}
					}
					else
					{
						velocity.x = Mathf.Max(steerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
				}
				else
				{
					if (steerVelocity.x <= 0f)
					{
						velocity.x = Mathf.Max(steerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
					else
					{
						velocity.x = Mathf.Max(steerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized.x * FPStage.deltaTime);
					}
				}
			}
			// The same rules as for X, applied to the vertical axis.
			if (steerVelocity.y > velocity.y)
			{
				if (position.y < weakpointCenter.y)
				{
					if (steerVelocity.y >= 0f)
					{
						if (velocity.y < 0f)
						{
							velocity.y = Mathf.Min(steerVelocity.y, velocity.y + maxReversalHomingVelocityDelta * normalized.y * FPStage.deltaTime);
						}
						else
						{
							velocity.y = Mathf.Min(steerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
						}
					}
					else
					{
						velocity.y = Mathf.Min(steerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
				}
				else
				{
					if (steerVelocity.y >= 0f)
					{
						velocity.y = Mathf.Min(steerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
					else
					{
						velocity.y = Mathf.Min(steerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
				}
			}
			else if (steerVelocity.y < velocity.y)
			{
				if (position.y > weakpointCenter.y)
				{
					if (steerVelocity.y <= 0f)
					{
						if (velocity.y > 0f)
						{
							velocity.y = Mathf.Max(steerVelocity.y, velocity.y + maxReversalHomingVelocityDelta * normalized.y * FPStage.deltaTime);
						}
						else
						{
							velocity.y = Mathf.Max(steerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
						}
					}
					else
					{
						velocity.y = Mathf.Max(steerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
				}
				else
				{
					if (steerVelocity.y <= 0f)
					{
						velocity.y = Mathf.Max(steerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
					else
					{
						velocity.y = Mathf.Max(steerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized.y * FPStage.deltaTime);
					}
				}
			}
			EqualizeGroundVelocityToAirVelocity();
			// Ground speed is the velocity projected on the ground tangent. With a groundAngle of
			// 0, groundVel equals velocity.x.
			groundVel = Vector2.Dot(velocity, Quaternion.Euler(0f, 0f, groundAngle) * Vector2.right);
			return;
		}
		// A target with no enabled box uses the same detach test and the same homing, measured
		// against its origin point.
		if ((state != State_Default) && (position.x + hbTouch.right - targetEnemy.position.x < 0f - targetDetachDistance.x || position.x + hbTouch.left - targetEnemy.position.x > targetDetachDistance.x || position.y + hbTouch.bottom - targetEnemy.position.y > targetDetachDistance.y || position.y + hbTouch.top - targetEnemy.position.y < 0f - targetDetachDistance.y))
		{
			targetEnemy = null;
			return;
		}
		Vector2 originSteerVelocity = new Vector2((velocity.x * 4f + (targetEnemy.position.x - position.x - velocity.x * 2f) * 1f) * 0.2f, (velocity.y * 4f + (targetEnemy.position.y - position.y - velocity.y * 2f) * 1f) * 0.2f);
		Vector2 normalized2 = originSteerVelocity.normalized;
		if (originSteerVelocity.x > velocity.x)
		{
			if (position.x < targetEnemy.position.x)
			{
				if (originSteerVelocity.x >= 0f)
				{
					if (velocity.x < 0f)
					{
						velocity.x = Mathf.Min(originSteerVelocity.x, velocity.x + maxReversalHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
					}
					else
					{
						velocity.x = Mathf.Min(originSteerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
					}
				}
				else
				{
					velocity.x = Mathf.Min(originSteerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
			}
			else
			{
				if (originSteerVelocity.x >= 0f)
				{
					velocity.x = Mathf.Min(originSteerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
				else
				{
					velocity.x = Mathf.Min(originSteerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
			}
		}
		else if (originSteerVelocity.x < velocity.x)
		{
			if (position.x > targetEnemy.position.x)
			{
				if (originSteerVelocity.x <= 0f)
				{
					if (velocity.x > 0f)
					{
						velocity.x = Mathf.Max(originSteerVelocity.x, velocity.x + maxReversalHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
					}
					else
					{
						velocity.x = Mathf.Max(originSteerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
					}
				}
				else
				{
					velocity.x = Mathf.Max(originSteerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
			}
			else
			{
				if (originSteerVelocity.x <= 0f)
				{
					velocity.x = Mathf.Max(originSteerVelocity.x, velocity.x + maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
				else
				{
					velocity.x = Mathf.Max(originSteerVelocity.x, velocity.x - maxHomingVelocityDelta * normalized2.x * FPStage.deltaTime);
				}
			}
		}
		if (originSteerVelocity.y > velocity.y)
		{
			if (position.y < targetEnemy.position.y)
			{
				if (originSteerVelocity.y >= 0f)
				{
					if (velocity.y < 0f)
					{
						velocity.y = Mathf.Min(originSteerVelocity.y, velocity.y + maxReversalHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
					}
					else
					{
						velocity.y = Mathf.Min(originSteerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
					}
				}
				else
				{
					velocity.y = Mathf.Min(originSteerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
			}
			else
			{
				if (originSteerVelocity.y >= 0f)
				{
					velocity.y = Mathf.Min(originSteerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
				else
				{
					velocity.y = Mathf.Min(originSteerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
			}
		}
		else if (originSteerVelocity.y < velocity.y)
		{
			if (position.y > targetEnemy.position.y)
			{
				if (originSteerVelocity.y <= 0f)
				{
					if (velocity.y > 0f)
					{
						velocity.y = Mathf.Max(originSteerVelocity.y, velocity.y + maxReversalHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
					}
					else
					{
						velocity.y = Mathf.Max(originSteerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
					}
				}
				else
				{
					velocity.y = Mathf.Max(originSteerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
			}
			else
			{
				if (originSteerVelocity.y <= 0f)
				{
					velocity.y = Mathf.Max(originSteerVelocity.y, velocity.y + maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
				else
				{
					velocity.y = Mathf.Max(originSteerVelocity.y, velocity.y - maxHomingVelocityDelta * normalized2.y * FPStage.deltaTime);
				}
			}
		}
		EqualizeGroundVelocityToAirVelocity();
	}

	public void State_Return()
	{
		if (parentObject != null)
		{
			// Per frame, the return fraction grows by dt * (0.04 + (max - d) / (8 * max)), where d
			// is the start distance, capped at max. With a max of 200 and d = 200 this is 0.04, so
			// the return takes about 25 time units. With d = 0 it is 0.165, about 6 units. A zero
			// max makes the division NaN, and the guard then sets the fraction to 1 so the return
			// ends this frame.
			float returnDistance = Mathf.Min(maxDistanceFromParent, (parentObject.position - startPoint).magnitude);
			if (hitStun <= attackHitStun * 0.5f)
			{
				genericTimer += FPStage.deltaTime * (0.04f + (maxDistanceFromParent - returnDistance) / (maxDistanceFromParent * 8f));
			}
			if (float.IsNaN(genericTimer))
			{
				genericTimer = 1f;
			}
			if (hitStun <= 0f)
			{
				// The disc interpolates linearly from startPoint to the parent's current position,
				// so it tracks a parent that is moving and sits on the parent when the fraction
				// reaches 1.
				position.x = startPoint.x * (1f - genericTimer) + parentObject.position.x * genericTimer;
				position.y = startPoint.y * (1f - genericTimer) + parentObject.position.y * genericTimer;
			}
		}
		else if (parentBoss != null)
		{
			float returnDistance = Mathf.Min(maxDistanceFromParent, (parentBoss.position - startPoint).magnitude);
			if (hitStun <= attackHitStun * 0.5f)
			{
				genericTimer += FPStage.deltaTime * (0.04f + (maxDistanceFromParent - returnDistance) / (maxDistanceFromParent * 8f));
			}
			if (float.IsNaN(genericTimer))
			{
				genericTimer = 1f;
			}
			if (hitStun <= 0f)
			{
				position.x = startPoint.x * (1f - genericTimer) + parentBoss.position.x * genericTimer;
				position.y = startPoint.y * (1f - genericTimer) + parentBoss.position.y * genericTimer;
			}
		}
		else if (parentGeneric != null)
		{
			float returnDistance = Mathf.Min(maxDistanceFromParent, (parentGeneric.position - startPoint).magnitude);
			if (hitStun <= attackHitStun * 0.5f)
			{
				genericTimer += FPStage.deltaTime * (0.04f + (maxDistanceFromParent - returnDistance) / (maxDistanceFromParent * 8f));
			}
			if (float.IsNaN(genericTimer))
			{
				genericTimer = 1f;
			}
			if (hitStun <= 0f)
			{
				position.x = startPoint.x * (1f - genericTimer) + parentGeneric.position.x * genericTimer;
				position.y = startPoint.y * (1f - genericTimer) + parentGeneric.position.y * genericTimer;
			}
		}
		// The return ends when there is no parent, when the fraction reaches 1, or when a circle
		// of radius halfWidth touches terrain, platforms included. The parent's carolJumpDisc is
		// cleared only if it still points to this disc, so a newer disc stays linked.
		if ((parentObject == null && parentBoss == null && parentGeneric == null) || genericTimer >= 1f || FPCollision.CheckTerrainCircleThroughPlatforms(this, halfWidth))
		{
			if (parentObject != null)
			{
				if (parentObject.carolJumpDisc == this)
				{
					parentObject.carolJumpDisc = null;
				}
				parentObject = null;
			}
			if (parentBoss != null)
			{
				PlayerBossCarol playerBossCarol = parentBoss as PlayerBossCarol;
				if (playerBossCarol != null && playerBossCarol.carolJumpDisc == this)
				{
					playerBossCarol.carolJumpDisc = null;
				}
				parentBoss = null;
			}
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}

	private void GroundLiftoffCheck()
	{
		if (onGround)
		{
			// The disc leaves the ground when its velocity points away from the surface. On flat
			// ground, a velocity y of 2 gives a dot of -2, so onGround becomes false. The small
			// tolerance keeps near-zero values from detaching it.
			Vector2 groundDown = Quaternion.Euler(0f, 0f, groundAngle) * Vector2.down;
			float speedIntoGround = Vector2.Dot(groundDown, velocity);
			if (speedIntoGround < -0.001f)
			{
				onGround = false;
			}
		}
	}

	private void DecelerateIfNoTarget()
	{
		if (!(targetEnemy != null))
		{
			// Each axis is reduced by the matching component of its unit direction, so the total
			// slowdown is velocityDeceleration * dt along the direction of travel, and no axis
			// crosses zero. With velocity (3, 4), a deceleration of 4 and dt 1, the result is
			// (0.6, 0.8).
			Vector2 normalized = velocity.normalized;
			if (velocity.x > 0f)
			{
				velocity.x = Mathf.Max(velocity.x - velocityDeceleration * normalized.x * FPStage.deltaTime, 0f);
			}
			else if (velocity.x < 0f)
			{
				velocity.x = Mathf.Min(velocity.x - velocityDeceleration * normalized.x * FPStage.deltaTime, 0f);
			}
			if (velocity.y > 0f)
			{
				velocity.y = Mathf.Max(velocity.y - velocityDeceleration * normalized.y * FPStage.deltaTime, 0f);
			}
			else if (velocity.y < 0f)
			{
				velocity.y = Mathf.Min(velocity.y - velocityDeceleration * normalized.y * FPStage.deltaTime, 0f);
			}
			if (groundVel > 0f)
			{
				groundVel = Mathf.Max(groundVel - velocityDeceleration * FPStage.deltaTime, 0f);
			}
			else if (groundVel < 0f)
			{
				groundVel = Mathf.Min(groundVel + velocityDeceleration * FPStage.deltaTime, 0f);
			}
		}
	}

	private void PushersCheck()
	{
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPusher.classID, ref obj))
		{
			FPPusher fPPusher = (FPPusher)obj;
			// Pushers marked insideWallOnly act only while both colliderWall and colliderGround
			// are set.
			if ((fPPusher.insideWallOnly && (colliderWall == null || colliderGround == null)) || !FPCollision.CheckAABB(fPPusher, fPPusher.hbTouch, this, hbTouch))
			{
				continue;
			}
			Vector2 pushVelocity = fPPusher.pushVelocity;
			pushVelocity *= fPPusher.GetPushMultiplier();
			if (pushVelocity.x > 0f)
			{
				if (fPPusher.instantEjection)
				{
					// Instant ejection snaps the disc past the pusher's far edge, offset by the
					// disc's half size, and removes any velocity pointing against the push.
					position.x = Mathf.Max(position.x, fPPusher.position.x + fPPusher.hbTouch.right + halfWidth);
					velocity.x = Mathf.Max(velocity.x, 0f);
				}
				else
				{
					// A gradual push moves the disc by push * dt but never past the pusher's edge
					// plus halfWidth, and never backwards. With an edge at 100, a halfWidth of 8,
					// the disc at 95 and a step of 2, the disc ends at 97.
					position.x = Mathf.Max(position.x, Mathf.Min(position.x + pushVelocity.x * FPStage.deltaTime, fPPusher.position.x + fPPusher.hbTouch.right + halfWidth));
				}
			}
			else if (pushVelocity.x < 0f)
			{
				if (fPPusher.instantEjection)
				{
					position.x = Mathf.Min(position.x, fPPusher.position.x + fPPusher.hbTouch.left - halfWidth);
					velocity.x = Mathf.Min(velocity.x, 0f);
				}
				else
				{
					position.x = Mathf.Min(position.x, Mathf.Max(position.x + pushVelocity.x * FPStage.deltaTime, fPPusher.position.x + fPPusher.hbTouch.left - halfWidth));
				}
			}
			if (pushVelocity.y > 0f)
			{
				if (fPPusher.instantEjection)
				{
					position.y = Mathf.Max(position.y, fPPusher.position.y + fPPusher.hbTouch.top + halfHeight);
					velocity.y = Mathf.Max(velocity.y, 0f);
				}
				else
				{
					position.y = Mathf.Max(position.y, Mathf.Min(position.y + pushVelocity.y * FPStage.deltaTime, fPPusher.position.y + fPPusher.hbTouch.top + halfHeight));
					velocity.y = Mathf.Max(velocity.y, 0f);
				}
			}
			else if (pushVelocity.y < 0f)
			{
				if (fPPusher.instantEjection)
				{
					position.y = Mathf.Min(position.y, fPPusher.position.y + fPPusher.hbTouch.bottom - halfHeight);
					velocity.y = Mathf.Min(velocity.y, 0f);
				}
				else
				{
					position.y = Mathf.Min(position.y, Mathf.Max(position.y + pushVelocity.y * FPStage.deltaTime, fPPusher.position.y + fPPusher.hbTouch.bottom - halfHeight));
					velocity.y = Mathf.Min(velocity.y, 0f);
				}
			}
		}
	}

	private void BoundariesCheck()
	{
		// Camera bounds apply only while the disc has a parent.
		if (!(parentObject != null) && !(parentBoss != null) && !(parentGeneric != null))
		{
			return;
		}
		// Per axis only one side is checked per frame, top before bottom and left before right.
		// The offset keeps the whole touch box inside: with a top bound of 500 and an hbTouch.top
		// of 10, y is capped at 490.
		if (FPCamera.stageCamera.enforceBoundaryT && position.y > FPCamera.stageCamera.newYboundaryT - hbTouch.top)
		{
			position.y = FPCamera.stageCamera.newYboundaryT - hbTouch.top;
		}
		else if (FPCamera.stageCamera.enforceBoundaryB && position.y < FPCamera.stageCamera.newYboundaryB - hbTouch.bottom)
		{
			position.y = FPCamera.stageCamera.newYboundaryB - hbTouch.bottom;
		}
		if (FPCamera.stageCamera.enforceBoundaryL && position.x < FPCamera.stageCamera.newXboundaryL - hbTouch.left)
		{
			position.x = FPCamera.stageCamera.newXboundaryL - hbTouch.left;
		}
		else if (FPCamera.stageCamera.enforceBoundaryR && position.x > FPCamera.stageCamera.newXboundaryR - hbTouch.right)
		{
			position.x = FPCamera.stageCamera.newXboundaryR - hbTouch.right;
		}
	}

	public void Collide()
	{
	}

	/// <summary>
	/// This stays -1 until Start registers the type and again after ResetStaticVars.
	/// </summary>
	public static int classID = -1;

	/// <summary>
	/// Update calls this handler once per frame; the code here assigns it State_Default, State_Hang
	/// or State_Return.
	/// </summary>
	public FPObjectState state;

	[Header("Projectile Settings")]
	public float travelSpeed;

	public float travelTime;

	public float hangTime;

	/// <summary>
	/// Leash radius that triggers the return; it also scales the return speed.
	/// </summary>
	public float maxDistanceFromParent;

	public float gravityStrength;

	public FPHitBox hbTouch;

	public float attackPower;

	public float attackHitStun;

	public float attackEnemyInvTime;

	/// <summary>
	/// The gap on each axis beyond which a homing target is dropped outside State_Default.
	/// </summary>
	public Vector2 targetDetachDistance;

	[HideInInspector]
	public float hitStun;

	/// <summary>
	/// Holds the flight countdown, then the hang countdown, then the 0-to-1 return fraction.
	/// </summary>
	[HideInInspector]
	public float genericTimer;

	/// <summary>
	/// Update and State_Return check parentObject, then parentBoss, then parentGeneric, and act on
	/// the first one that is set.
	/// </summary>
	[HideInInspector]
	public FPPlayer parentObject;

	[HideInInspector]
	public PlayerBoss parentBoss;

	public FPBaseObject parentGeneric;

	[HideInInspector]
	public bool enemyCollision;

	[HideInInspector]
	public bool parentIsWarping;

	[HideInInspector]
	public bool parentHasWarpedSuccessfully;

	/// <summary>
	/// The fixed origin that State_Return interpolates from toward the parent.
	/// </summary>
	private Vector2 startPoint;

	[HideInInspector]
	public FPBaseObject targetEnemy;

	/// <summary>
	/// A boss-owned disc does not damage players whose faction equals this one.
	/// </summary>
	[HideInInspector]
	public string faction;

	/// <summary>
	/// When set, the hang lasts twice hangTime.
	/// </summary>
	[HideInInspector]
	public bool longSpecials;

	[Header("Sfx Settings")]
	public float soundRange;

	public AudioClip sfxExplode;

	[HideInInspector]
	public Vector2 attackKnockback;

	[HideInInspector]
	public Animator animator;

	/// <summary>
	/// These defaults are made absolute in Start. The reversal delta is larger, so the disc turns
	/// back toward a target faster than it speeds up toward it.
	/// </summary>
	private float velocityDeceleration = 4f;

	private float maxHomingVelocityDelta = 3f;

	private float maxReversalHomingVelocityDelta = 5f;
}
