/*
 * Each frame, tests every registered player for overlap between its hitbox and hbTouch on the same
 * collision layer, and raises each touching player's invincibility time to at least
 * invincibilityBuffer. Without constantEffect, a grant happens once per contact episode: the
 * enabled flag latches on first contact and clears only after a frame in which no player overlaps.
 * Start registers the type with the stage and ResetStaticVars returns the shared id to -1.
 */
using UnityEngine;

public class FPImmunityZone : FPBaseObject
{
	public static int classID = -1;
	
	[Header("Pusher Settings")]
	public FPHitBox hbTouch;
	public bool constantEffect; // If true, this object refreshes the player's invincibility perpetually while in contact.
	/// <summary>
	/// One flag for the whole zone, not one per player, so while any player stays in contact, other
	/// players touching it get no new grant unless constantEffect is set.
	/// </summary>
	private bool enabled;
	
	public float invincibilityBuffer = 30;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(this, this.GetType());
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	void OnDrawGizmos()
	{
		Vector3 point1, point2;
		point1.z = 0; point2.z = 0;
		if(hbTouch.visible)
		{
			Gizmos.color = new Color(1, 1, 1, 1f);
			point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(point1, point2); //Top
			point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.bottom; point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2); //Bottom
			point1.x = transform.position.x + hbTouch.left; point2.x = transform.position.x + hbTouch.left;
			point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2); //Left
			point1.x = transform.position.x + hbTouch.right; point2.x = transform.position.x + hbTouch.right;
			point1.y = transform.position.y + hbTouch.top; point2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(point1, point2); //Right
		}
		
	}

	void Update()
	{
		FPBaseObject check = null;
		FPPlayer t;
		bool contact = false;
		
		while(FPStage.ForEach(FPPlayer.classID, ref check))
		{
			t = ((FPPlayer)check);
			if(FPCollision.CheckOOBB(this, hbTouch, check, t.hbTouch, false, false, false) && t.collisionLayer == this.collisionLayer)
			{
				contact = true;
				if(constantEffect || !enabled)
				{
					enabled = true;
					// Mathf.Max never shortens a longer timer: with a buffer of 30, a player at 10
					// rises to 30 and a player at 45 keeps 45.
					t.invincibilityTime = Mathf.Max(t.invincibilityTime, invincibilityBuffer);
				}
			}
		}
		
		// Clearing the latch only on a frame with no contact is what re-arms a one-shot zone.
		if(contact == false && enabled == true)
		{
			enabled = false;
		}
	}
}
