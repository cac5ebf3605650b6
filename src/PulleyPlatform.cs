/*
 * Moves a platform around a racetrack-shaped loop: a semicircle of radius amplitudeX above the
 * pivot, a straight vertical leg of 2 × amplitudeY on one side, a semicircle below, and a leg back
 * up on the other side. Update alternates between an arc phase driven by genericTimer and a
 * vertical phase driven by pulleyTimer, with pulleyHalf selecting the upper or lower arc. Each
 * frame the platform's displacement is added to every player standing on its collider. When tagged
 * "Terrain Solid" it also pushes players out with a box hitbox built in Start.
 */
using UnityEngine;

public class PulleyPlatform : FPBaseObject
{
	[Header("Platform Movement Settings")]
	public float amplitudeX;
	/// <summary>
	/// Half the distance between the two arc centres; each vertical leg is 2 × amplitudeY long.
	/// </summary>
	public float amplitudeY;
	public float angleOffset;
	public float platformSpeed = 1;

	[Header("Pulley Settings")]
	public float pulleySpeed;
	/// <summary>
	/// Starting pulleyTimer value, so a value below 2 × amplitudeY starts the platform partway
	/// along a vertical leg.
	/// </summary>
	public float pulleyYOffset;
	/// <summary>
	/// 0 for the upper arc and 1 for the lower; it adds 180 to the angle and lowers the arc centre
	/// by 2 × amplitudeY.
	/// </summary>
	public int pulleyHalf;
	public float weightForce;
	private float pulleyTimer;
	private Vector2 pivotPos;
	private float platformAngle;
	public static int classID = -1;
	private Collider2D colliderPlatform;
	private Vector2 playerVelocity;
	private bool playerWeight;
	private float weightSpeed;
	private float genericTimer;
	private FPHitBox hbSolid;
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 1, 1, 0.75f);
		Vector3 posA;
		Vector3 posB;
		float angle = 0;
		
		posA.z = 0;
		posB.x = 0;
		posB.y = 0;
		posB.z = 0;

		//Outer Ring Gizmo
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				// Draws 16 chords of 22.5° each: the first eight (i < 2) trace the upper
				// semicircle raised by amplitudeY, and the last eight trace the lower one lowered
				// by amplitudeY, matching the path in Update.
				posA.x = Mathf.Cos(angle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
				posA.y = Mathf.Sin(angle * Mathf.Deg2Rad) * amplitudeX + transform.position.y;
																		 
				angle += 22.5f;											 
																		 
				posB.x = Mathf.Cos(angle * Mathf.Deg2Rad) * amplitudeX + transform.position.x;
				posB.y = Mathf.Sin(angle * Mathf.Deg2Rad) * amplitudeX + transform.position.y;
			
				if (i < 2)
				{
					posA.y += amplitudeY;
					posB.y += amplitudeY;
				}
				else
				{
					posA.y -= amplitudeY;
					posB.y -= amplitudeY;
				}
				Gizmos.DrawLine(posA, posB);
			}
		}

		//Inner Square Gizmo
		posA.y = transform.position.y + amplitudeY;
		posB.y = transform.position.y - amplitudeY;

		posA.x = transform.position.x - amplitudeX;
		posB.x = transform.position.x - amplitudeX;
		Gizmos.DrawLine(posA, posB);
		posA.x = transform.position.x + amplitudeX;
		posB.x = transform.position.x + amplitudeX;
		Gizmos.DrawLine(posA, posB);


	}

	void Start()
	{
		pivotPos.x = transform.position.x;
		pivotPos.y = transform.position.y;
		platformAngle += angleOffset;
		genericTimer += angleOffset;
		pulleyTimer = pulleyYOffset;
		weightSpeed = 1;
		colliderPlatform = GetComponent<Collider2D>();
		
		if (tag == "Terrain Solid")
		{
			BoxCollider2D c = GetComponent<BoxCollider2D>();

			// Box edges relative to the object, e.g. size (64,16) with zero offset gives top 8,
			// bottom -8, right 32, left -32.
			hbSolid.top = c.size.y * 0.5f + c.offset.y;
			hbSolid.bottom = c.size.y * -0.5f + c.offset.y;
			hbSolid.right = c.size.x * 0.5f + c.offset.x;
			hbSolid.left = c.size.x * -0.5f + c.offset.x;
			hbSolid.enabled = true;
		}

		base.Start();

		// The ID goes into the static classID shared by every instance; ResetStaticVars puts it
		// back to -1.
		classID = FPStage.RegisterObjectType(this, this.GetType(), FPObjectTypeOrder.DEFAULT);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		classID = -1;
	}
	
	void Update()
	{
		Vector2 prevPos = position;

		platformAngle = genericTimer + pulleyHalf * 180;

		float angle = 0;
		// Arc phase: genericTimer advances from 0 to 180 degrees, and reaching 180 ends the arc
		// and loads pulleyTimer with the full leg length 2 × amplitudeY.
		if (pulleyTimer <= 0)
		{
			genericTimer += Mathf.Abs(platformSpeed * weightSpeed) * FPStage.deltaTime;
			if (genericTimer >= 180)
			{
				genericTimer = 0;
				pulleyTimer = amplitudeY * 2;

				if (platformAngle % 360 >= 180)
				{
					platformAngle = 180;
				}
				else
				{
					platformAngle = 0;
				}
			}
		}
		if (pulleyTimer > 0)
		{
			// Vertical phase: after the upper arc the leg is at angle 180 (x = pivot −
			// amplitudeX), after the lower arc at angle 0; when pulleyTimer runs out, pulleyHalf
			// flips to the other arc.
			if (platformAngle % 360 >= 180)
			{
				angle = 0;
			}
			else
			{
				angle = 180;
			}

			pulleyTimer -= Mathf.Abs(pulleySpeed * weightSpeed) * FPStage.deltaTime;
			if (pulleyTimer <= 0)
			{
				pulleyHalf++;
				if (pulleyHalf > 1)
				{
					pulleyHalf = 0;
				}
			}
		}
		else
		{
			angle = platformAngle;
		}


		// A negative platformSpeed mirrors x and so reverses the loop's direction, while the
		// timers use its absolute value.
		if (platformSpeed >= 0)
		{
			position.x = Mathf.Floor(Mathf.Cos(angle * Mathf.Deg2Rad) * amplitudeX);
			position.x += pivotPos.x;
		}
		else
		{
			position.x = Mathf.Floor(Mathf.Cos(angle * Mathf.Deg2Rad) * -amplitudeX);
			position.x += pivotPos.x;
		}

		// Example: amplitudeX 32, amplitudeY 48, pivot at origin, pulleyHalf 0, angle 60 gives x =
		// floor(16) = 16 and y = floor(27.7) + 48 = 75.
		position.y = Mathf.Floor(Mathf.Sin(angle * Mathf.Deg2Rad) * amplitudeX) + amplitudeY - pulleyHalf * amplitudeY * 2;
		position.y += pivotPos.y;

		//pulleyHalf
		if (pulleyTimer > 0)
		{
			// pulleyTimer falls from 2 × amplitudeY toward 0, so the offset slides from 0 to the
			// next arc's centre: down on pulleyHalf 0, up on 1. With amplitudeY 48, a pulleyTimer
			// of 48 puts the platform halfway along the leg.
			if (pulleyHalf == 0)
			{
				position.y += pulleyTimer - amplitudeY * 2;
			}
			else
			{
				position.y -= pulleyTimer - amplitudeY * 2;
			}
		}

		//Get the change in motion
		//amount of vertical pixel change between updates
		prevPos.x -= position.x;
		prevPos.y -= position.y;

		// prevPos now holds old − new, so each rider is moved by the platform's own displacement
		// and given half of it as platformVelocity.
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			FPPlayer player = (FPPlayer)obj;

			if (player.colliderGround == colliderPlatform)
			{
				//Apply platform movement to player 
				player.position.x -= prevPos.x;
				player.position.y -= prevPos.y;
				player.platformVelocity = prevPos * -0.5f;
				if (!playerWeight)
				{
					playerWeight = true;
				}

			}
			else if (playerWeight)
			{
				playerWeight = false;
			}

			if (tag == "Terrain Solid")
			{
				if (player.state != player.State_KO)
				{
					// During State_Lilac_DragonBoostPt2 the player is still pushed out, but its
					// velocity is kept and the side handling below does nothing.
					bool alterVelocity = (player.state != player.State_Lilac_DragonBoostPt2);

					int resolution = FPCollision.SolidAABB(this, hbSolid, player, player.hbTouch, true, alterVelocity);

					// The result names the side of the platform the player ended up on; each one only
					// cancels velocity that points into the platform.
					if (resolution == FPCollision.SIDE_TOP)
					{
						if (alterVelocity)
						{
							if (player.velocity.y <= 0)
							{
								player.onGround = true;
								player.groundAngle = 0;
								player.mustRotate = true;

								player.velocity.y = 0;
							}
						}
					}
					else if (resolution == FPCollision.SIDE_LEFT)
					{
						if (alterVelocity)
						{
							if (player.velocity.x > 0)
							{
								player.velocity.x = 0;

								if (player.onGround)
								{
									player.groundVel = 0;
								}
							}
						}
					}
					else if (resolution == FPCollision.SIDE_RIGHT)
					{
						if (alterVelocity)
						{
							if (player.velocity.x < 0)
							{
								player.velocity.x = 0;

								if (player.onGround)
								{
									player.groundVel = 0;
								}
							}
						}
					}
					else if (resolution == FPCollision.SIDE_BOTTOM)
					{
						if (alterVelocity)
						{
							if (player.velocity.y > 0)
							{
								player.velocity.y = 0;
							}
						}
					}
				}
			}
		}
	}


	private void WeightShift()
	{
		if (playerWeight)
		{
			if (platformAngle > 90 && platformAngle <= 270)
			{
				weightSpeed = Mathf.Max(weightSpeed - 0.05f, -weightForce);
			}
			else
			{
				weightSpeed = Mathf.Min(weightSpeed + 0.05f, weightForce);
			}
		}
		else
		{
			if (weightSpeed > 1)
			{
				weightSpeed = Mathf.Max(weightSpeed - 0.05f, 1); //Move slower when not on
			}
			else if (weightSpeed < 1)
			{
				weightSpeed = Mathf.Min(weightSpeed + 0.05f, 1); //Move back When off
			}
		}
	}
}
