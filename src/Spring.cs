/*
 * Launches players and enemies that touch it in one of four directions, which Start picks from the
 * diagonal flag, the vertical scale or the rounded angle. While the spring is idle, Update checks
 * each player against the collider in the way that suits its direction, sets the player's state
 * and calls Bounce and the matching Hit_ method. Bounce spawns sparks, plays the sound and, for
 * players, starts the bounce animation, which Update steps through until the spring is idle again.
 * After a launch the collider is switched off until no player overlaps hbSolid. Enemies get a
 * similar check, and Destroy breaks the spring into glass debris.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class Spring : FPBaseObject
{
	[Header("Spring Settings")]
	public float springStrength;
	public bool diagonal;
	public bool particles;
	public bool useOffset;
	public bool forceBoostBreaker;
	[Header("Sfx Settings")]
	public AudioClip sfxLauncher;
	public AudioClip sfxExplode;
	[Header("Sprite Settings")]
	public Sprite[] springFrames = new Sprite[6];
	[Header("Debris Sprites")]
	public Sprite debrisSprites;
	[HideInInspector]public Collider2D colliderSpring;
	[HideInInspector]public int state = STATE_IDLE;
	int springType = SPRING_UP;
	[HideInInspector]public float bounceTimer = 0f;
	const int STATE_IDLE = 0;
	const int STATE_BOUNCE = 1;
	const int SPRING_UP = 0;
	const int SPRING_LEFT = 1;
	const int SPRING_DOWN = 2;
	const int SPRING_RIGHT = 3;
	SpriteRenderer springRenderer;
	/// <summary>
	/// Sprite index for each animation step, read by the truncated bounceTimer; the last two steps
	/// show frame 0, the rest position.
	/// </summary>
	int[] frameIDs = {1, 2, 3, 4, 5, 0, 0};

	[HideInInspector]public FPHitBox hbSolid;

	public static int classID = -1;

	List<FPBaseEnemy> useableEnemies;

	void Start()
	{
		colliderSpring = GetComponent<Collider2D>();
		springRenderer = GetComponent<SpriteRenderer>();

		// hbSolid copies the collider box around its offset, using half the size of its bounds on
		// each side, for the overlap check made after a launch.
		hbSolid.left = (colliderSpring.offset.x - colliderSpring.bounds.size.x / 2);
		hbSolid.top = (colliderSpring.offset.y + colliderSpring.bounds.size.y / 2);
		hbSolid.right = (colliderSpring.offset.x + colliderSpring.bounds.size.x / 2);
		hbSolid.bottom = (colliderSpring.offset.y - colliderSpring.bounds.size.y / 2);
		hbSolid.enabled = true;

		if (diagonal)
		{
			// A diagonal spring launches upward when its vertical scale is positive and downward
			// when it is flipped.
			if (transform.localScale.y > 0) {
				springType = SPRING_UP;
			}
			else {
				springType = SPRING_DOWN;
			}
		}
		else
		{
			// The angle is truncated and wrapped into 0..359. Within 45 degrees of 0 means up, 135
			// to 225 means down, 46 to 134 means left and 226 to 314 means right; -90 wraps to
			// 270, which is right.
			springType = (int)angle;
			springType = (springType + 360) % 360;
			if ((springType > 45 && springType < 315) == false) {
				springType = SPRING_UP;
			}
			else if (springType >= 135 && springType <= 225) {
				springType = SPRING_DOWN;
			}
			else if (springType < 180) {
				springType = SPRING_LEFT;
			}
			else {
				springType = SPRING_RIGHT;
			}
		}
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	void OnDrawGizmos()
	{
		if (useRotation)
		{
			// In the editor the transform turns to match angle, so a rotated spring shows its real
			// facing.
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}

	void Update()
	{
		FPBaseObject playerGenericObjectRef = null;
		int i = 0;

		switch (state)
		{
			case STATE_IDLE:
				switch (springType)
				{
					case SPRING_UP:
						while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
						{
							FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

							bool playerOverlap = false;
							Vector2 playerPos = playerClassRef.position;
							// The test point is 95% of the way from the player's centre down to
							// their feet, which catches a player standing in the spring even when
							// no ground contact with it is reported.
							playerPos.y -= playerClassRef.halfHeight * 0.95f;
							// The collider is switched on only for the point test and then
							// restored, so the test still works while it is off after a launch.
							bool tempEnabled = colliderSpring.enabled;
							colliderSpring.enabled = true;
							if (colliderSpring.OverlapPoint(playerPos))
							{
								playerOverlap = true;
							}
							colliderSpring.enabled = tempEnabled;

							if (playerClassRef.collisionLayer == collisionLayer)
							if (playerClassRef.state != playerClassRef.State_Victory)
							if (playerClassRef.state != playerClassRef.State_Ball_Inert)
							{
								// A player counts as touching when they stand on it, touch it as a
								// wall while running on a steep wall or ceiling angle, touch a
								// diagonal spring from the side, or overlap the foot point.
								if (playerClassRef.colliderGround == colliderSpring ||
								(playerClassRef.groundAngle > 80 && playerClassRef.groundAngle < 280 && playerClassRef.colliderWall == colliderSpring) ||
								(playerClassRef.groundAngle < -80 && playerClassRef.colliderWall == colliderSpring) ||
								(diagonal && playerClassRef.colliderWall == colliderSpring) ||
								playerOverlap)
								{
									if (diagonal)
									{
										// A diagonal spring skips players below it on the side
										// behind its facing; facing right, a player left of and
										// below it is ignored.
										if (direction == FPDirection.FACING_RIGHT && playerClassRef.position.x < position.x && playerClassRef.position.y < position.y) {
											continue;
										}
										else if (direction == FPDirection.FACING_LEFT && playerClassRef.position.x > position.x && playerClassRef.position.y < position.y) {
											continue;
										}
									}

									// Players in KO or KO recovery keep their state but are still
									// launched.
									if (playerClassRef.state != playerClassRef.State_KO)
									if (playerClassRef.state != playerClassRef.State_KO_Recover)
									{
										if (playerClassRef.state == playerClassRef.State_Lilac_Blink) {
											playerClassRef.Action_StopBlink();
										}

										playerClassRef.state = playerClassRef.State_InAir;
										playerClassRef.SetPlayerAnimation("Spring", 0, 0, false);
									}

									playerClassRef.jumpReleaseFlag = false;
									playerClassRef.jumpAbilityFlag = false;
									playerClassRef.boostCount = 0;

									if (playerClassRef.onGround) {
										playerClassRef.angle = 0;
										// Ground speed is turned into horizontal air speed; a
										// groundVel of 10 on a 60-degree slope gives velocity.x 5.
										playerClassRef.velocity.x = playerClassRef.groundVel * FPCommon.GetCleanCos(playerClassRef.groundAngle * FPCommon.toRad);
										playerClassRef.onGround = false;
									}
									bounceTimer = 0;
									Bounce(playerClassRef.position.x, true);
									// The collider is switched off so it does not stop the player
									// it just launched; the block after the switch turns it back
									// on.
									colliderSpring.enabled = false;
									Hit_Up(playerClassRef);
								}
							}
						}
						break;
					case SPRING_LEFT:
						while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
						{
							FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

							bool playerOverlap = false;
							Vector2 playerPos = playerClassRef.position;
							playerPos.y -= playerClassRef.halfHeight * 0.95f;
							bool tempEnabled = colliderSpring.enabled;
							colliderSpring.enabled = true;
							if (colliderSpring.OverlapPoint(playerPos))
							{
								playerOverlap = true;
							}
							colliderSpring.enabled = tempEnabled;

							// Side springs only react to players on their facing side; a left
							// spring needs the player left of its centre.
							if (playerClassRef.position.x < position.x)
							{
								if (playerClassRef.colliderWall == colliderSpring || playerOverlap)
								{
									if (playerClassRef.collisionLayer == collisionLayer)
									if (playerClassRef.state != playerClassRef.State_Victory)
									{
										Hit_Left(playerClassRef);
										bounceTimer = 0;
										// Side springs pass the player's y as the offset, so
										// sparks line up with the contact height.
										Bounce(playerClassRef.position.y, true);
									}
								}
							}
						}
						break;
					case SPRING_DOWN:
						while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
						{
							FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

							// Down springs react to roof contact, or to wall contact when
							// diagonal.
							if (playerClassRef.collisionLayer == collisionLayer)
							if (playerClassRef.state != playerClassRef.State_Victory)
							if (playerClassRef.colliderRoof == colliderSpring || (diagonal && playerClassRef.colliderWall == colliderSpring))
							{
								if (playerClassRef.state != playerClassRef.State_KO)
								if (playerClassRef.state != playerClassRef.State_KO_Recover)
								{
									if (playerClassRef.state == playerClassRef.State_Lilac_Blink) {
										playerClassRef.Action_StopBlink();
									}

									playerClassRef.state = playerClassRef.State_InAir;
								}
								playerClassRef.onGround = false;
								playerClassRef.angle = 0;
								bounceTimer = 0;
								Bounce(playerClassRef.position.x, true);
								Hit_Down(playerClassRef);
							}
						}
						break;
					case SPRING_RIGHT:
						while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
						{
							FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

							bool playerOverlap = false;
							Vector2 playerPos = playerClassRef.position;
							playerPos.y -= playerClassRef.halfHeight * 0.95f;
							bool tempEnabled = colliderSpring.enabled;
							colliderSpring.enabled = true;
							if (colliderSpring.OverlapPoint(playerPos))
							{
								playerOverlap = true;
							}
							colliderSpring.enabled = tempEnabled;

							if (playerClassRef.position.x > position.x)
							{
								if (playerClassRef.colliderWall == colliderSpring || playerOverlap)
								{
									if (playerClassRef.collisionLayer == collisionLayer)
									if (playerClassRef.state != playerClassRef.State_Victory)
									{
										Hit_Right(playerClassRef);
										bounceTimer = 0;
										Bounce(playerClassRef.position.y, true);
									}
								}
							}
						}
						break;
				}
				break;
			case STATE_BOUNCE:
				// bounceTimer gains 0.35 per unit of stage time, so each step lasts about 2.9
				// units. At step 6 or later the index is clamped to the last entry (frame 0) and
				// the spring goes back to idle.
				i = (int)bounceTimer;
				if (i >= frameIDs.Length-1) {
					i = frameIDs.Length-1;
					state = STATE_IDLE;
				}
				springRenderer.sprite = springFrames[frameIDs[i]];
				bounceTimer += 0.35f * FPStage.deltaTime;
				break;
		}

		// While the collider is off, any player overlapping hbSolid keeps it off. A player who is
		// not moving along the ground (groundVel 0) is pushed again in the spring's direction, so
		// they cannot rest inside it.
		if (state == STATE_IDLE && colliderSpring.enabled == false)
		{
			bool playerInside = false;
			playerGenericObjectRef = null;
			while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
			{
				FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

				if (FPCollision.CheckOOBB(this, hbSolid, playerGenericObjectRef, playerClassRef.hbTouch))
				{
					if (playerClassRef.groundVel == 0) {
						switch (springType)
						{
							case SPRING_UP:
								Hit_Up(playerClassRef);
								break;
							case SPRING_LEFT:
								Hit_Left(playerClassRef);
								break;
							case SPRING_DOWN:
								Hit_Down(playerClassRef);
								break;
							case SPRING_RIGHT:
								Hit_Right(playerClassRef);
								break;
						}
					}
					playerInside = true;
				}
			}

			if (playerInside == false) {
				colliderSpring.enabled = true;
			}
		}


		// The enemy list is rebuilt every frame. It skips enemies at x of 0 or less, enemies
		// without physics and enemies with no health left.
		useableEnemies = new List<FPBaseEnemy>();
		List<FPBaseEnemy> allEnemies = FPStage.GetActiveEnemies();
		if (allEnemies != null)
		{
			foreach(FPBaseEnemy enemyObj in allEnemies)
			{
				if (enemyObj.position.x <= 0) continue;
				if (enemyObj.enablePhysics == false) continue;
				if (enemyObj.health <= 0) continue;
				useableEnemies.Add(enemyObj);
			}

		}

		if (useableEnemies != null)
		{
			for (int j = 0; j < useableEnemies.Count; j++)
			{
				FPBaseEnemy enemy = useableEnemies[j];
			if (enemy == null) {
				continue;
			}

			// Only the idle state is handled, so enemies are not launched while the spring is
			// playing its bounce animation.
			switch (state)
			{
				case STATE_IDLE:
					switch (springType)
					{
						case SPRING_UP:
							if (enemy.collisionLayer == collisionLayer) {

								bool enemyOverlap = false;
								Vector2 enemyPos = enemy.position;
								enemyPos.y -= enemy.halfHeight * 0.95f;
								bool tempEnabled = colliderSpring.enabled;
								colliderSpring.enabled = true;
								if (colliderSpring.OverlapPoint(enemyPos))
								{
									enemyOverlap = true;
								}
								colliderSpring.enabled = tempEnabled;

							if (enemy.colliderGround == colliderSpring ||
								(enemy.groundAngle > 80 && enemy.groundAngle < 280 && enemy.colliderWall == colliderSpring) ||
								(enemy.groundAngle < -80 && enemy.colliderWall == colliderSpring) ||
								(diagonal && enemy.colliderWall == colliderSpring) ||
								enemyOverlap)
							{
									if (diagonal)
									{
										if (direction == FPDirection.FACING_RIGHT && enemy.position.x < position.x && enemy.position.y < position.y) {
											// This return ends Update for the frame, so any later
											// enemies in the list are not checked this frame.
											return;
										}
										else if (direction == FPDirection.FACING_LEFT && enemy.position.x > position.x && enemy.position.y < position.y) {
											return;
										}
									}
									if (enemy.onGround) {
										enemy.angle = 0;
									enemy.velocity.x = enemy.groundVel * FPCommon.GetCleanCos(enemy.groundAngle * FPCommon.toRad);
									enemy.onGround = false;
								}
									// The enemy is lifted to one unit above the collider's top
									// edge, with the collider switched on while its bounds are
									// read, so the launch starts clear of the spring.
									colliderSpring.enabled = true;
									enemy.position.y = colliderSpring.bounds.max.y + enemy.halfHeight + 1;
									colliderSpring.enabled = tempEnabled;
								bounceTimer = 0;
								// Passing false leaves the spring idle, so enemies do not start
								// the bounce animation.
								Bounce(enemy.position.x, false);
								colliderSpring.enabled = false;
								Hit_Up(enemy);
								}
							}
							break;
						case SPRING_LEFT:
							// Unlike the player check, side springs only use wall contact for
							// enemies, with no foot-point overlap test.
							if (enemy.position.x < position.x && enemy.colliderWall == colliderSpring)
							if (enemy.collisionLayer == collisionLayer)
							{
								Hit_Left(enemy);
								bounceTimer = 0;
								Bounce(enemy.position.y, false);
							}
							break;
						case SPRING_DOWN:
							if (enemy.collisionLayer == collisionLayer)
							if (enemy.colliderRoof == colliderSpring || (diagonal && enemy.colliderWall == colliderSpring))
							{
								enemy.onGround = false;
								enemy.angle = 0;
								bounceTimer = 0;
								Bounce(enemy.position.x, false);
								Hit_Down(enemy);
							}
							break;
						case SPRING_RIGHT:
							if (enemy.position.x > position.x && enemy.colliderWall == colliderSpring)
							if (enemy.collisionLayer == collisionLayer)
							{
								Hit_Right(enemy);
								bounceTimer = 0;
								Bounce(enemy.position.y, false);
							}
							break;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// offset replaces the sparks' x origin for springs at angle 0 or 180 and their y origin
	/// otherwise. Six sparks fan out at 45, 63, 81, 99, 117 and 135 degrees plus the spring's
	/// angle, each at speed 20.
	/// </summary>
	public void Bounce(float offset, bool player)
	{
		if (particles)
		{
			float originX = position.x;
			float originY = position.y;
			if (useOffset)
			{
				if (angle == 0 || angle == 180)
				{
					originX = offset;
				}
				else
				{
					originY = offset;
				}
			}


			for (int i = 0; i < 6; i++)
			{
				Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, originX, originY);
				spark.velocity.x = Mathf.Cos(FPCommon.toRad * (i * 18 + 45 + angle)) * 20.0f;
				spark.velocity.y = Mathf.Sin(FPCommon.toRad * (i * 18 + 45 + angle)) * 20.0f;
			}
		}

		if (player)
		{
			state = STATE_BOUNCE;
		}

		FPAudio.PlaySfx(sfxLauncher);
	}

	/// <summary>
	/// Diagonal springs set x and y to the same strength, with the sign of x taken from the facing.
	/// At angle 0 only y is set, so the current x speed is kept. Other angles rotate the launch: at
	/// 90 the result is (-strength, about 0). ymultiplier scales only y, and the calls in this
	/// class use 1.
	/// </summary>
	public void Hit_Up(FPBaseObject playerClassRef, float ymultiplier = 1)
	{
		if (diagonal)
		{
			playerClassRef.velocity.y = springStrength * ymultiplier;
			if (direction == FPDirection.FACING_RIGHT) {
				playerClassRef.velocity.x = springStrength;
			}
			else {
				playerClassRef.velocity.x = -springStrength;
			}
		}
		else
		if (angle == 0)
		{
			playerClassRef.velocity.y = springStrength * ymultiplier;
		}
		else
		{
			playerClassRef.velocity.x = (Mathf.Sin(angle * FPCommon.toRad) * -springStrength);
			playerClassRef.velocity.y = (Mathf.Cos(angle * FPCommon.toRad) * springStrength) * ymultiplier;
		}
	}

	/// <summary>
	/// On the ground only groundVel changes. In the air the player also leaves a ladder climb, and
	/// the dragon boost state is handled as well. In both cases input is locked for 16 and the
	/// player faces left.
	/// </summary>
	public void Hit_Left(FPPlayer playerClassRef)
	{
		if (playerClassRef.onGround)
		{
			playerClassRef.groundVel = -springStrength;
		}
		else
		{
			playerClassRef.velocity.x = -springStrength;
			if (playerClassRef.state == playerClassRef.State_LadderClimb) {
				playerClassRef.state = playerClassRef.State_InAir;
			}

			// During this boost the player either drops to the in-air state with doubled x speed,
			// or, with forceBoostBreaker, gets the boost breaker with tripled x speed and no
			// vertical speed. The jump animation starts at 0 when rising and at 0.5 when falling.
			if (playerClassRef.state == playerClassRef.State_Lilac_DragonBoostPt2)
			{
				if (!forceBoostBreaker)
				{
					playerClassRef.state = playerClassRef.State_InAir;
					if (playerClassRef.velocity.y >= 0) {
						playerClassRef.SetPlayerAnimation("Jumping", 0, 0, false);
					}
					else {
						playerClassRef.SetPlayerAnimation("Jumping", 0.5f, 0.5f, false);
					}
					playerClassRef.velocity.x *= 2.0f;
				}
				else
				{
					playerClassRef.Action_BoostBreaker(true);
					playerClassRef.velocity.x *= 3.0f;
					playerClassRef.velocity.y = 0;
				}
			}
		}
		playerClassRef.inputLock = 16f;
		playerClassRef.direction = FPDirection.FACING_LEFT;
	}

	/// <summary>
	/// The enemy version only sets speed and facing, with no input lock or state changes.
	/// </summary>
	public void Hit_Left(FPBaseEnemy obj)
	{
		if (obj.onGround)
		{
			obj.groundVel = -springStrength;
		}
		else
		{
			obj.velocity.x = -springStrength;
		}
		obj.direction = FPDirection.FACING_LEFT;
	}

	/// <summary>
	/// At angle 180 only y is set, to straight down. Other angles use the same rotation as Hit_Up,
	/// with no y multiplier.
	/// </summary>
	public void Hit_Down(FPBaseObject playerClassRef)
	{
		if (diagonal)
		{
			playerClassRef.velocity.y = -springStrength;
			if (direction == FPDirection.FACING_RIGHT) {
				playerClassRef.velocity.x = springStrength;
			}
			else {
				playerClassRef.velocity.x = -springStrength;
			}
		}
		else
		if (angle == 180)
		{
			playerClassRef.velocity.y = -springStrength;
		}
		else
		{
			playerClassRef.velocity.x = (Mathf.Sin(angle * FPCommon.toRad) * -springStrength);
			playerClassRef.velocity.y = (Mathf.Cos(angle * FPCommon.toRad) * springStrength);
		}
	}

	/// <summary>
	/// Mirrors Hit_Left for the player, pushing right instead.
	/// </summary>
	public void Hit_Right(FPPlayer playerClassRef)
	{
		if (playerClassRef.onGround)
		{
			playerClassRef.groundVel = springStrength;
		}
		else
		{
			playerClassRef.velocity.x = springStrength;
			if (playerClassRef.state == playerClassRef.State_LadderClimb) {
				playerClassRef.state = playerClassRef.State_InAir;
			}

			if (playerClassRef.state == playerClassRef.State_Lilac_DragonBoostPt2)
			{
				if (!forceBoostBreaker)
				{
					playerClassRef.state = playerClassRef.State_InAir;
					if (playerClassRef.velocity.y >= 0) {
						playerClassRef.SetPlayerAnimation("Jumping", 0, 0, false);
					}
					else {
						playerClassRef.SetPlayerAnimation("Jumping", 0.5f, 0.5f, false);
					}
					playerClassRef.velocity.x *= 2.0f;
				}
				else
				{
					playerClassRef.Action_BoostBreaker(true);
					playerClassRef.velocity.x *= 3.0f;
					playerClassRef.velocity.y = 0;
				}
			}
		}
		playerClassRef.inputLock = 16.0f;
		playerClassRef.direction = FPDirection.FACING_RIGHT;
	}

	/// <summary>
	/// Mirrors the enemy Hit_Left, pushing right.
	/// </summary>
	public void Hit_Right(FPBaseEnemy obj)
	{
		if (obj.onGround)
		{
			obj.groundVel = springStrength;
		}
		else
		{
			obj.velocity.x = springStrength;
		}
		obj.direction = FPDirection.FACING_RIGHT;
	}

	public void Destroy()
	{
		// Base fragment speeds come out as 6 * 2/3 = 4 for the inner ring and 6 * 4/3 = 8 for the
		// outer ring, before the ±3 random jitter.
		float angleforce = 6;

		// angle steps from 22.5 to 157.5 by 22.5, which is 7 passes and 14 fragments, spread over
		// a half circle turned by the transform's z rotation; the angle field is overwritten
		// because the object is destroyed right after.
		angle = 22.5f;
		while (angle <= 157.5f) {
			// The inner fragment spawns 4 units out and the outer one 8 units out.
			Glass fragment = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((angle + transform.eulerAngles.z) * FPCommon.toRad) * 4, position.y + Mathf.Sin((angle + transform.eulerAngles.z) * FPCommon.toRad) * 4);
			fragment.velocity.x = Mathf.Cos((angle + transform.eulerAngles.z) * FPCommon.toRad) * angleforce * 2.0f / 3.0f + UnityEngine.Random.Range(-3.0f, 3.0f);
			fragment.velocity.y = Mathf.Sin((angle + transform.eulerAngles.z) * FPCommon.toRad) * angleforce * 2.0f / 3.0f + UnityEngine.Random.Range(-3.0f, 3.0f);
			fragment.gravityStrength = -0.7f;
			fragment.debrisSprite = debrisSprites;

			Glass fragment2 = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos((angle + transform.eulerAngles.z) * FPCommon.toRad) * 8, position.y + Mathf.Sin((angle + transform.eulerAngles.z) * FPCommon.toRad) * 8);
			fragment2.velocity.x = Mathf.Cos((angle + transform.eulerAngles.z) * FPCommon.toRad) * angleforce * 4.0f / 3.0f + UnityEngine.Random.Range(-3.0f, 3.0f);
			fragment2.velocity.y = Mathf.Sin((angle + transform.eulerAngles.z) * FPCommon.toRad) * angleforce * 4.0f / 3.0f + UnityEngine.Random.Range(-3.0f, 3.0f);
			fragment2.gravityStrength = -0.7f;
			fragment2.debrisSprite = debrisSprites;

			angle += 22.5f;
		}

		FPAudio.PlayStaticSfx(sfxExplode);
		FPStage.DestroyStageObject(this);
	}
}
