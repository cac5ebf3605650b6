/*
 * Drives a parachute bomb that glides down in a swaying arc and blows up when it is struck or
 * lands. Start sets the state delegate to State_Glide, and Update calls that delegate once per
 * frame. Every state first calls InteractWithObjects, then moves the object through
 * Process360Movement. A hit on hbBomb goes through BombHit to Action_Bomb, which spawns the blast,
 * crystals and optional glass and then destroys the object. A hit on hbParachute goes to
 * Action_Detach, which scatters parachute debris and switches to State_Fall, where the bomb
 * accelerates downward until touching ground sets it off.
 */
using UnityEngine;

public class ProjectileBomb : FPBaseObject
{
	[Header("Projoectile Bomb Settings")]
	public float fallSpd;
	public float moveSpd;
	public float swaySpd;
	public float swayTime;

	public float rotateRangeStart;
	public float rotateRangeEnd;

	private float rotateSpd;
	private float swayAccel;
	private float rotateAccel;

	private float swayTimer;
	private bool swayBack;

	private int phase;

	private float xVel;
	private float rSpd;

	public FPHitBox hbBomb;
	public FPHitBox hbParachute;

	public static int classID = -1;

	private BoxCollider2D boxCollider;
	private bool animationSet;
	private Animator animator;

	private FPObjectState state;

	[HideInInspector]private float originX;
	private float originY;

	// Sfx //
	[Header("Sfx Settings")]
	public AudioClip sfxExplode;
	public AudioClip sfxKO;

	// Parachute debris //
	[Header("Debris Sprites")]
	public Sprite debrisSprites;
	public Sprite[] parachuteDebrisSprites = new Sprite[4];

