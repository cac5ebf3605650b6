/*
 * Drives a floating body with a bobbing head and two segmented arms that a player can catch onto
 * and steer, plus a damageable boss mode. Update runs the current state delegate, advances three
 * phase timers, then repositions the head and arm segments from those timers and the body angle.
 * State_Default catches a falling player and switches to State_Ride, otherwise flying back toward
 * its spawn point. State_Ride steers from the rider's input until the rider stops hanging.
 * State_Boss and State_Frozen handle damage, flashing and a timed freeze that returns to
 * State_Boss.
 */
using UnityEngine;

public class Pangu : FPBaseEnemy{

	[Header ("Pangu Settings")]
	public bool disabled;
	public FPChildSprite[] leftArm;
	public FPChildSprite[] rightArm;
	public Sprite[] leftArmSprite;
	public Sprite[] rightArmSprite;
	public GameObject headObject;
	public GameObject flameObject;
	public bool returnToStart;
	public FPHubNPC dialog;

	[Header ("Boss Settings")]
	public Renderer[] parts;
	Vector2 start;
	/// <summary>
	/// Each arm's segments point around its offset angle and swing up to the intensity either way,
	/// so the left arm's direction ranges 100 to 160 degrees.
	/// </summary>
	float leftArmOffset = 130;
	float rightArmOffset = 50;
	float leftArmIntensity = 30;
	float rightArmIntensity = 30;
	/// <summary>
	/// Phase angles in degrees, indexed by HEAD, LEFT_ARM and RIGHT_ARM, kept within 0 to 360.
	/// </summary>
	float[] stepTimer;
	Animator flameAnimator;
	bool flashing;
	[HideInInspector]public float flashTime;
	float defrostTimer;
	FPPlayer targetPlayer;

	const int HEAD = 0;
	const int LEFT_ARM = 1;
	const int RIGHT_ARM = 2;

	public static int classID = -1;

	void Start(){
		stepTimer = new float[3];
		// Starting the right arm half a cycle ahead makes the two arms swing out of step.
		stepTimer [RIGHT_ARM] = 180;
		// One loop fills both arms by index, so rightArm, leftArmSprite and rightArmSprite need at
		// least as many entries as leftArm. Each prefab entry is replaced by its clone, and
		// zOffset falls from the segment count to 1 along the arm.
		for (int i = 0; i < leftArm.Length; i++) {
			leftArm [i] = Instantiate (leftArm[i]);
			leftArm [i].parentObject = this;
			leftArm [i].zOffset = leftArm.Length - i;
			leftArm [i].transform.localScale = new Vector3 (-1, 1, 1);
			leftArm [i].GetComponent<SpriteRenderer> ().sprite = leftArmSprite [i];
			leftArm [i].GetComponent<SpriteRenderer> ().sortingOrder = headObject.GetComponent<SpriteRenderer> ().sortingOrder;
			rightArm [i] = Instantiate (rightArm [i]);
			rightArm [i].parentObject = this;
			rightArm [i].zOffset = rightArm.Length - i;
			rightArm [i].transform.localScale = new Vector3 (-1, 1, 1);
			rightArm [i].GetComponent<SpriteRenderer> ().sprite = rightArmSprite [i];
			rightArm [i].GetComponent<SpriteRenderer> ().sortingOrder = headObject.GetComponent<SpriteRenderer> ().sortingOrder;
		}
		// Poses the limbs now rather than waiting for the first Update.
		UpdateAppendagesOffsets ();
		flameAnimator = flameObject.GetComponent<Animator> ();
		if (GetComponent<FPHubNPC> () != null) {
			dialog = GetComponent<FPHubNPC> ();
		}
		start.x = transform.position.x;
		start.y = transform.position.y;

		state = State_Default;
		base.Start();
		classID = FPStage.RegisterObjectType (this, GetType (), 0);
		objectID = classID;
		// The object ends Start inactive, so its Update does not run until it is reactivated.
		gameObject.SetActive (false);
	}
	
	public override void ResetStaticVars(){
		base.ResetStaticVars ();
		classID = -1;
	}

