/*
 * A ball waits hidden until a player enters a fixed rectangular detection zone, then rolls along
 * terrain, smashing breakables it touches, and can swing once around a wire before rolling on and
 * despawning. Control runs through the state delegate: Start sets State_Default, which switches to
 * State_Rolling on detection, or at once when detectionRange.y is zero. State_Rolling switches to
 * State_Wire past endX if the wire is enabled and unused, and State_Wire returns to State_Rolling
 * after one full turn. The zone edges are computed once in Start, so moving the object later does
 * not move the zone.
 */
using UnityEngine;

public class ProtoPincerBall : FPBase360 {
	/// <summary>
	/// Shared by all instances; set from FPStage.RegisterObjectType in Start and put back to -1 by
	/// ResetStaticVars.
	/// </summary>
	public static int classID = -1;

	public FPObjectState state;

	[Header("Ball Settings")]
	public Transform	childSprite;
	public FPHitBox		hbTouch;
	/// <summary>
	/// Half-extents of the detection box around the position plus detectionOffset; a y of zero
	/// skips detection entirely.
	/// </summary>
	public Vector2		detectionRange;
	public Vector2		detectionOffset;
	public Vector2		startVelocity;
	/// <summary>
	/// World x beyond which the ball either starts the wire swing or begins its despawn countdown.
	/// </summary>
	public float		endX;
	public AudioClip	sfxRolling;

	[Header("Wire Settings")]
	public bool		enableWire;
	/// <summary>
	/// Holds prefabs until the wire starts, when each entry is replaced in place by its clone, so
	/// later Destroy calls act on the clones.
	/// </summary>
	public GameObject[]	wireSegment;

	[Header("Interactions Settings")]
	public FPBaseObject[] activateOnDetection;

	private float edgeLeft;
	private float edgeRight;
	private float edgeTop;
	private float edgeBottom;

	public bool hideOnStart = true;
	private bool isSpriteHidden;

	private SpriteRenderer sprite;

	private bool readyToDestroy;
	private float destroyTimer;

	[HideInInspector]
	public float hitStun;

	private float childAngle;

	private Vector2 wireAnchorPoint;
	private float wireAngle;

	private bool wirePassed;

	/// <summary>
	/// Draws hbTouch in green when visible, and the detection box in white, centred on position
	/// plus detectionOffset with size twice detectionRange.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 v1 = Vector3.zero;
		Vector3 v2 = Vector3.zero;

		if (hbTouch.visible) {
			Gizmos.color = new Color(0, 1, 0, 1.0f);

			v1.x = transform.position.x + hbTouch.left;
			v2.x = transform.position.x + hbTouch.right;

			//top line
			v1.y = transform.position.y + hbTouch.top;
			v2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (v1, v2);

			//bottom line
			v1.x = transform.position.x + hbTouch.left;
			v2.x = transform.position.x + hbTouch.right;
			v1.y = transform.position.y + hbTouch.bottom;
			v2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (v1, v2);

			//left line
			v1.x = transform.position.x + hbTouch.left;
			v2.x = transform.position.x + hbTouch.left;
			v1.y = transform.position.y + hbTouch.top;
			v2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (v1, v2);

			//right line
			v1.x = transform.position.x + hbTouch.right;
			v2.x = transform.position.x + hbTouch.right;
			v1.y = transform.position.y + hbTouch.top;
			v2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (v1, v2);
		}
		Gizmos.color = new Color(1, 1, 1, 1.0f);

		Vector3 center = Vector3.zero;
		Vector3 size = Vector3.zero;
		
		size.z =  1.0f;
		
		size.y = detectionRange.y * 2.0f;
		size.x = detectionRange.x * 2.0f;
		
		center.y = transform.position.y + detectionOffset.y;
		center.x = transform.position.x + detectionOffset.x;
		