	private void Start()
	{
		state = State_Glide;
		hbBomb.enabled = true;
		hbParachute.enabled = true;
		animator = GetComponent<Animator>();
		base.Start();

		// classID is static, so every instance shares it; each Start registers the type again and
		// stores the returned id, and ResetStaticVars puts it back to -1.
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;

		// rotateSpd is the peak spin rate reached halfway through a sway. State_Glide ramps rSpd
		// from 0 up to this value and back down, so the angle covered is half of swayTime times
		// rotateSpd. That is exactly the rotate range. Example: a range of -20 to 20 with swayTime
		// 60 gives rotateSpd 40/30 ≈ 1.33, and 0.5 × 60 × 1.33 = 40 degrees.
		rotateSpd = 2 * (Mathf.Abs(rotateRangeEnd - rotateRangeStart) / 2) / (swayTime / 2);

		animator.Play("Default");
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// Shows hbBomb in red and hbParachute in green in the editor. Each box is drawn as four lines
	/// from its left, right, top and bottom offsets, added to the transform position.
	/// </summary>
	private void OnDrawGizmos()
	{
		Vector3 p1;
		p1.z = 0;
		Vector3 p2;
		p2.z = 0;

		if (hbBomb.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			
			p1.x = transform.position.x + hbBomb.left;
			p2.x = transform.position.x + hbBomb.right;
			p1.y = transform.position.y + hbBomb.top;
			p2.y = transform.position.y + hbBomb.top;
			Gizmos.DrawLine(p1, p2);
			
			p1.x = transform.position.x + hbBomb.left;
			p2.x = transform.position.x + hbBomb.right;
			p1.y = transform.position.y + hbBomb.bottom;
			p2.y = transform.position.y + hbBomb.bottom;
			Gizmos.DrawLine(p1, p2);
			
			p1.x = transform.position.x + hbBomb.left;
			p2.x = transform.position.x + hbBomb.left;
			p1.y = transform.position.y + hbBomb.top;
			p2.y = transform.position.y + hbBomb.bottom;
			Gizmos.DrawLine(p1, p2);
			
			p1.x = transform.position.x + hbBomb.right;
			p2.x = transform.position.x + hbBomb.right;
			p1.y = transform.position.y + hbBomb.top;
			p2.y = transform.position.y + hbBomb.bottom;
			Gizmos.DrawLine(p1, p2);
		}

		if (hbParachute.visible)
		{
			Gizmos.color = new Color(0, 0.75f, 0, 1);

			p1.x = transform.position.x + hbParachute.left;
			p2.x = transform.position.x + hbParachute.right;
			p1.y = transform.position.y + hbParachute.top;
			p2.y = transform.position.y + hbParachute.top;
			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + hbParachute.left;
			p2.x = transform.position.x + hbParachute.right;
			p1.y = transform.position.y + hbParachute.bottom;
			p2.y = transform.position.y + hbParachute.bottom;
			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + hbParachute.left;
			p2.x = transform.position.x + hbParachute.left;
			p1.y = transform.position.y + hbParachute.top;
			p2.y = transform.position.y + hbParachute.bottom;
			Gizmos.DrawLine(p1, p2);

			p1.x = transform.position.x + hbParachute.right;
			p2.x = transform.position.x + hbParachute.right;
			p1.y = transform.position.y + hbParachute.top;
			p2.y = transform.position.y + hbParachute.bottom;
			Gizmos.DrawLine(p1, p2);
		}

		if (useRotation == true)
		{
			transform.rotation = Quaternion.Euler(0, 0, angle);	// Apply rotation
		}
	}

	private void Update()
	{
		// A null state leaves the object frozen for that frame.
		if (state != null) state();
	}

	/// <summary>
	/// Tests overlaps against each attacking type in a fixed order, and only for types whose pool
	/// is confirmed. A hit on the bomb box detonates, breaks the ForEach and returns at once, so no
	/// later type is tested. A hit on the parachute box only detaches, and the loop goes on, so a
	/// later object can still strike the bomb in the same frame. Explosion, BigExplosion and
	/// SmallShockwave are tested against hbBomb only.
	/// </summary>
	private void InteractWithObjects()
	{
		FPBaseObject obj = null;

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			obj = null;	// null the object before looping

			while (FPStage.ForEach(FPPlayer.classID, ref obj))
			{
				FPPlayer player = (FPPlayer) obj;

				if (FPCollision.CheckOOBB(this, hbBomb, player, player.hbAttack) == true)
				{
					// Max keeps any longer hitstun the player already has, and raises it to at
					// least 4.
					player.hitStun = Mathf.Max(player.hitStun, 4f);
					// The spark sits two thirds of the way from the player to the bomb, jittered
					// by up to 20 on each axis. Example: player x 0 and bomb x 30 give (0 + 60) /
					// 3 = 20 before jitter.
					FPStage.CreateStageObject(HitSpark.classID, (player.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (player.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					BombHit();
					// ForEachBreak closes the stage iteration before the early return leaves the
					// loop.
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, player, player.hbAttack) == true)
				{
					player.hitStun = Mathf.Max(player.hitStun, 4f);
					FPStage.CreateStageObject(HitSpark.classID, (player.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (player.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					Action_Detach();
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BoostExplosion), BoostExplosion.classID))
		{
			obj = null;	// null the object before looping
			
			while (FPStage.ForEach(BoostExplosion.classID, ref obj))
			{
				BoostExplosion exp = (BoostExplosion) obj;
				
				if (FPCollision.CheckOOBB(this, hbBomb, exp, exp.hbAttack) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (exp.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (exp.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
			}
		}
		
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(Explosion), Explosion.classID))
		{
			obj = null;
			
			while (FPStage.ForEach(Explosion.classID, ref obj))
			{
				Explosion exp = (Explosion) obj;
				
				if (FPCollision.CheckOOBB(this, hbBomb, exp, exp.hbTouch) == true)
				{
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
			}
		}
		
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BigExplosion), BigExplosion.classID))
		{
			obj = null;
			
			while (FPStage.ForEach(BigExplosion.classID, ref obj))
			{
				BigExplosion exp = (BigExplosion) obj;

				// Non-damaging big explosions are ignored outright.
				if (exp.isNonDamaging) continue;
				
				// A big explosion counts only after its currentParticle is past 6, as well as
				// overlapping.
				if (FPCollision.CheckOOBB(this, hbBomb, exp, exp.hbTouch) == true && exp.currentParticle > 6)
				{
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(SmallShockwave), SmallShockwave.classID))
		{
			obj = null;	// null the object before looping

			while (FPStage.ForEach(SmallShockwave.classID, ref obj))
			{
				SmallShockwave shockwave = (SmallShockwave) obj;

				if (FPCollision.CheckOOBB(this, hbBomb, shockwave, shockwave.hbTouch) == true)
				{
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(CarolJumpDisc), CarolJumpDisc.classID))
		{
			obj = null;	// null the object before looping
			
			while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			{
				CarolJumpDisc disc = (CarolJumpDisc) obj;
				
				if (FPCollision.CheckOOBB(this, hbBomb, disc, disc.hbTouch) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (disc.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (disc.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, disc, disc.hbTouch) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (disc.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (disc.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					Action_Detach();
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(MillaShield), MillaShield.classID))
		{
			obj = null;	// null the object before looping
			
			while (FPStage.ForEach(MillaShield.classID, ref obj))
			{
				MillaShield shield = (MillaShield) obj;
				
				if (FPCollision.CheckOOBB(this, hbBomb, shield, shield.hbAttack) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (shield.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (shield.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, shield, shield.hbAttack))
				{
					FPStage.CreateStageObject(HitSpark.classID, (shield.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (shield.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					Action_Detach();
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(MillaCube), MillaCube.classID))
		{
			obj = null;
			
			while (FPStage.ForEach(MillaCube.classID, ref obj))
			{
				MillaCube cube = (MillaCube) obj;

				if (FPCollision.CheckOOBB(this, hbBomb, cube, cube.hbTouch) == true)
				{
					// Cube hits use a smaller jitter of ±10. They also set the cube's
					// enemyCollision flag so the cube sees the contact.
					FPStage.CreateStageObject(HitSpark.classID, (cube.position.x + (position.x * 2)) / 3f + Random.Range(-10f, 10f), (cube.position.y + (position.y * 2)) / 3f + Random.Range(-10f, 10f));
					cube.enemyCollision = true;
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, cube, cube.hbTouch))
				{
					FPStage.CreateStageObject(HitSpark.classID, (cube.position.x + (position.x * 2)) / 3f + Random.Range(-10f, 10f), (cube.position.y + (position.y * 2)) / 3f + Random.Range(-10f, 10f));
					cube.enemyCollision = true;
					Action_Detach();
				}
			}
		}

		if (FPStage.ConfirmClassWithPoolTypeID(typeof(NeeraFreeze), NeeraFreeze.classID))
		{
			obj = null;	// null the object before looping
			
			while (FPStage.ForEach(NeeraFreeze.classID, ref obj))
			{
				NeeraFreeze freeze = (NeeraFreeze) obj;
				
				if (FPCollision.CheckOOBB(this, hbBomb, freeze, freeze.hbTouch) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (freeze.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (freeze.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, freeze, freeze.hbTouch) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (freeze.position.x + (position.x * 2)) / 3f + Random.Range(-20f, 20f), (freeze.position.y + (position.y * 2)) / 3f + Random.Range(-20f, 20f));
					Action_Detach();
				}
			}
		}
		
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileBasic), ProjectileBasic.classID))
		{
			obj = null;
			
			while (FPStage.ForEach(ProjectileBasic.classID, ref obj))
			{
				ProjectileBasic bullet = (ProjectileBasic) obj;

				if (FPCollision.CheckOOBB(this, hbBomb, bullet, bullet.hbTouch) == true)
				{
					FPStage.CreateStageObject(HitSpark.classID, (bullet.position.x + (position.x * 2)) / 3f + Random.Range(-10f, 10f), (bullet.position.y + (position.y * 2)) / 3f + Random.Range(-10f, 10f));
					// Marks the bullet as having collided, both for a bomb hit and a parachute
					// hit.
					bullet.collision = true;
					BombHit();
					FPStage.ForEachBreak();
					return;
				}
				else if (FPCollision.CheckOOBB(this, hbParachute, bullet, bullet.hbTouch))
				{
					FPStage.CreateStageObject(HitSpark.classID, (bullet.position.x + (position.x * 2)) / 3f + Random.Range(-10f, 10f), (bullet.position.y + (position.y * 2)) / 3f + Random.Range(-10f, 10f));
					bullet.collision = true;
					Action_Detach();
				}
			}
		}
	}

	/// <summary>
	/// Turns off the box collider, if one is set, and both hitboxes, then explodes.
	/// </summary>
	public void BombHit()
	{
		if (boxCollider != null) boxCollider.enabled = false;
		hbBomb.enabled = false;
		hbParachute.enabled = false;
		Action_Bomb();
	}

	/// <summary>
	/// Falls straight down at fallSpd with no sideways speed and no tilt for one frame, then hands
	/// over to State_Glide on the next frame.
	/// </summary>
	private void State_Default()
	{
		state = State_Glide;
		InteractWithObjects();

		velocity.x = 0;
		velocity.y = fallSpd;

		angle = 0;

		base.Process360Movement();
	}

	private void State_Glide()
	{
		InteractWithObjects();

		// Each sway is one pass through phases 0, 1 and 2. Phase 0 sets up, phase 1 accelerates
		// for the first half of swayTime, and phase 2 applies the reversed acceleration for the
		// second half. At the end, swayBack flips, so the next sway mirrors this one.
		switch (phase)
		{
		case 0:
			swayTimer = 0;
			rSpd = 0;

			// Accelerations are spread over half a sway. Example: swaySpd 1 and swayTime 60 give
			// swayAccel 1/30, so xVel drifts by up to 1 and returns to its base speed by the end
			// of the sway.
			rotateAccel = rotateSpd / (swayTime / 2);
			swayAccel = swaySpd / (swayTime / 2);

			// A direction other than the two facings leaves xVel at its previous value.
			if (direction == FPDirection.FACING_RIGHT) xVel = moveSpd;
			if (direction == FPDirection.FACING_LEFT) xVel = -moveSpd;

			velocity.x = xVel;
			// Vertical speed is set only here and is not touched in phases 1 and 2, so it stays at
			// fallSpd.
			velocity.y = fallSpd;

			// When swaying back, the angle starts at the range end and both accelerations are
			// negated, which mirrors the motion.
			if (swayBack == true)
			{
				angle = rotateRangeEnd;
				rotateAccel = -rotateAccel;
				swayAccel = -swayAccel;
			}
			else angle = rotateRangeStart;
			phase++;
			break;

		case 1:
		case 2:
			xVel += swayAccel * FPStage.deltaTime;
			rSpd += rotateAccel * FPStage.deltaTime;
			
			angle += rSpd * FPStage.deltaTime;

			swayTimer += FPStage.deltaTime;

			if (phase == 1 && swayTimer >= swayTime / 2)
			{
				rotateAccel = -rotateAccel;
				swayAccel = -swayAccel;
				phase++;
			}
			if (phase == 2 && swayTimer >= swayTime)
			{
				swayTimer = 0;
				rotateAccel = 0;
				swayAccel = 0;

				swayBack = !swayBack;
				phase = 0;
			}
			break;
		}

		velocity.x = xVel;
		base.Process360Movement();

		// Landing detonates straight through Action_Bomb, without going through BombHit.
		if (onGround == true) Action_Bomb();
	}

	private void State_Fall()
	{
		InteractWithObjects();

		// Gravity of 0.375 per deltaTime unit. Horizontal speed keeps the last value from the
		// glide.
		velocity.y -= 0.375f * FPStage.deltaTime;

		base.Process360Movement();

		if (onGround == true) Action_Bomb();
	}

	private void Action_Bomb()
	{
		FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15f);

		// i takes the values 45, 90 and 135, giving three directions relative to the transform's z
		// rotation. With no rotation, these point up-right, straight up and up-left.
		for (float i = 45; i <= 135; i += 45)
		{
			// Each crystal spawns 6 units out along its direction and is launched at speed 6 the
			// same way.
			ItemCrystal crystal = (ItemCrystal) FPStage.CreateStageObject(ItemCrystal.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6;
			crystal.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 6;

			// Glass debris is spawned only when a debris sprite with a texture is assigned. It
			// adds two pieces per direction, at distance and speed 4 and 8, with ±3 random speed
			// on each axis.
			if (debrisSprites != null && debrisSprites.texture != null)
			{
				Glass glass1 = (Glass) FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4);
				glass1.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + Random.Range(-3f, 3f);
				glass1.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 4 + Random.Range(-3f, 3f);
				glass1.gravityStrength = -0.7f;
				glass1.debrisSprite = debrisSprites;
				Glass glass2 = (Glass) FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8, position.y + Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8);
				glass2.velocity.x = Mathf.Cos((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + Random.Range(-3f, 3f);
				glass2.velocity.y = Mathf.Sin((transform.eulerAngles.z + i) * Mathf.Deg2Rad) * 8 + Random.Range(-3f, 3f);
				glass2.gravityStrength = -0.7f;
				glass2.debrisSprite = debrisSprites;
			}
		}

		FPStage.DestroyStageObject(this);
		FPAudio.PlaySfx(sfxExplode);
	}


	private void Action_Detach()
	{
		// Disabling the parachute box stops it from being tested in later collisions.
		hbParachute.enabled = false;
		// Scramble array //
		for (int i = 0; i < parachuteDebrisSprites.Length; ++i)
		{
			Sprite temp = parachuteDebrisSprites[i];
			int randomIndex = Random.Range(i, parachuteDebrisSprites.Length);
			parachuteDebrisSprites[i] = parachuteDebrisSprites[randomIndex];
			parachuteDebrisSprites[randomIndex] = temp;
		}

		// Spawns one debris piece per sprite. Each call also applies its own screen shake.
		for (int i = 0; i < parachuteDebrisSprites.Length; ++i)
		{
			Action_Debris(i);
		}
		animator.Play("Fall");
		FPAudio.PlaySfx(sfxKO);
		state = State_Fall;
	}

	private void Action_Debris(int debrisIndex)
	{
		// Shake is raised to at least 10 and never lowered.
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);

		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Splits a horizontal span of 16 into equal slots, one per sprite, then adds ±8 random
		// speed. Example: with 4 sprites each slot is 4 wide, so index 0 is centred on -8 + 0.5 ×
		// 4 = -6 and index 3 on -8 + 3.5 × 4 = 6.
		debris.velocity.x = Random.Range(-8f, 8f) - 8 + (debrisIndex + 0.5f) * (16 / (float)parachuteDebrisSprites.Length);
		// Faster sideways pieces get less upward speed: 0.75 of their horizontal speed is taken
		// off a random 8 to 20.
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = parachuteDebrisSprites[debrisIndex];
		debris.playSound = true;
	}
}
