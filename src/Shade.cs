/*
 * A projectile that first rises at 5, slowing by 0.2 per time unit until its vertical speed
 * reaches zero. From then on it moves sideways at 6 in its facing direction while speeding up
 * upward by 0.1 per time unit. The non-eyeball form plays Shade1 and leaves a ShadeTrail each time
 * its timer passes 4; the eyeball form plays Shade2. It is removed once it goes past the camera
 * bounds plus activationRange.
 */
using UnityEngine;

public class Shade : FPBaseObject
{
	public static int classID = -1;

	public bool isEyeball; // set by ShadeSelector

	bool isFlying;
	float particleTimer;

	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();

		base.Start();

		classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
		this.objectID = classID;
	}

   public override void ResetStaticVars()
   {
      base.ResetStaticVars();

      classID = -1;
   }

	/// <summary>
	/// isEyeball is cleared here, so it must be set after creation.
	/// </summary>
	public override void ObjectCreated()
	{
		velocity.x = 0;
		velocity.y = 5;
		isFlying = false;
		isEyeball = false;
		particleTimer = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update()
	{
		// Frozen until the stage has registered its objects.
		if (!FPStage.objectsRegistered)
		{
			return;
		}

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (isFlying == false)
		{
			velocity.y -= 0.2f * FPStage.deltaTime;
			// From the starting speed of 5, this switch comes after about 25 time units.
			if (velocity.y <= 0) isFlying = true;
		}
		else
		{
			velocity.y += 0.1f * FPStage.deltaTime;
			if (direction == FPDirection.FACING_RIGHT) velocity.x = 6;
			else velocity.x = -6;
		}


		if (isEyeball == false)
		{
			animator.Play("Shade1");

			particleTimer += FPStage.deltaTime;

			// The timer goes back to 0 instead of keeping the excess, so the gap between trail
			// pieces is a little over 4 units.
			if (particleTimer > 4)
			{
				particleTimer = 0;
				FPStage.CreateStageObject(ShadeTrail.classID, position.x, position.y);
			}
		}
		else
		{
			animator.Play("Shade2");
		}

		//===========
		// Remove past activation range.
		//===========
		float stageLeft = FPCamera.stageCamera.left;
		float stageRight = FPCamera.stageCamera.right;
		float stageTop = FPCamera.stageCamera.top;
		float stageBottom = FPCamera.stageCamera.bottom;
		if ((position.x < stageLeft - activationRange.x) ||
			(position.x > stageRight + activationRange.x) ||
			(position.y > stageTop + activationRange.y) ||
			(position.y < stageBottom - activationRange.y))
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