		Gizmos.DrawWireCube (center, size);
	}

	void Start () {
		// Example: position x 100, range x 50, offset x 20 gives edgeLeft 70 and edgeRight 170; a
		// player must be strictly inside.
		edgeLeft = transform.position.x - detectionRange.x + detectionOffset.x;
		edgeRight = transform.position.x + detectionRange.x + detectionOffset.x;
		edgeBottom = transform.position.y - detectionRange.y + detectionOffset.y;
		edgeTop = transform.position.y + detectionRange.y + detectionOffset.y;

		if (childSprite != null) {
			sprite = childSprite.GetComponent<SpriteRenderer> ();

			if (hideOnStart) {
				sprite.enabled = false;
				isSpriteHidden = true;
			}
		}

		destroyTimer = 120.0f;

		state = State_Default;

		base.Start ();

		classID = FPStage.RegisterObjectType (this, GetType ());
		objectID = classID;
	}

	public override void ResetStaticVars () {
		base.ResetStaticVars ();

		classID = -1;
	}
	
	void Update () {
		// Players are looked up through FPStage.ForEach, so nothing runs until the stage reports
		// objects registered.
		if (!FPStage.objectsRegistered) {
			return;
		}

		if (state != null) {
			state ();
		}
	}

	void State_Default () {
		// Zero detection height means no zone is needed and the ball launches on its first frame.
		if (detectionRange.y == 0) {
			if (isSpriteHidden) {
				isSpriteHidden = false;
				
				if (sprite != null) {
					sprite.enabled = true;
				}
			}

			activationMode = FPActivationMode.ALWAYS_ACTIVE;

			if (activateOnDetection != null) {
				for (int a = 0; a < activateOnDetection.Length; a++) {
					if (activateOnDetection [a].activationMode != FPActivationMode.XY_RANGE && activateOnDetection [a].activationMode != FPActivationMode.SKIP) {
						activateOnDetection [a].activationMode = FPActivationMode.ALWAYS_ACTIVE;
					}
				}
			}

			state = State_Rolling;
			velocity = startVelocity;
			onGround = false;
			FPAudio.PlaySfx (sfxRolling);
		} else {
		FPBaseObject obj = null;
		obj = null;
		while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj;
			
			if (player.position.x > edgeLeft && player.position.x < edgeRight && player.position.y > edgeBottom && player.position.y < edgeTop) {
					if (isSpriteHidden) {
						isSpriteHidden = false;
						
						if (sprite != null) {
							sprite.enabled = true;
						}
					}

					activationMode = FPActivationMode.ALWAYS_ACTIVE;

					if (activateOnDetection != null) {
						for (int a = 0; a < activateOnDetection.Length; a++) {
							if (activateOnDetection [a].activationMode != FPActivationMode.XY_RANGE && activateOnDetection [a].activationMode != FPActivationMode.SKIP) {
								activateOnDetection [a].activationMode = FPActivationMode.ALWAYS_ACTIVE;
							}
						}
					}

					state = State_Rolling;
					velocity = startVelocity;
					onGround = false;
					FPAudio.PlaySfx (sfxRolling);

					// Pairs with the break so the stage's ForEach iteration is ended before
					// leaving the loop.
					FPStage.ForEachBreak ();
					break;
				}
			}
		}
	}

	void State_Rolling () {
		if (hitStun <= 0) {
			if (onGround) {
				// On the ground, speed is forced back to startVelocity.x every frame, so slopes do
				// not change it.
				groundVel = startVelocity.x;
				velocity.y = 0.0f;
			} else {
				// In the air, gravity is applied by hand at 0.375 per unit of deltaTime.
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y -= 0.375f * FPStage.deltaTime;
			}

			FPBaseObject obj = null;

			obj = null;
			while (FPStage.ForEach (FPBreakable.classID, ref obj)) {
				FPBreakable breakable = (FPBreakable)obj;
				
				if (FPCollision.CheckOOBB (this, hbTouch, obj, breakable.hbSolid, false, false, false)) {
					// The spark sits two thirds of the way from ball to breakable, plus up to 10
					// jitter: ball x 0, breakable x 30 gives (60+0)/3 = 20.
					FPStage.CreateStageObject (HitSpark.classID, (breakable.position.x * 2 + position.x) * (1.0f / 3.0f) + Random.Range (-10.0f, 10.0f), (breakable.position.y * 2 + position.y) * (1.0f / 3.0f) + Random.Range (-10.0f, 10.0f));
					
					breakable.Hit ();
					
					FPStage.ForEachCurrentStackRewind ();
					hitStun = 4.0f;
				}
			}

            // Rechecked because a hit this frame sets hitStun, which skips movement and spin for
            // that frame.
            if (hitStun <= 0) {
				Process360Movement ();

				if (onGround) {
					// Sprite spin is twice the speed and negative for rightward travel; only
					// values below zero are wrapped back into range.
					childAngle -= (groundVel * 2) * FPStage.deltaTime;
				} else {
					childAngle -= (velocity.x * 2) * FPStage.deltaTime;
				}
				
				if (childAngle < 0) {
					childAngle += 360.0f;
				}

				angle = groundAngle;

				if (childSprite != null) {
					childSprite.localRotation = Quaternion.Euler (0, 0, childAngle);
				}
			}

			if (position.x > endX) {
				if (enableWire && !wirePassed) {
					for (int s = 0; s < wireSegment.Length; s++) {
						wireSegment [s] = Instantiate (wireSegment [s]);
					}

					// The anchor is 160 above the ball at endX, and angle 270 puts the ball
					// straight below it at radius 160, so the swing starts with no jump.
					wireAnchorPoint = new Vector2 (endX, position.y + 160.0f);
					wireAngle = 270.0f;
					state = State_Wire;
				} else {
					collisionLayer = 1 << 9;

					obj = null;

					// Starts true and is ANDed with each player's distance test, so any player
					// within 640 horizontally and 360 vertically clears it; with no players it
					// stays true.
					readyToDestroy = true;
					
					while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
						if (!readyToDestroy) {
							FPStage.ForEachBreak ();
							break;
						}

						FPPlayer player = (FPPlayer)obj;
						
						readyToDestroy &= Mathf.Abs (position.x - player.position.x) > 640.0f || Mathf.Abs (position.y - player.position.y) > 360.0f;
					}

					if (readyToDestroy) {
						destroyTimer -= FPStage.deltaTime;
					} else {
						// A nearby player restarts the full countdown.
						destroyTimer = 120f;
					}
					
					if (destroyTimer <= 0) {
						Destroy (gameObject);
					}
				}
			}
		} else {
			hitStun -= FPStage.deltaTime;
		}
	}

	void State_Wire () {
		// Places the ball on a circle of radius 160 around the anchor.
		position.x = wireAnchorPoint.x + Mathf.Cos (Mathf.Deg2Rad * wireAngle) * 160.0f;
		position.y = wireAnchorPoint.y + Mathf.Sin (Mathf.Deg2Rad * wireAngle) * 160.0f;
		
		for (int i = 0; i < wireSegment.Length; i++) {
			float x, y, z;
			float segmentCount = wireSegment.Length;
			// Segment i sits at fraction i/n from ball toward anchor: with 4 segments at 0, 0.25,
			// 0.5 and 0.75, so the first is on the ball and none reaches the anchor.
			x = position.x * (1.0f - (i / segmentCount)) + (wireAnchorPoint.x * i / segmentCount);
			y = position.y * (1.0f - (i / segmentCount)) + (wireAnchorPoint.y * i / segmentCount);
			z = 0;
			
			wireSegment[i].transform.position = new Vector3 (x, y, z);
		}
		
		// Unlike rolling, the spin here uses velocity.x without doubling.
		childAngle -= velocity.x * FPStage.deltaTime;

		if (childAngle < 0) {
			childAngle += 360.0f;
		}
		
		if (childSprite != null) {
			childSprite.localRotation = Quaternion.Euler (0, 0, childAngle);
		}
		
		// Angle advances by 5 minus 3·sin per deltaTime: 8 at the bottom (270), 2 at the top (90),
		// so the swing is fastest at its low point.
		wireAngle += Mathf.Sin (Mathf.Deg2Rad * wireAngle) * -3.0f * FPStage.deltaTime + (5 * FPStage.deltaTime);
		// One full turn ends the swing; wirePassed sends the next pass beyond endX to the despawn
		// branch instead.
		if (wireAngle >= 270.0f + 360.0f) {
			for (int s = 0; s < wireSegment.Length; s++) {
				Destroy (wireSegment [s].gameObject);
			}
			wirePassed = true;
			state = State_Rolling;
		}
	}
}
