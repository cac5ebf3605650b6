/*
 * A wind zone pushes players overlapping hbTouch and spawns FallingLeaf debris drifting with the
 * wind. Each Update first advances the leaf timer, spawning one leaf every 3 units of time while
 * debrisDuration is positive, then checks every player. Players hanging or in ball state are left
 * alone; others get lifted by pushSpeed.y, only in the air unless pushOffGround, and shifted by
 * pushSpeed.x unless touching a wall.
 */
using UnityEngine;

public class WindCollider : FPBaseObject {
	public static int classID = -1;

	public FPHitBox hbTouch;

	public Vector2 pushSpeed;
	public bool pushOffGround;

	private float debrisTimer;
	/// <summary>
	/// Per-axis scale of pushSpeed for leaf drift.
	/// </summary>
	public Vector2 debrisSpeed = new Vector2(1, 1);
	/// <summary>
	/// Scales leaf lifetime; zero or below also stops the leaf timer, so no leaves spawn.
	/// </summary>
	public float debrisDuration = 1;

	[Header ("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[1];

	void OnDrawGizmosSelected () {
		Vector3 v1 = Vector3.zero;
		Vector3 v2 = Vector3.zero;
		
		if (hbTouch.visible) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			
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
	}

	void Start () {
		base.Start ();

		classID = FPStage.RegisterObjectType (this, GetType ());
		objectID = classID;
	}

	public override void ResetStaticVars () {
		base.ResetStaticVars ();
		
		classID = -1;
	}

	void Update() {
		if (!FPStage.objectsRegistered) {
			return;
		}

		if (debrisDuration > 0) {
			debrisTimer += FPStage.deltaTime;
		}

		if (debrisTimer > 3)
        {
			debrisTimer = 0;

			// Leaves spawn at a random x across the hitbox width and no lower than 30 below the
			// camera's bottom edge.
			FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject (FallingLeaf.classID, position.x + UnityEngine.Random.Range (hbTouch.left, hbTouch.right), Mathf.Max (position.y, FPCamera.stageCamera.bottom - 30));
			leaf.leafSprite = debrisSprites [UnityEngine.Random.Range (0, debrisSprites.Length)];
			leaf.GetComponent <SpriteRenderer> ().sprite = leaf.leafSprite;
			// Each axis gets its own random factor of 0.4 to 2.2, so leaves spread out.
			leaf.floatingSpeed = new Vector2 (pushSpeed.x * debrisSpeed.x * UnityEngine.Random.Range (0.4f, 2.2f), pushSpeed.y * debrisSpeed.y * UnityEngine.Random.Range (0.4f, 2.2f));
			leaf.duration = UnityEngine.Random.Range (80.0f, 110.0f) * debrisDuration;

		}

		FPBaseObject obj = null; 
		while (FPStage.ForEach (FPPlayer.classID, ref obj)) {
			FPPlayer player = (FPPlayer)obj;

			if (FPCollision.CheckAABB (this, hbTouch, player, player.hbTouch, false, false, false)) {
				if (player.state != player.State_Hanging && player.state != player.State_Ball) {
					if (pushSpeed.y != 0) {
						// Grounded players are only lifted when pushOffGround is set.
						if (!player.onGround || pushOffGround) {
							if (player.state != null) {
								if (player.state == player.State_Ground) {
									player.state = player.State_InAir;
								}
							}
							if (player.currentAnimation == "Jumping" && player.velocity.y > 0) {
								player.SetPlayerAnimation ("Spring", 0, 0, false);
							}

							// Jump flags and boostCount are cleared on every frame the lift acts.
							player.jumpReleaseFlag = false;
							player.jumpAbilityFlag = false;
							player.boostCount = 0;

							// Leaving the ground converts ground speed into horizontal velocity
							// and levels the player.
							if (player.onGround) {
								player.angle = 0;
								player.velocity.x = player.groundVel;
								player.onGround = false;
							}

							// Applies the player's gravity and adds deltaTime, capped at
							// pushSpeed.y: velocity 2, gravity 0.2, deltaTime 1, push 5 gives
							// min(2.8, 5) = 2.8.
							player.velocity.y = Mathf.Min(player.velocity.y - (player.gravityStrength * FPStage.deltaTime) + FPStage.deltaTime, pushSpeed.y);
						}
					}
					// Moves position directly rather than velocity, and only when the player has
					// no wall collider.
					if (pushSpeed.x != 0 && player.colliderWall == null) {
						player.position.x += pushSpeed.x * FPStage.deltaTime;
					}
				}
			}
		}
	}
}
