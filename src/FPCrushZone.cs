/*
 * Crushes players: each frame it checks every registered player's touch hitbox against this zone's
 * hitbox, and crushes a touching player on the same collision layer who has a wall or ground
 * collider. Start registers the type with the stage and stores the returned id in both the static
 * classID and the instance objectID. ResetStaticVars puts classID back to -1. In the editor, the
 * hitbox is drawn as a translucent cube with a white outline.
 */
using UnityEngine;

public class FPCrushZone : FPBaseObject {
	[HeaderAttribute("Crush Zone Settings")]
	public FPHitBox hbTouch;

	/// <summary>
	/// Shared by all crush zones; it is -1 until Start registers the type.
	/// </summary>
	public static int classID = -1;

	#region BaseObject Overloads
	void Start() {
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType(), FPObjectTypeInitializationType.Dynamic);
		objectID = classID;
	}

	public override void ResetStaticVars() {
		base.ResetStaticVars();

		// Reset this object type id.
		classID = -1;
	}

	void OnDrawGizmos() {
		Vector3	vPoint1;
		Vector3	vPoint2;

		// Only z is set here, because x and y are reassigned before each DrawLine, so the same two
		// vectors serve all four edges.
		vPoint1.z = 0.0f;
		vPoint2.z = 0.0f;

		// draw gizmo
		if (hbTouch.visible) {
			Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
			// Size comes from the hitbox extents, e.g. left -16 and right 16 give width 32. The
			// cube is centred on the transform while the outline uses the raw offsets, so an
			// off-centre hitbox shows the two apart.
			Gizmos.DrawCube(transform.position, new Vector3(hbTouch.right - hbTouch.left, hbTouch.top - hbTouch.bottom, 1));
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			// draw the lines for the collision rectangle
			vPoint1.x = transform.position.x + hbTouch.left;
			vPoint2.x = transform.position.x + hbTouch.right;
			vPoint1.y = transform.position.y + hbTouch.top;
			vPoint2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(vPoint1, vPoint2);

			vPoint1.x = transform.position.x + hbTouch.left;
			vPoint2.x = transform.position.x + hbTouch.right;
			vPoint1.y = transform.position.y + hbTouch.bottom;
			vPoint2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(vPoint1, vPoint2);

			vPoint1.x = transform.position.x + hbTouch.left;
			vPoint2.x = transform.position.x + hbTouch.left;
			vPoint1.y = transform.position.y + hbTouch.top;
			vPoint2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(vPoint1, vPoint2);

			vPoint1.x = transform.position.x + hbTouch.right;
			vPoint2.x = transform.position.x + hbTouch.right;
			vPoint1.y = transform.position.y + hbTouch.top;
			vPoint2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(vPoint1, vPoint2);
		}
	}
	#endregion

	void Update() {
		FPBaseObject anObject = null;

		// anObject starts null and is passed by ref so ForEach can step it through objects
		// registered under the player class id.
		while (FPStage.ForEach(FPPlayer.classID, ref anObject)) {
			// cast to a player object
			FPPlayer aPlayer = (FPPlayer)anObject;

			if (FPCollision.CheckAABB(this, hbTouch, anObject, aPlayer.hbTouch, false, false, false)) {

				// if we're touching the player on the same layer while they're against a wall or the ground, crush them
				if (aPlayer.collisionLayer == collisionLayer && (aPlayer.colliderWall != null || aPlayer.colliderGround != null)) {
					// Only a player pressed against something is crushed; one touching the zone in
					// open air is left alone.
					aPlayer.Action_Crush();
				}
			}
		}
	}
}
