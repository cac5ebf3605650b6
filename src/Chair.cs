/*
 * Lets a player sit on a chair. Each Update, any player overlapping hbTouch who is crouching with
 * down held, or whose idle timer has passed 300, gets the idle timer cleared, is turned to face
 * the chair unless allowAnyDirection is set, and starts the Sit animation. Start registers the
 * object type before it deactivates the GameObject.
 */
using UnityEngine;

public class Chair : FPBaseObject
{

    public static int classID = -1;

	[Header("Chair Settings")]
	public FPHitBox hbTouch;
	public bool allowAnyDirection;

    // Use this for initialization
    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;

		gameObject.SetActive(false);
    }
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }


	/// <summary>
	/// Outlines hbTouch as four lines, only when the box is marked visible.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 pointA;
		pointA.z = 0;

		Vector3 pointB;
		pointB.z = 0;
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0, 0, 0.75f, 1);
			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.bottom;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.left;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = transform.position.x + hbTouch.right;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}

    // Update is called once per frame
    void Update()
    {
        // Skips the frame when the player pool type is not yet confirmed, before FPPlayer.classID
        // is used.
        if (!FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            return;
        }

		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer p = (FPPlayer)obj;
			if (FPCollision.CheckAABB(this, hbTouch, obj, p.hbTouch, false, false, false)) {
				if ((p.input.down && p.state == p.State_Crouching) || p.idleTimer > 300) {
					// Clearing the idle timer drops it back below 300, so the idle condition
					// cannot pass again on the next frame.
					p.idleTimer = 0;
					// With allowAnyDirection the player keeps whichever way they were facing.
					if(!allowAnyDirection) {
						p.direction = direction;
					}
					// The Sit animation is not restarted once the looping sit animation is
					// playing, so holding down does not replay the sit-down.
					if(p.currentAnimation != "Sit_Loop") {
						p.SetPlayerAnimation("Sit");
					}
				}
			}
		}
    }
}
