/*
 * Moves a platform around a fixed pivot along a line, an ellipse, a pendulum arc, an eased line or
 * a vertical bounce, carries players riding it, and can act as solid terrain. Each Update first
 * advances platformAngle from the global stage timer, from a wrapping local timer, or from a
 * weight timer driven by riders. It then turns that angle into an offset from pivotPos, clamps the
 * result to the offset limits, and applies the frame's displacement to riders. Riding sets
 * playerWeight, which weight-activated and bounce platforms read on the following frame.
 * OnDrawGizmos previews the path in the editor, and SetPivot or a water surface can move the pivot
 * at runtime.
 */
using UnityEngine;

public class FPMovingPlatform : FPBaseObject {
	public static int classID = -1;
	
	//Platform types
	[Header("Platform Movement Settings")]
	public FPPlatformTypes platformType = FPPlatformTypes.LINEAR;
	public float amplitudeX = 0;							//How much this object moves on the X axis.
	public float amplitudeY = 0;							//How much this object moves on the Y axis.
	public float platformSpeed = 1;							//How fast this object moves.
	/// <summary>
	/// Added to platformAngle in every timer mode, so platforms sharing the global timer can run at
	/// different phases. For example, 180 starts a LINEAR platform at the opposite end.
	/// </summary>
	public float angleOffset = 0;
	public bool weightActivated = false;					//Does The platform move down when the player is standing on it?
	public float weightDelay = 2;							//How long must the player be standing on it for the platforms' movement to update.
	public float bounceSpeed = 0;							//How fast the platform moves when the player bounces on it.
	public float bounceGravity = -0.0625f;					//How fast the platform returns to its original position.
	public bool globalSync = true;							//Whether or not this platform synchronizes its movement with a set timer.

	[Header("Platform Constraints")]
	//How far offset from the platform's start position the platform can go.
	//If a value is set to the 9999/-9999 range, the offset is determined by the amplitude.
	public float maxYOffset = 9999f;
	public float minYOffset = -9999f;
	public float maxXOffset = 9999f;
	public float minXOffset = -9999f;

	//Extra info
	public AudioClip sfxWeight;
	
	//Property info
	//You shouldn't ever touch this
	[HideInInspector] public float platformAngle = 0;			//The platform angle the platform should go towards.
	
	/// <summary>
	/// Set in Start. When it is null, the riding and collision pass in Update is skipped.
	/// </summary>
	private Collider2D colliderPlatform;
	private Vector2 playerVelocity;
	/// <summary>
	/// Started when a player boards. playerWeight can only be cleared after this has run down to
	/// zero.
	/// </summary>
	private float weightTimer = 0;
	/// <summary>
	/// The weight-activated angle source, kept between 0 and 180. It counts down while ridden, up
	/// otherwise, and starts at 180 from Start.
	/// </summary>
	[HideInInspector] public float genericTimer = 0;
	[HideInInspector] public bool playerWeight = false;
	
	
	//Extra properties
	private Vector2 pivotPos;
	/// <summary>
	/// Set in Start, so gizmos are drawn around the stored pivot once play begins and around the
	/// current transform before that.
	/// </summary>
	private bool pivotReceived;
	FPHitBox hbSolid;
	private float localTimer = 0;
	/// <summary>
	/// Freezes the angle update and skips the riding pass for one Update, then clears itself at the
	/// end of that frame.
	/// </summary>
	public bool paused = false;
	/// <summary>
	/// When set, the pivot is raised to this transform's height whenever it lies below it.
	/// </summary>
	public Transform waterFloat;
	FPBarTrigger bar;

