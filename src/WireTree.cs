/*
 * Lets a player swing around this point. A player moving quickly sideways, past the centre and
 * touching hbTouch, is caught and turned into a ball. The player then orbits on a circle projected
 * as sine on x, with depth faked through sorting order and z. A chain of wire sprites is laid
 * between the tree and the player each frame. The player dismounts on a jump, on being hurt, on
 * leaving a vertical band or on landing at a side angle. The wire then keeps spinning until it
 * hangs near the back, then hides and waits out a short cooldown. Update only runs the current
 * state delegate once stage objects are registered.
 */
using System;
using UnityEngine;

public class WireTree : FPBaseObject
{
	/// <summary>
	/// Holds the current behaviour, which is either State_Default (waiting) or State_Swing.
	/// </summary>
	public FPObjectState state;

	[Header("Wire Tree Settings")]
	public WireTreeTypes type;

	public GameObject[] wireSprites;

	public Sprite leafSprite;

	public FPHitBox hbTouch;

	public float detachPointOffsetTop;

	public float detachPointOffsetBottom;

	public AudioClip sfxSwingA;

	public AudioClip sfxSwingB;

	/// <summary>
	/// This is the cooldown after a swing ends, counted down in deltaTime units before another
	/// catch is allowed.
	/// </summary>
	private float touchTimer;

	private FPPlayer targetPlayer;

	private float targetPlayerAngleOffset;

	private float playerY;

	private Vector2 swingSpeed;

	public float launchSpeed = 1f;

	/// <summary>
	/// Measured in degrees and kept in [0, 360) by the wrap in State_Swing. At 0 the player is at
	/// the front and centred on x.
	/// </summary>
	private float swingAngle;

	public static int classID = -1;

	private FPActivationMode previousActivationMode = FPActivationMode.XY_RANGE;

	/// <summary>
	/// These are the next angles at which sfxSwingA and sfxSwingB play. Each one moves a full turn
	/// after it fires.
	/// </summary>
	private float audioAngleA;

	private float audioAngleB;

