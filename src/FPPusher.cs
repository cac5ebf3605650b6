/*
 * Moves players out of a touch box along a set direction once the pusher has been triggered.
 * Update waits until any player overlaps the activation zone, or skips that wait if the zone is
 * disabled. It then clamps each overlapping player toward the far edge of the touch box, either in
 * one step or at the push speed each frame. The first push also sets the speed of the linked
 * sprite scrollers. StopScrollingAndDeactivate resets those scrollers, can fling the player back,
 * and disables the push.
 */
using UnityEngine;

public class FPPusher : FPBaseObject {

	[Header("Pusher Settings")]

	// Reference to the hit box for touching the pusher.
	public FPHitBox hbTouch;
	// Reference to the hit box for activating the pusher.
	public FPHitBox hbActivationZone;

	// Push velocity.
	public Vector2 pushVelocity;

	// Whether the push is instant or progressive.
	public bool instantEjection;
	// If true, the player will only be pushed if stuck inside a wall.
	public bool insideWallOnly;
	// If true, release and air dash flags will be reset.
	public bool resetJumpFlags;

	// List of assigned sprite scrollers.
	public SpriteScroller[] spriteScrollers;

	// Pusher enabled/disabled (because at some point, it will disable).
	[HideInInspector] public bool pusherActivated;
	/// <summary>
	/// Set to true by the activation zone and cleared only by StopScrollingAndDeactivate.
	/// </summary>
	private bool pusherEnabled;
	// Multiplier applied to the push velocity; the scroller speed divides it back out.
	private float pushMultiplier = 2f;

	// Class ID.
	public static int classID = -1;


	void Start() {

		base.Start();
		
		// Register this within the FPStage
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		// The class ID returned by FPStage is a static value shared by every pusher;
		// ResetStaticVars sets it back to -1.
		objectID = classID;
	}

	public override void ResetStaticVars() {

		base.ResetStaticVars();
		classID = -1;
	}


	void OnDrawGizmos() {
		
		Vector3 start, end;
		// Only x and y change from edge to edge, so every outline is drawn at z 0.
		start.z = 0; end.z = 0;

		// Draw the touch hit box
		if(hbTouch.visible == true) {

			Gizmos.color = (new Color(0.75f, 0.75f, 0.75f, 0.5f));
			// The cube sits at the box's midpoint, so left -16 and right 16 give a 32-wide box
			// centred on the pusher.
			Gizmos.DrawCube(new Vector3(transform.position.x + (hbTouch.right + hbTouch.left) / 2.0f, transform.position.y + (hbTouch.top + hbTouch.bottom) / 2.0f, transform.position.z),
			                new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 1));

			Gizmos.color = (new Color(1, 1, 1, 1));

			start.x = transform.position.x + hbTouch.left; end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top; end.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(start, end);		// TOP

			start.x = transform.position.x + hbTouch.left; end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.bottom; end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);		// BOTTOM