	void Update () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		if (FPStage.objectsRegistered && state != null && !disabled) {
			state ();
		}
		// Timers advance 2 degrees per deltaTime unit, a full cycle every 180 units; disabling or
		// freezing holds the pose, but offsets are still recomputed each frame so limbs follow the
		// body.
		if (!disabled && state != State_Frozen) {
			for (int i = 0; i < stepTimer.Length; i++) {
				stepTimer [i] += 2 * FPStage.deltaTime;
				if (stepTimer [i] >= 360) {
					stepTimer [i] -= 360;
				}
			}
		}
		UpdateAppendagesOffsets ();
	}

	void UpdateAppendagesOffsets(){
		// Head distance pulses between 20 and 44 along the body's angle; at angle 0 the head sits
		// at (0, amp).
		float amp = 12 * Mathf.Sin (Mathf.Deg2Rad * stepTimer [HEAD]) + 32;
		headObject.transform.localPosition = new Vector3 (Mathf.Sin (Mathf.Deg2Rad * angle) * amp, Mathf.Cos(Mathf.Deg2Rad * angle) * amp, 0);
		for (int i = 0; i < leftArm.Length; i++) {
			// Segment i sits i*10 units from a shoulder 14 units beside and 20 below the head,
			// along a direction swinging around the arm's offset; the i*15 lag makes outer
			// segments trail. Example: left arm, phase 30, i = 2 gives direction 130, so xOffset
			// is head.x - 14 - 12.9 and yOffset is head.y - 20 - 15.3.
			leftArm [i].xOffset = headObject.transform.localPosition.x - 14 + (Mathf.Cos (Mathf.Deg2Rad * (Mathf.Sin (Mathf.Deg2Rad * (stepTimer [LEFT_ARM] - i * 15)) * leftArmIntensity + leftArmOffset))) * i * 10;
			leftArm [i].yOffset = headObject.transform.localPosition.y - 20 + (Mathf.Sin (Mathf.Deg2Rad * (Mathf.Sin (Mathf.Deg2Rad * (stepTimer [LEFT_ARM] - i * 15)) * leftArmIntensity + leftArmOffset))) * i * -10;
			// Rotation lags by (i + 1)*20 and swings further on outer segments; phase 60 with i =
			// 2 zeroes the sine, giving 90 - 130 = -40.
			leftArm [i].angle = Mathf.Sin (Mathf.Deg2Rad * (stepTimer [LEFT_ARM] - (i + 1) * 20)) * (-leftArmIntensity - i * 4) - leftArmOffset + 90;

			// Mirrors the left arm with the shoulder on the other side and the right arm's own
			// phase and offset.
			rightArm [i].xOffset = headObject.transform.localPosition.x + 14 + (Mathf.Cos (Mathf.Deg2Rad * (Mathf.Sin (Mathf.Deg2Rad * (stepTimer [RIGHT_ARM] - i * 15)) * rightArmIntensity + rightArmOffset))) * i * 10;
			rightArm [i].yOffset = headObject.transform.localPosition.y - 20 + (Mathf.Sin (Mathf.Deg2Rad * (Mathf.Sin (Mathf.Deg2Rad * (stepTimer [RIGHT_ARM] - i * 15)) * rightArmIntensity + rightArmOffset))) * i * -10;
			rightArm [i].angle = Mathf.Sin (Mathf.Deg2Rad * (stepTimer [RIGHT_ARM] - (i + 1) * 20)) * (-rightArmIntensity - i * 4) - rightArmOffset + 90;
		}
	}

	void InteractWithObjects(){
		// DAMAGED starts a two-unit flash, KILLED switches to always-active mode, FROZEN hands
		// control to State_Frozen.
		switch (DamageCheck ()) {
		case DAMAGED:
			flashTime = 2;
			break;
		case KILLED:
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			break;
		case FROZEN:
			state = State_Frozen;
			break;
		}
		// Above 5 invincibility it flashes one unit in every four: 8.5 wraps to 0.5 and flashes,
		// 9.5 wraps to 1.5 and does not.
		if (invincibility > 5) {
			if (Mathf.Repeat (invincibility, 4) < 1) {
				flashTime = 2;
			}
		}
	}

	void ShaderUpdate(){
		if (this != null) {
			if (flashTime > 0 && parts.Length > 0) {
				flashTime -= FPStage.deltaTime;
				// The flag swaps materials once on entry and once on exit rather than every frame;
				// an empty parts array skips both.
				if (!flashing) {
					for (int i = 0; i < parts.Length; i++) {
						parts [i].material = FPResources.material [FPResources.MATERIAL_LOWFLASH];
					}
					flashing = true;
				}
			} else if (flashing && parts.Length > 0) {
				for (int i = 0; i < parts.Length; i++) {
					parts [i].material = FPResources.material [FPResources.MATERIAL_DEFAULT];
				}
				flashing = false;
			}
		}
	}

	void State_Default () {
		if (FPStage.ConfirmClassWithPoolTypeID (typeof(FPPlayer), FPPlayer.classID)) {
			FPBaseObject tempObject = null;
			while(FPStage.ForEach (FPPlayer.classID, ref tempObject)) {
				FPPlayer player = (FPPlayer)tempObject;
				if (FPCollision.CheckOOBB (this, hbBlock, tempObject, (player).hbTouch, false, false, false)) {
					// Only a player touching hbBlock while moving down and below position.y +
					// hbBlock.bottom is caught.
					if (player.velocity.y < 0 && player.position.y < position.y + hbBlock.bottom) {
						// The player hangs from this object with both edges set and rotations
						// cleared, and this switches to State_Ride and stays active.
						player.onGround = false;
						player.jumpAbilityFlag = false;
						player.boostCount = 0; //reset boost count
						player.Action_StopSound ();
						player.state = player.State_Hanging;
						player.targetGimmick = this;
						player.hangingLeftEdge = true;
						player.hangingRightEdge = true;
						player.angle = 0;
						player.groundAngle = 0;
						if (player.childAnimator != null) {
							player.childSprite.angle = 0;
						}
						targetPlayer = player;
						state = State_Ride;
						activationMode = FPActivationMode.ALWAYS_ACTIVE;
					}
				}
			}
		}
		// Home is a 40-unit box around start; with returnToStart off it counts as home anywhere.
		bool inStart = false;
		if (position.x > start.x - 40 && position.x < start.x + 40 && position.y > start.y - 40 && position.y < start.y + 40) {
			inStart = true;
		} else if (!returnToStart) {
			inStart = true;
		}
		if (!inStart) {
			flameAnimator.Play ("PanguFlame");
			if (dialog != null) {
				dialog.canTalk = false;
			}
			onGround = false;
			bool right = false;
			bool left = false;
			bool up = false;
			bool down = false;
			// Flags give where the body is relative to start, so right means it must move left and
			// down means it sits above start.
			if (position.x > start.x) {
				right = true;
			}
			if (position.x < start.x) {
				left = true;
			}
			if (position.y > start.y) {
				down = true;
			}
			if (position.y < start.y) {
				up = true;
			}
			float flameAngle = 0;
			if (up) {
				flameAngle += 45;
			}
			if (down) {
				flameAngle -= 45;
			}
			flameObject.transform.localRotation = Quaternion.Euler (0, 0, flameAngle);
			// Accelerates 0.1 per deltaTime unit toward start up to 4; past the cap or once level
			// with start it brakes, and Max/Min stop braking at zero: 0.05 minus 0.1 clamps to 0.
			if (left && velocity.x < 4) {
				velocity.x += 0.1f * FPStage.deltaTime;
				direction = FPDirection.FACING_RIGHT;
			} else if (right && velocity.x > -4) {
				velocity.x -= 0.1f * FPStage.deltaTime;
				direction = FPDirection.FACING_LEFT;
			} else if (velocity.x > 0) {
				velocity.x = Mathf.Max (0, velocity.x - 0.1f * FPStage.deltaTime);
			} else if (velocity.x < 0) {
				velocity.x = Mathf.Min (0, velocity.x + 0.1f * FPStage.deltaTime);
			}
			if (up && velocity.y < 4) {
				velocity.y += 0.1f * FPStage.deltaTime;
			} else if (down && velocity.y > -4) {
				velocity.y -= 0.1f * FPStage.deltaTime;
			} else if (velocity.y > 0) {
				velocity.y = Mathf.Max (0, velocity.y - 0.1f * FPStage.deltaTime);
			} else if (velocity.y < 0) {
				velocity.y = Mathf.Min (0, velocity.y + 0.1f * FPStage.deltaTime);
			}
			Process360Movement ();
		} else {
			flameAnimator.Play ("PanguFlameStop");
			if (dialog != null) {
				dialog.canTalk = true;
			}
			// It coasts to a stop before turning to face a talking dialog.
			if (velocity.x != 0 || velocity.y != 0) {
				if (velocity.x > 0) {
					velocity.x = Mathf.Max (0, velocity.x - 0.1f * FPStage.deltaTime);
				} else if (velocity.x < 0) {
					velocity.x = Mathf.Min (0, velocity.x + 0.1f * FPStage.deltaTime);
				}
				if (velocity.y > 0) {
					velocity.y = Mathf.Max (0, velocity.y - 0.1f * FPStage.deltaTime);
				} else if (velocity.y < 0) {
					velocity.y = Mathf.Min (0, velocity.y + 0.1f * FPStage.deltaTime);
				}
				Process360Movement ();
			} else {
				if (dialog != null && dialog.state == dialog.State_Talk) {
					direction = dialog.direction;
				}
			}
		}
		// scale.x stays 1 so only the head mirrors to show facing.
		scale.x = 1;
		if (direction == FPDirection.FACING_LEFT) {
			headObject.transform.localScale = new Vector3 (-1, 1, 1);
		} else {
			headObject.transform.localScale = new Vector3 (1, 1, 1);
		}
	}

	void State_Ride(){
		if (dialog != null) {
			dialog.canTalk = false;
		}
		if (targetPlayer.input.right || targetPlayer.input.left || targetPlayer.input.up || targetPlayer.input.down) {
			flameAnimator.Play ("PanguFlame");
		} else {
			flameAnimator.Play ("PanguFlameStop");
		}	
		// Holding up and down together leaves the flame at 0.
		float flameAngle = 0;
		if (targetPlayer.input.up) {
			flameAngle += 45;
		}
		if (targetPlayer.input.down) {
			flameAngle -= 45;
		}
		flameObject.transform.localRotation = Quaternion.Euler (0, 0, flameAngle);
		// Grounded steering changes groundVel, airborne steering velocity.x, with the same rate,
		// cap of 4 and clamped braking as State_Default.
		if (onGround) {
			if (targetPlayer.input.right && groundVel < 4) {
				groundVel += 0.1f * FPStage.deltaTime;
			} else if (targetPlayer.input.left && groundVel > -4) {
				groundVel -= 0.1f * FPStage.deltaTime;
			} else if (groundVel > 0) {
				groundVel = Mathf.Max (0, groundVel - 0.1f * FPStage.deltaTime);
			} else if (groundVel < 0) {
				groundVel = Mathf.Min (0, groundVel + 0.1f * FPStage.deltaTime);
			}
		} else {
			if (targetPlayer.input.right && velocity.x < 4) {
				velocity.x += 0.1f * FPStage.deltaTime;
			} else if (targetPlayer.input.left && velocity.x > -4) {
				velocity.x -= 0.1f * FPStage.deltaTime;
			} else if (velocity.x > 0) {
				velocity.x = Mathf.Max (0, velocity.x - 0.1f * FPStage.deltaTime);
			} else if (velocity.x < 0) {
				velocity.x = Mathf.Min (0, velocity.x + 0.1f * FPStage.deltaTime);
			}
		}
		// Up lifts off the ground before adding upward speed.
		if (targetPlayer.input.up && velocity.y < 4) {
			onGround = false;
			velocity.y += 0.1f * FPStage.deltaTime;
		} else if (targetPlayer.input.down && velocity.y > -4) {
			velocity.y -= 0.1f * FPStage.deltaTime;
		} else if (velocity.y > 0) {
			velocity.y = Mathf.Max (0, velocity.y - 0.1f * FPStage.deltaTime);
		} else if (velocity.y < 0) {
			velocity.y = Mathf.Min (0, velocity.y + 0.1f * FPStage.deltaTime);
		}
		Process360Movement ();
		// The rider sits 40 units opposite the body's angle, raised by the head's height: at angle
		// 0 the offset is (0, head.y - 40).
		float xOffset = Mathf.Sin (Mathf.Deg2Rad * angle) * (-40);
		float yOffset = Mathf.Cos (Mathf.Deg2Rad * angle) * (-40) + headObject.transform.localPosition.y;
		targetPlayer.gimmickOffset = new Vector2 (xOffset, yOffset);
		targetPlayer.angle = angle;
		direction = targetPlayer.direction;
		scale.x = 1;
		if (direction == FPDirection.FACING_LEFT) {
			headObject.transform.localScale = new Vector3 (-1, 1, 1);
		} else {
			headObject.transform.localScale = new Vector3 (1, 1, 1);
		}
		// When the rider leaves State_Hanging the reference is dropped and activation returns to
		// XY_RANGE.
		if (targetPlayer.state != targetPlayer.State_Hanging) {
			targetPlayer = null;
			state = State_Default;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	public void State_Boss () {
		flameAnimator.Play ("PanguFlameStop");
		scale.x = 1;
		if (direction == FPDirection.FACING_LEFT) {
			headObject.transform.localScale = new Vector3 (-1, 1, 1);
		} else {
			headObject.transform.localScale = new Vector3 (1, 1, 1);
		}
		cannotBeFrozen = false;
		InteractWithObjects ();
		ShaderUpdate ();
	}
		
	public void State_Frozen () {
		// Ice sprites are cloned once per freeze, 32 units up, the back at sorting order 0 and the
		// front at 5.
		if (!frozen && freezeTimer > 0) {
			iceBlockBack = Instantiate (FPResources.childSprite [FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 32;
			iceBlockBack.GetComponent<SpriteRenderer> ().sortingOrder = 0;
			iceBlock = Instantiate (FPResources.childSprite [FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 32;
			iceBlock.GetComponent<SpriteRenderer> ().sortingOrder = 5;
			frozen = true;
		}
		// After 60 units the ice goes, the timer resets and control returns to State_Boss; damage
		// checks keep running while frozen.
		if (defrostTimer < 60) {
			defrostTimer += FPStage.deltaTime;
		} else {
			defrostTimer = 0;
			DestroyIceBlock ();
			frozen = false;
			state = State_Boss;
		}
		InteractWithObjects ();
	}
}