	/// <summary>
	/// Draws hbTouch in green. The two detach heights are drawn in red as lines offset from its top
	/// and bottom.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 from = default(Vector3);
		from.z = 0f;
		Vector3 to = default(Vector3);
		to.z = 0f;
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0f, 1f, 0f, 1f);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.top;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.bottom;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.left;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.right;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.top;
			to.y = base.transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(from, to);
			Gizmos.color = new Color(1f, 0f, 0f, 1f);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.top + detachPointOffsetTop;
			to.y = base.transform.position.y + hbTouch.top + detachPointOffsetTop;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + hbTouch.left;
			to.x = base.transform.position.x + hbTouch.right;
			from.y = base.transform.position.y + hbTouch.bottom + detachPointOffsetBottom;
			to.y = base.transform.position.y + hbTouch.bottom + detachPointOffsetBottom;
			Gizmos.DrawLine(from, to);
		}
	}

	private void Start()
	{
		state = State_Default;
		// Replaces each prefab entry with its own hidden instance, so this tree moves only its own
		// copies. The array must have at least one element because its last entry is used below.
		for (int i = 0; i < wireSprites.Length; i++)
		{
			wireSprites[i] = UnityEngine.Object.Instantiate(wireSprites[i]);
			wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		// The last segment, which sits next to the player, is drawn 1.375 times larger.
		wireSprites[wireSprites.Length - 1].transform.localScale = new Vector3(wireSprites[wireSprites.Length - 1].transform.localScale.x * 1.375f, wireSprites[wireSprites.Length - 1].transform.localScale.y * 1.375f, wireSprites[wireSprites.Length - 1].transform.localScale.z);
		previousActivationMode = activationMode;
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType());
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	private void Update()
	{
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	private void State_Default()
	{
		// Catching is skipped while the cooldown runs.
		if (touchTimer <= 0f)
		{
			FPBaseObject stageObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref stageObject))
			{
				FPPlayer player = (FPPlayer)stageObject;
				// Skips grounded or knocked-out players and any player not overlapping hbTouch. It
				// also skips players not moving faster than 2 outward on their side of the tree,
				// for example a player right of the tree needs velocity.x above 2.
				if (player.onGround || (player.state == player.State_KO) || (player.state == player.State_KO_Recover) || (player.state == player.State_CrushKO) || !((player.velocity.x > 2f && player.position.x > position.x) || (player.velocity.x < -2f && player.position.x < position.x)) || !FPCollision.CheckOOBB(this, hbTouch, stageObject, player.hbTouch))
				{
					continue;
				}
				player.onGround = false;
				player.jumpAbilityFlag = false;
				if (player.velocity.x > 0f)
				{
					player.direction = FPDirection.FACING_RIGHT;
					// These set the player's tilt and the first angles at which the swing sounds
					// fire for this direction.
					targetPlayerAngleOffset = -90f;
					audioAngleA = 180f;
					audioAngleB = 0f;
				}
				else
				{
					player.direction = FPDirection.FACING_LEFT;
					targetPlayerAngleOffset = 90f;
					audioAngleA = -180f;
					audioAngleB = 0f;
				}
				if (player.state == player.State_Lilac_Blink)
				{
					player.velocity *= 0.5f;
				}
				player.state = player.State_Ball;
				player.Action_StopSound();
				state = State_Swing;
				swingAngle = 0f;
				// The player's velocity seeds the swing. Its x drives the angle and its y drives
				// vertical drift.
				swingSpeed = player.velocity;
				targetPlayer = player;
				playerY = player.position.y;
				previousActivationMode = activationMode;
				// Forcing ALWAYS_ACTIVE keeps the swing running out of range. The saved mode is
				// restored when the wire resets.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				for (int i = 0; i < wireSprites.Length; i++)
				{
					wireSprites[i].GetComponent<SpriteRenderer>().enabled = true;
				}
				// ForEachBreak is paired with the early break, so only one player is caught per
				// frame.
				FPStage.ForEachBreak();
				break;
			}
		}
		else
		{
			touchTimer -= FPStage.deltaTime;
		}
	}

	private void State_Swing()
	{
		float touchWidth = hbTouch.right - hbTouch.left;
		if ((bool)targetPlayer)
		{
			// Keeps the player in ball state every frame unless a hurt or KO state has taken over.
			if ((targetPlayer.state != targetPlayer.State_Hurt) && (targetPlayer.state != targetPlayer.State_KO))
			{
				targetPlayer.state = targetPlayer.State_Ball;
			}
			targetPlayer.jumpReleaseFlag = false;
			targetPlayer.jumpAbilityFlag = false;
			float swingFrame = float.NaN;
			if (type == WireTreeTypes.BAR_SWING)
			{
				targetPlayer.SetPlayerAnimation("Swing", 0f, 0f, flipX: false);
				if (targetPlayer.direction == FPDirection.FACING_RIGHT)
				{
					// Maps the angle to a normalized animation time. At angle 0, facing right
					// gives 105/360 ≈ 0.29 and facing left gives (360 − 240)/360 ≈ 0.33.
					swingFrame = ((swingAngle + 105f) % 360f / 360f);
					targetPlayer.animator.Play("Swing", -1, swingFrame);
				}
				else
				{
					swingFrame = (360f - (swingAngle + 240f) % 360f) / 360f;
					targetPlayer.animator.Play("Swing", -1, swingFrame);
				}
				targetPlayer.animator.SetSpeed(0f);
				targetPlayer.angle = targetPlayerAngleOffset;
				// The orbit radius grows with speed. For example, touchWidth 16, three sprites and
				// swingSpeed.x 8 give 16 + 8 + 2 × 24 = 72.
				targetPlayer.position.x = position.x + Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (touchWidth + 8f + (float)(wireSprites.Length - 1) * (16f + Mathf.Abs(swingSpeed.x)));
			}
			else
			{
				targetPlayer.SetPlayerAnimation("Rolling", 0f, 0f, flipX: false);
				targetPlayer.position.x = position.x + Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (touchWidth + (float)wireSprites.Length * (16f + Mathf.Abs(swingSpeed.x)) - 4f);
			}
			// Cosine sets depth, and the cast truncates: angle 0 gives 1 (front), 90 gives -2 and
			// 180 gives -5 (behind).
			targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = (int)(Mathf.Cos(Mathf.Deg2Rad * swingAngle) * 3f) - 2;
			if (targetPlayer.childSprite != null)
			{
				targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;
			}
			if (!float.IsNaN(swingFrame))
			{
				// This applies only to bar swings. Over the middle of the animation, the end
				// segment draws behind the player, and otherwise in front.
				if (swingFrame >= 0.375f && swingFrame < 0.75f)
				{
					wireSprites[wireSprites.Length - 1].GetComponent<SpriteRenderer>().sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder - 1;
				}
				else
				{
					wireSprites[wireSprites.Length - 1].GetComponent<SpriteRenderer>().sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder + 1;
				}
			}
			// Vertical drift uses half the player's gravity and freezes during hitStun. The speed
			// is then clamped at -24 and zeroed on ground.
			if (targetPlayer.hitStun <= 0f)
			{
				swingSpeed.y += targetPlayer.gravityStrength * 0.5f * FPStage.deltaTime;
				targetPlayer.position.y += swingSpeed.y * FPStage.deltaTime;
			}
			if (swingSpeed.y < -24f)
			{
				swingSpeed.y = -24f;
			}
			if (targetPlayer.onGround)
			{
				swingSpeed.y = 0f;
			}
			playerY = targetPlayer.position.y;
			// The player cannot rise above the top of hbTouch. Upward speed is cancelled there.
			if (playerY > position.y + hbTouch.top && swingSpeed.y > 0f)
			{
				playerY = position.y + hbTouch.top;
				targetPlayer.position.y = playerY;
				swingSpeed.y = 0f;
			}
			// Dismount checks run in priority order: hurt or KO, then a jump press or stalled
			// rotation, then leaving the detach band, then landing near 90 or 270 degrees. Launch
			// x speed is sin(angle) × |swingSpeed.x| × launchSpeed. For example, angle 270 with
			// speed 10 gives -10.
			if ((targetPlayer.state == targetPlayer.State_Hurt) || (targetPlayer.state == targetPlayer.State_KO))
			{
				targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x) * launchSpeed;
				Action_Dismount();
			}
			else if (targetPlayer.input.jumpPress || swingSpeed.x == 0f)
			{
				targetPlayer.Action_Jump();
				targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x) * launchSpeed;
				Action_Dismount();
			}
			else if (targetPlayer.position.y > position.y + hbTouch.top + detachPointOffsetTop || targetPlayer.position.y < position.y + hbTouch.bottom + detachPointOffsetBottom)
			{
				if (targetPlayer.onGround)
				{
					targetPlayer.state = targetPlayer.State_Ground;
					targetPlayer.groundVel = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x) * launchSpeed;
				}
				else
				{
					targetPlayer.state = targetPlayer.State_InAir;
					targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x) * launchSpeed;
					targetPlayer.velocity.y = swingSpeed.y;
				}
				Action_Dismount();
			}
			else if (targetPlayer.onGround && ((swingAngle >= 80f && swingAngle <= 100f) || (swingAngle >= 260f && swingAngle <= 280f)))
			{
				targetPlayer.onGround = true;
				targetPlayer.state = targetPlayer.State_Ground;
				targetPlayer.groundVel = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x) * launchSpeed;
				Action_Dismount();
			}
		}
		else if (swingAngle >= 160f && swingAngle <= 200f)
		{
			for (int i = 0; i < wireSprites.Length; i++)
			{
				wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
			}
			state = State_Default;
			touchTimer = 10f;
			activationMode = previousActivationMode;
		}
		// The angle advances by half of swingSpeed.x per deltaTime unit. It pauses while the rider
		// is in hitStun.
		if (targetPlayer == null || targetPlayer.hitStun <= 0f)
		{
			swingAngle += swingSpeed.x * 0.5f * FPStage.deltaTime;
			if ((bool)targetPlayer)
			{
				if (swingSpeed.x > 0f)
				{
					// A sound fires each time the angle crosses its threshold in the direction of
					// travel, and the threshold then moves one turn ahead.
					if (swingAngle >= audioAngleA)
					{
						audioAngleA += 360f;
						FPAudio.PlaySfx(sfxSwingA);
					}
					if (swingAngle >= audioAngleB)
					{
						audioAngleB += 360f;
						FPAudio.PlaySfx(sfxSwingB);
					}
				}
				else if (swingSpeed.x < 0f)
				{
					if (swingAngle <= audioAngleA)
					{
						audioAngleA -= 360f;
						FPAudio.PlaySfx(sfxSwingA);
					}
					if (swingAngle <= audioAngleB)
					{
						audioAngleB -= 360f;
						FPAudio.PlaySfx(sfxSwingB);
					}
				}
			}
			// Wrapping resets the sound thresholds. Wrapping upward sets B to 360 and wrapping
			// downward sets B to 0.
			if (swingAngle >= 360f)
			{
				swingAngle -= 360f;
				audioAngleA = 180f;
				audioAngleB = 360f;
			}
			if (swingAngle < 0f)
			{
				swingAngle += 360f;
				audioAngleA = 180f;
				audioAngleB = 0f;
			}
		}
		// Segment j is placed further out by 20 + |swingSpeed.x| for a bar swing, or by 16 +
		// |swingSpeed.x| otherwise. Bar segments stack (n − j − 1) steps above the player. For
		// example, with three segments and speed 4, the step is 20, so segment 0 sits at playerY +
		// 40 and segment 2 sits at playerY.
		for (int j = 0; j < wireSprites.Length; j++)
		{
			float x;
			float y;
			float z;
			if (type == WireTreeTypes.BAR_SWING)
			{
				x = position.x + Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (touchWidth + (float)j * (20f + Mathf.Abs(swingSpeed.x)));
				y = playerY - (float)(j + 1) * (24f - Mathf.Abs(swingSpeed.x)) + (float)wireSprites.Length * (24f - Mathf.Abs(swingSpeed.x));
				z = Mathf.Cos(Mathf.Deg2Rad * swingAngle) * (float)(-(j * 2 + 1));
			}
			else
			{
				x = position.x + Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (touchWidth + (float)j * (16f + Mathf.Abs(swingSpeed.x)));
				y = playerY - (float)j * (24f - Mathf.Abs(swingSpeed.x)) + (float)wireSprites.Length * (24f - Mathf.Abs(swingSpeed.x));
				z = Mathf.Cos(Mathf.Deg2Rad * swingAngle) * (float)(-(j + 1));
			}
			wireSprites[j].transform.position = new Vector3(x, y, z);
		}
		// While the drop is steeper than the sideways speed (swingSpeed.x below −swingSpeed.y),
		// the spin speeds up by deltaTime in its current direction.
		if (swingSpeed.x > 0f && swingSpeed.x < 0f - swingSpeed.y)
		{
			swingSpeed.x += FPStage.deltaTime;
		}
		else if (swingSpeed.x < 0f && swingSpeed.x > 0f - swingSpeed.y)
		{
			swingSpeed.x -= FPStage.deltaTime;
		}
	}

	/// <summary>
	/// Ejects any rider with a jump. The rider goes right at angles in [0, 180) and left otherwise.
	/// Each segment is then burst into eight leaves on a radius-12 ring at 22.5 + 45j degrees, at
	/// speeds from 2 to 3.75. All segments and the tree itself are destroyed.
	/// </summary>
	public void Action_KnockOff()
	{
		if ((bool)targetPlayer)
		{
			targetPlayer.Action_Jump();
			if (swingAngle >= 0f && swingAngle < 180f)
			{
				targetPlayer.velocity.x = Mathf.Abs(swingSpeed.x);
			}
			else
			{
				targetPlayer.velocity.x = 0f - Mathf.Abs(swingSpeed.x);
			}
			Action_Dismount();
		}
		for (int i = 0; i < wireSprites.Length; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				FallingLeaf fallingLeaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, wireSprites[i].transform.position.x + Mathf.Cos(Mathf.Deg2Rad * ((float)j * 45f + 22.5f)) * 12f, wireSprites[i].transform.position.y + Mathf.Sin(Mathf.Deg2Rad * ((float)j * 45f + 22.5f)) * 12f);
				fallingLeaf.leafSprite = leafSprite;
				fallingLeaf.GetComponent<SpriteRenderer>().sprite = leafSprite;
				fallingLeaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * ((float)j * 45f + 22.5f)) * (2f + (float)j * 0.25f), Mathf.Sin(Mathf.Deg2Rad * ((float)j * 45f + 22.5f)) * (2f + (float)j * 0.25f));
				fallingLeaf.duration = UnityEngine.Random.Range(50f, 100f);
			}
			UnityEngine.Object.Destroy(wireSprites[i].gameObject);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Restores the rider's angle, animation speed and sorting, then releases it, which switches
	/// State_Swing to its rider-less path.
	/// </summary>
	private void Action_Dismount()
	{
		targetPlayer.angle = 0f;
		targetPlayer.animator.SetSpeed(1f);
		targetPlayer.SetPlayerAnimation("Jumping", 0f, 0f, flipX: false);
		targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = 3;
		if (targetPlayer.childSprite != null)
		{
			targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;
		}
		targetPlayer = null;
		wireSprites[wireSprites.Length - 1].GetComponent<SpriteRenderer>().sortingOrder = wireSprites[0].GetComponent<SpriteRenderer>().sortingOrder;
		// Keeps the empty wire spinning at least 15 fast. Below 180 degrees, a speed under 15
		// becomes 15. In every other case, a speed above -15 becomes -15. For example, angle 90
		// with speed 20 becomes -15.
		if (swingAngle < 180f && swingSpeed.x < 15f)
		{
			swingSpeed.x = 15f;
		}
		else if (swingSpeed.x > -15f)
		{
			swingSpeed.x = -15f;
		}
	}
}