			start.x = transform.position.x + hbTouch.left; end.x = transform.position.x + hbTouch.left;
			start.y = transform.position.y + hbTouch.top; end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);		// LEFT

			start.x = transform.position.x + hbTouch.right; end.x = transform.position.x + hbTouch.right;
			start.y = transform.position.y + hbTouch.top; end.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(start, end);		// RIGHT

		}

		// Draw the activation hit box
		if(hbActivationZone.visible == true) {

			// The activation zone is drawn as a green outline only, with no filled cube.
			Gizmos.color = (new Color(0, 0.75f, 0, 0.5f));

			start.x = transform.position.x + hbActivationZone.left; end.x = transform.position.x + hbActivationZone.right;
			start.y = transform.position.y + hbActivationZone.top; end.y = transform.position.y + hbActivationZone.top;
			Gizmos.DrawLine(start, end);		// TOP

			start.x = transform.position.x + hbActivationZone.left; end.x = transform.position.x + hbActivationZone.right;
			start.y = transform.position.y + hbActivationZone.bottom; end.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine(start, end);		// BOTTOM

			start.x = transform.position.x + hbActivationZone.left; end.x = transform.position.x + hbActivationZone.left;
			start.y = transform.position.y + hbActivationZone.top; end.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine(start, end);		// LEFT

			start.x = transform.position.x + hbActivationZone.right; end.x = transform.position.x + hbActivationZone.right;
			start.y = transform.position.y + hbActivationZone.top; end.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine(start, end);		// RIGHT
		}
	}

	// Update is called once per frame
	void Update() {

		// With the activation zone disabled, the pusher pushes from the start and needs no
		// trigger.
		if(pusherEnabled || !hbActivationZone.enabled) {

			FPBaseObject player = null;
			while(FPStage.ForEach(FPPlayer.classID, ref player)) {
			
				FPPlayer pl = (FPPlayer)player;
				// With insideWallOnly set, a player is pushed only while both a wall collider and
				// a ground collider are present.
				if(insideWallOnly == true && (pl.colliderWall == null || pl.colliderGround == null))
					continue;

				// If push AABB hits the touch box, push him!
				if(FPCollision.CheckAABB(this, hbTouch, player, pl.hbTouch, false, false, false) == true) {

					Vector2 vel = pushVelocity;
					// For example, a pushVelocity of (3,0) becomes (6,0) here, and the scroller
					// speed set below divides it back to (3,0).
					vel *= pushMultiplier;

					Vector2 squash = new Vector2(0, 0);

					if(vel.x > 0) {
						if(instantEjection == true) {
							pl.position.x = Mathf.Max(pl.position.x, position.x + hbTouch.right + pl.halfWidth);
						} else {
							// The step is limited to the ejection point, and the outer Max keeps
							// the player from moving backward. With the pusher at x 100, right 32
							// and halfWidth 8, the limit is 140, so a player at 130 moving 6 per
							// frame reaches 136.
							pl.position.x = Mathf.Max(pl.position.x, Mathf.Min(pl.position.x + vel.x * FPStage.deltaTime, position.x + hbTouch.right + pl.halfWidth));
						}

						squash.x = vel.x;
					} else if(vel.x < 0) {
						if(instantEjection == true) {
							// Mirrors the rightward case, using the left edge minus halfWidth as
							// the limit.
							pl.position.x = Mathf.Min(pl.position.x, position.x + hbTouch.left - pl.halfWidth);
						} else {
							pl.position.x = Mathf.Min(pl.position.x, Mathf.Max(pl.position.x + vel.x * FPStage.deltaTime, position.x + hbTouch.left - pl.halfWidth));
						}

						squash.x = vel.x;
					}

					if(vel.y > 0) {
						if(instantEjection == true) {
							// The vertical push uses the top edge plus halfHeight as its limit.
							pl.position.y = Mathf.Max(pl.position.y, position.y + hbTouch.top + pl.halfHeight);
						} else {
							pl.position.y = Mathf.Max(pl.position.y, Mathf.Min(pl.position.y + vel.y * FPStage.deltaTime, position.y + hbTouch.top + pl.halfHeight));
						}

						// Prevent gravity build-up and stretching if pushed upwards.
						pl.velocity.y = Mathf.Max(pl.velocity.y, 0);

						squash.y = vel.y;
					} else if(vel.y < 0) {
						if(instantEjection == true) {
							pl.position.y = Mathf.Min(pl.position.y, position.y + hbTouch.bottom - pl.halfHeight);
						} else {
							pl.position.y = Mathf.Min(pl.position.y, Mathf.Max(pl.position.y + vel.y * FPStage.deltaTime, position.y + hbTouch.bottom - pl.halfHeight));
						}
						
						// Prevent gravity build-up and stretching if pushed downwards.
						pl.velocity.y = Mathf.Min(pl.velocity.y, 0);

						squash.y = vel.y;
					}

					// The scrollers take their speed only before the first push. Each squash axis
					// stays 0 where vel is 0 on that axis.
					if(pusherActivated == false && spriteScrollers.Length > 0) {
						for(int i = 0; i < spriteScrollers.Length; i++) {
							if(spriteScrollers[i] != null)
								spriteScrollers[i].speed = squash / pushMultiplier;
						}
					}

					// While the player is in contact, these flags are cleared on every frame.
					if(resetJumpFlags == true) {
						pl.jumpReleaseFlag = false;
						pl.jumpAbilityFlag = false;

						pl.boostCount = 0;

						if(pl.characterID == FPCharacterID.MILLA) {
							// The += has already added 5 per unit of deltaTime, and Min caps the
							// stored energy at 100.
							pl.energy = Mathf.Min(pl.energy += 5 * FPStage.deltaTime, 100);
						}
					}

					// Nothing here sets this back to false, so the scroller speeds are assigned on
					// the first contact only.
					pusherActivated = true;
				}
			}
			
		} else {

			FPBaseObject player = null;
			while(FPStage.ForEach(FPPlayer.classID, ref player)) {
			
				FPPlayer pl = (FPPlayer)player;

				// Enable the pusher
				if(FPCollision.CheckAABB(this, hbActivationZone, player, pl.hbTouch, false, false, false) == true) {
					// This latches: from the next frame on, Update takes the push branch.
					pusherEnabled = true;
				}
			}

		}
		
	}

	/// <summary>
	/// Returns the multiplier so that callers can undo the scaling of scroller speeds.
	/// </summary>
	public float GetPushMultiplier() { return pushMultiplier; }

	public void StopScrollingAndDeactivate(bool pushPlayer = false) {

		if(spriteScrollers.Length > 0) {
			for(int i = 0; i < spriteScrollers.Length; i++) {
				if(spriteScrollers[i] != null) {
					spriteScrollers[i].speed = new Vector2(0, 0);
					// Puts each scroller back at its start position as well as stopping it.
					spriteScrollers[i].position = spriteScrollers[i].start;
				}
			}
		}

		if(pushPlayer == true) {
			if(FPStage.currentStage.GetPlayerInstance_FPPlayer() != null) {
				// This uses the unscaled pushVelocity, negated, and reaches only the instance that
				// GetPlayerInstance_FPPlayer returns.
				FPStage.currentStage.GetPlayerInstance_FPPlayer().velocity = -pushVelocity;
			}
		}

		// With pusherEnabled false, Update waits on the activation zone again, unless that zone is
		// disabled.
		hbTouch.enabled = false;
		pusherEnabled = false;

	}
}