	void OnDrawGizmos()
	{
		if(gameObject.GetComponent<SpriteRenderer>() == null) return;

		Gizmos.color = new Color(1f, 1f, 1f, 0.75f);
		Vector3 from, to;
		float angle;
		Sprite objSprite = gameObject.GetComponent<SpriteRenderer>().sprite;
		Vector3 pivot;

		if(pivotReceived)
			pivot = pivotPos;
		else
			pivot = transform.position;

		// Previews use the same shapes as Update, with sprite-sized boxes at key points of the
		// path.
		switch(platformType) {
			case FPPlatformTypes.LINEAR:
			case FPPlatformTypes.LINEAR_HARD:
				
				from.z = 0;
				to.z = 0;
				from.x = pivot.x - amplitudeX;
				from.y = pivot.y - amplitudeY;
				to.x = pivot.x + amplitudeX;
				to.y = pivot.y + amplitudeY;
				Gizmos.DrawLine(from, to);
				if(objSprite != null) {
					Gizmos.DrawWireCube(from, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
					Gizmos.DrawWireCube(to, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
				}

				break;
			case FPPlatformTypes.CIRCULAR:
				
				angle = 0f;
				from.z = 0;
				to.x = 0;
				to.y = 0;
				to.z = 0;

				// CIRCULAR draws 16 segments of 22.5 degrees, a full ellipse, with a box after
				// every fourth segment at 90, 180, 270 and 360 degrees.
				for(int i=0;i<4;i++) {
					for(int j=0;j<4;j++) {
						from.x = Mathf.Cos(angle * FPStage.radians) * amplitudeX + pivot.x;
						from.y = Mathf.Sin(angle * FPStage.radians) * amplitudeY + pivot.y;

						angle += 22.5f;
						to.x = Mathf.Cos(angle * FPStage.radians) * amplitudeX + pivot.x;
						to.y = Mathf.Sin(angle * FPStage.radians) * amplitudeY + pivot.y;
						Gizmos.DrawLine(from, to);
					}
					if(objSprite != null)
						Gizmos.DrawWireCube(to, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
				}
				break;
			
			case FPPlatformTypes.PENDULUM:
				angle = 180f;
				from.z = 0;
				to.x = 0;
				to.y = 0;
				to.z = 0;

				from.x = Mathf.Cos(angle * FPStage.radians) * amplitudeX + pivot.x;
				from.y = Mathf.Sin(angle * FPStage.radians) * amplitudeY + pivot.y;
				if(objSprite != null)
					Gizmos.DrawWireCube(from, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));

				// PENDULUM draws 8 segments from 180 to 360 degrees, the lower half of the
				// ellipse, with boxes at 180, 270 and 360.
				for(int i=0;i<2;i++) {
					for(int j=0;j<4;j++) {
						from.x = Mathf.Cos(angle * FPStage.radians) * amplitudeX + pivot.x;
						from.y = Mathf.Sin(angle * FPStage.radians) * amplitudeY + pivot.y;
						
						angle += 22.5f;
						to.x = Mathf.Cos(angle * FPStage.radians) * amplitudeX + pivot.x;
						to.y = Mathf.Sin(angle * FPStage.radians) * amplitudeY + pivot.y;
						Gizmos.DrawLine(from, to);
					}
					if(objSprite != null)
						Gizmos.DrawWireCube(to, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
				}
				break;

			case FPPlatformTypes.BOUNCE:
				from.z = 0;
				to.z = 0;

				// The peak sums the rise per step until the speed runs out. bounceSpeed 1 with
				// gravity -0.0625 adds 1 + 0.9375 + ... + 0.0625 = 8.5.
				float peakHeight = 0;
				float riseSpeed = bounceSpeed;
				// A gravity of zero or more would never bring riseSpeed down to zero, so the loop is
				// skipped.
				if(bounceGravity < 0)
					while(riseSpeed > 0) {
						peakHeight += riseSpeed;
						riseSpeed += bounceGravity;
					}
				
				from.x = pivot.x;
				from.y = pivot.y;
				to.x = pivot.x;
				to.y = pivot.y + peakHeight;
				Gizmos.DrawLine(from, to);
				if(objSprite != null) {
					Gizmos.DrawWireCube(from, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
					Gizmos.DrawWireCube(to, new Vector3(objSprite.rect.width, objSprite.rect.height, 0f));
				}
				break;
		}
	}

	// Use this for initialization
	void Start () {
		// The starting transform position becomes the pivot that every path and limit is measured
		// from.
		pivotPos.x = transform.position.x;
		pivotPos.y = transform.position.y;
		pivotReceived = true;

		colliderPlatform = gameObject.GetComponent<Collider2D>();
		bar = gameObject.GetComponentInChildren<FPBarTrigger>();
		
		// Only solid-terrain platforms with a BoxCollider2D get a solid hitbox, sized to match the
		// collider.
		if(tag == "Terrain Solid") {
			BoxCollider2D mainCollider = gameObject.GetComponent<BoxCollider2D>();
			if(mainCollider != null) {
				hbSolid.top = mainCollider.size.y * 0.5f + mainCollider.offset.y;
				hbSolid.bottom = mainCollider.size.y * -0.5f + mainCollider.offset.y;
				hbSolid.right = mainCollider.size.x * 0.5f + mainCollider.offset.x;
				hbSolid.left = mainCollider.size.x * -0.5f + mainCollider.offset.x;
				hbSolid.enabled = true;
			}
		}

		// Weight-activated platforms start at the top of their timer, which is angle 180 +
		// angleOffset.
		if(weightActivated)
			genericTimer = 180f;
		
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0); objectID = classID;
	}

	public override void ResetStaticVars() {
		base.ResetStaticVars();
		classID = -1;
	}
	
	// Update is called once per frame
	void Update () {
		// Holds the position before this frame's move. It later becomes the displacement applied
		// to riders.
		Vector2 prevPos = position;

		if(paused == false) {
			// With globalSync, platforms with the same speed and offset stay in step with
			// FPStage.platformTimer. Otherwise localTimer wraps within 0 to 360, so 359 plus 2
			// becomes 1.
			if(!weightActivated && (platformType != FPPlatformTypes.BOUNCE)) {
				if(globalSync)
					platformAngle = FPStage.platformTimer * platformSpeed + angleOffset;
				else {
					localTimer += platformSpeed * FPStage.deltaTime;
					if(localTimer >= 360f) localTimer -= 360f;
					else if(localTimer < 0) localTimer += 360f;
					platformAngle = localTimer + angleOffset;
				}
			}
			else if(platformType == FPPlatformTypes.BOUNCE) {
				// BOUNCE changes velocity only at its limits. At the floor or ceiling it
				// relaunches at bounceSpeed while ridden and stops otherwise. In between, only
				// bounceGravity acts on it.
				if(position.y <= pivotPos.y + minYOffset || position.y >= pivotPos.y + maxYOffset) {
					if(playerWeight)
						velocity.y = bounceSpeed;
					else
						velocity.y = 0f;
				}
			}
			else if(playerWeight) {
				// Ridden weight platforms lower genericTimer toward 0 at platformSpeed, and free
				// ones raise it back toward 180.
				genericTimer = Mathf.Max(genericTimer -= platformSpeed * FPStage.deltaTime, 0f);
				platformAngle = genericTimer + angleOffset; 
			}
			else {
				genericTimer = Mathf.Min(genericTimer += platformSpeed * FPStage.deltaTime, 180f);
				platformAngle = genericTimer + angleOffset;
			}
		}

		if(waterFloat != null) {
			if(pivotPos.y < waterFloat.transform.position.y) {
				pivotPos.y = waterFloat.transform.position.y;
			}
		}
		switch(platformType) {
			case FPPlatformTypes.LINEAR:
				// LINEAR moves along the amplitude vector by the sine of the angle, floored to
				// whole units and rotated by the object's rotation. For example, amplitudeX 64 at
				// angle 30 gives 32.
				Vector2 pos = new Vector2(Mathf.Floor(Mathf.Sin(platformAngle * FPStage.radians) * amplitudeX), Mathf.Floor(Mathf.Sin(platformAngle * FPStage.radians) * amplitudeY));

				pos = transform.rotation * pos;
				
				position.x = pos.x;
				position.x += pivotPos.x;
				position.y = pos.y;
				position.y += pivotPos.y;
				break;
			case FPPlatformTypes.CIRCULAR:
				// CIRCULAR traces an ellipse, using cosine on X and sine on Y.
				position.x = Mathf.Floor(Mathf.Cos(platformAngle * FPStage.radians) * amplitudeX);
				position.x += pivotPos.x;
				position.y = Mathf.Floor(Mathf.Sin(platformAngle * FPStage.radians) * amplitudeY);
				position.y += pivotPos.y;
				break;
			case FPPlatformTypes.PENDULUM: {
				// sinAngle swings between -90 and 90 degrees. At 0 the platform hangs amplitudeY
				// below the pivot, and near ±90 it is amplitudeX to either side.
				float sinAngle = Mathf.Sin(platformAngle * FPStage.radians) * 90f;
				position.x = Mathf.Floor(Mathf.Sin(sinAngle * FPStage.radians) * amplitudeX);
				position.x += pivotPos.x;
				position.y = Mathf.Floor(Mathf.Cos(sinAngle * FPStage.radians) * -amplitudeY);
				position.y += pivotPos.y;
				break;
			}
			case FPPlatformTypes.LINEAR_HARD:
				position.x = Mathf.Floor(FPStage.LinearCos((platformAngle + 90f) * FPStage.radians) * amplitudeX);
				position.x += pivotPos.x;
				position.y = Mathf.Floor(FPStage.LinearCos((platformAngle + 90f) * FPStage.radians) * amplitudeY);
				position.y += pivotPos.y;
				break;
			case FPPlatformTypes.BOUNCE:
				// Velocity is applied to y before gravity updates it, and both steps are scaled by
				// deltaTime.
				position.y += velocity.y * FPStage.deltaTime;
				velocity.y += bounceGravity * FPStage.deltaTime;
				break;
		}
		
		if(weightTimer > 0) weightTimer -= FPStage.deltaTime;
		
		// The clamps apply after every path type, so the default ±9999 limits leave a path
		// unchanged.
		position.x = Mathf.Max(pivotPos.x + minXOffset, Mathf.Min(position.x, pivotPos.x + maxXOffset));
		position.y = Mathf.Max(pivotPos.y + minYOffset, Mathf.Min(position.y, pivotPos.y + maxYOffset));
		
		// prevPos now holds old minus new position. Riders are moved by subtracting it and receive
		// half the movement as platformVelocity.
		prevPos.x -= position.x;
		prevPos.y -= position.y;
		if(paused == false && colliderPlatform != null && FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID)) {
			FPBaseObject targetPlayer = null;
			while(FPStage.ForEach(FPPlayer.classID, ref targetPlayer)) {
				FPPlayer targetPlayerScript = (FPPlayer)targetPlayer;
				// A player rides when grounded on this collider, or when attached to the child
				// FPBarTrigger through targetGimmick.
				bool isRiding = false;
				if(targetPlayerScript.colliderGround == colliderPlatform && targetPlayerScript.onGround == true)
					isRiding = true;
				
				if(bar != null && targetPlayerScript.targetGimmick == bar)
					isRiding = true;

				if(isRiding) {
					targetPlayerScript.position.x -= prevPos.x;
					targetPlayerScript.position.y -= prevPos.y;
					targetPlayerScript.platformVelocity = prevPos * -0.5f;
					// Boarding sets playerWeight, restarts weightTimer and plays sfxWeight once.
					// The weight stays until a player is found not riding after the timer has run
					// out.
					if(playerWeight == false) {
						playerWeight = true;
						weightTimer = weightDelay;
						FPAudio.PlaySfx(sfxWeight);
					}
				}
				else if(playerWeight && weightTimer <= 0) {
					playerWeight = false;
					weightTimer = weightDelay;
				}
				
				if(tag == "Terrain Solid" && targetPlayerScript.state != targetPlayerScript.State_KO) {
					bool onTopCollision = targetPlayerScript.state != targetPlayerScript.State_Lilac_DragonBoostPt2;

					// Unlike the push block, alwaysPush is always true here and a top landing sets
					// groundAngle to 0.
					switch(FPCollision.SolidAABB(this, hbSolid, targetPlayer, targetPlayerScript.hbTouch, true, onTopCollision, false)) {
						case FPCollision.SIDE_TOP:
							if(onTopCollision && targetPlayerScript.velocity.y <= 0) {
								targetPlayerScript.onGround = true;
								targetPlayerScript.groundAngle = 0;
								targetPlayerScript.mustRotate = true;
								targetPlayerScript.velocity.y = 0f;
							}
							break;
						case FPCollision.SIDE_LEFT:
							if(onTopCollision && targetPlayerScript.velocity.x > 0) {
								targetPlayerScript.velocity.x = 0f;
								if(targetPlayerScript.onGround) targetPlayerScript.groundVel = 0f;
							}
							break;
						case FPCollision.SIDE_RIGHT:
							if(onTopCollision && targetPlayerScript.velocity.x < 0) {
								targetPlayerScript.velocity.x = 0f;
								if(targetPlayerScript.onGround) targetPlayerScript.groundVel = 0f;
							}
							break;
						case FPCollision.SIDE_BOTTOM:
							if(onTopCollision && targetPlayerScript.velocity.y > 0) {
								targetPlayerScript.velocity.y = 0f;
							}
							break;
						default:
							break;
					}
				}
			}
		}
		// The pause lasts one frame. It clears here, after the riding pass was skipped.
		if(paused) { paused = false; return; }
	}

	/// <summary>
	/// Replaces the pivot that paths and offset limits are measured from, and the next Update
	/// positions the platform relative to it.
	/// </summary>
	public void SetPivot(Vector2 pos) {
		pivotPos = pos;
	}
}
