/*
 * Spawns an icicle hazard that grows upward, holds at full height for `duration`, shrinks back and
 * then removes itself. Each frame `Update` first damages any overlapping player and then advances
 * `sizeTimer` by 0.05 times the stage delta, so growing and shrinking each take 20 units of
 * accumulated delta time. The timer drives both the vertical scale and the top edge of `hbTouch`,
 * so the damage area follows the visible height. `ObjectCreated` resets this state whenever the
 * pooled object is spawned again.
 */
using UnityEngine;
using System;

public class BossIcicle : FPBaseObject
{
	public static int classID = -1;
	
	public string faction;
	public FPHitBox hbTouch;
	public Sprite glassSprite;

	public float duration = 2;
	float sizeTimer;

	/// <summary>
	/// Draws the outline of `hbTouch`, offset by the transform position, as four red lines in the
	/// editor while the object is selected.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 a;
		Vector3 b;
		a.z = 0;
		b.z = 0;

		if(hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f,0.00f,0.00f,1.00f);

			a.x = transform.position.x+hbTouch.left;		b.x = transform.position.x+hbTouch.right;
			a.y = transform.position.y+hbTouch.top;			b.y = transform.position.y+hbTouch.top;
			Gizmos.DrawLine(a,b);
			
			a.x = transform.position.x+hbTouch.left;		b.x = transform.position.x+hbTouch.right;
			a.y = transform.position.y+hbTouch.bottom;		b.y = transform.position.y+hbTouch.bottom;
			Gizmos.DrawLine(a,b);
			
			a.x = transform.position.x+hbTouch.left;		b.x = transform.position.x+hbTouch.left;
			a.y = transform.position.y+hbTouch.top;			b.y = transform.position.y+hbTouch.bottom;
			Gizmos.DrawLine(a,b);
			
			a.x = transform.position.x+hbTouch.right;		b.x = transform.position.x+hbTouch.right;
			a.y = transform.position.y+hbTouch.top;			b.y = transform.position.y+hbTouch.bottom;
			Gizmos.DrawLine(a,b);
		}
	}
	
	void Start()
	{
		base.Start();

		// The returned id is stored in the static `classID`, which other objects use to spawn
		// icicles, and in this instance's `objectID`.
		classID = FPStage.RegisterObjectType(this, GetType(), 32);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		// Clears the cached id so that `Start` registers the type again.
		classID = -1;
	}

	public override void ObjectCreated()
	{
		// An empty faction lets the icicle hurt any player whose faction string is not empty.
		faction = string.Empty;
		angle = UnityEngine.Random.Range(-10f,10f);
		
		// Starting at zero height makes the icicle grow in from nothing.
		scale.y = 0;
		
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

        sizeTimer = 0;

		hbTouch.enabled = true;
	}

	void Update()
	{
		//Check collision with a player
		if(FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == true)
		{
			FPBaseObject tempFpObject = null;
			while(FPStage.ForEach(FPPlayer.classID, ref tempFpObject) == true)
			{
				FPPlayer tempPlayer = (FPPlayer)tempFpObject;
			
				// Invincible players and players of the same faction are skipped.
				if(tempPlayer.faction != faction && tempPlayer.invincibilityTime <= 0)
				{
                    if (FPCollision.CheckOOBB(
							this, hbTouch,
							tempFpObject, tempPlayer.hbTouch) == true)
					{
						// Damage builds up by 0.5 on each frame that the boxes overlap and the
						// player is not invincible.
						tempPlayer.healthDamage += 0.5f;
                        tempPlayer.damageType = 1;
                        // The spark is placed two thirds of the way from the player to the icicle,
                        // with up to 20 units of jitter on each axis.
                        FPStage.CreateStageObject(HitSpark.classID, ((tempPlayer.position.x + position.x*2) * 0.33333333f) + UnityEngine.Random.Range(-20f,20f), ((tempPlayer.position.y + position.y*2) * 0.33333333f) + UnityEngine.Random.Range(-20f,20f));
					}
				}
			}
        }

        sizeTimer += 0.05f * FPStage.deltaTime;
        // With duration 2, the icicle grows while the timer is below 1, holds until 3 and shrinks
        // until 4. At 3.5 the scale is 0.5 and the top is 34 - 6 = 28.
        if (sizeTimer < 1) {
            scale.y = sizeTimer;
            hbTouch.top = 68 * scale.y;
        }
        else if (sizeTimer >= 1 && sizeTimer < (1 + duration))
        {
            // `hbTouch.top` is left at its last growth value.
            scale.y = 1;
        }
        else if (sizeTimer < (2 + duration))
        {
            scale.y = 1 - (sizeTimer - (duration + 1));
            hbTouch.top = (68 * scale.y) - 6;
        }
        else {
            FPStage.DestroyStageObject(this);
        }
	}
}
