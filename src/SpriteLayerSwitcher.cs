/*
 * Sets the sprite sorting order of players, and of listed objects, that touch a rectangular zone.
 * The order is one of four configured values, picked by which quadrant around the zone's centre
 * the object's position falls in. Start builds the zone box from xsize and ysize, plus a 2-by-2
 * box for the listed objects. Update checks each player first, skipping the ball state when
 * playerControlOnly is set, and then each non-null entry in affectedObjects. The chosen order goes
 * to every SpriteRenderer found under the object.
 */
using UnityEngine;

public class SpriteLayerSwitcher : FPBaseObject
{
	[Header("Layer Switcher Settings")]
	public float xsize = 32;
	public float ysize = 32;
	public int topLeftPlane;
	public int topRightPlane;
	public int bottomLeftPlane;
	public int bottomRightPlane;
	[HideInInspector] public FPHitBox cRect;
	public static int classID = -1;

	public FPBaseObject[] affectedObjects;
	public bool playerControlOnly;
	FPHitBox hbStandard;

	// Editor icon related
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.75f, 0, 0, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(xsize, ysize, 1));
	}


	// Use this for initialization
	void Start()
	{
		// The zone is centred on the object; 32 by 32 gives edges at ±16.
		cRect.left = xsize * -0.5f;
		cRect.right = xsize * 0.5f;
		cRect.top = ysize * 0.5f;
		cRect.bottom = ysize * -0.5f;
		cRect.enabled = true;

		// Listed objects are tested with this small box around their position, so they count
		// almost as a single point.
		hbStandard.left = -1;
		hbStandard.right = 1;
		hbStandard.top = 1;
		hbStandard.bottom = -1;
		hbStandard.enabled = true;

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	// Update is called once per frame
	void Update()
	{
		// Nothing runs, including the affectedObjects pass, until the player class is registered
		// in the pool.
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			FPBaseObject playerGenericObjectRef = null;
			while (FPStage.ForEach(FPPlayer.classID, ref playerGenericObjectRef))
			{
				FPPlayer playerClassRef = (FPPlayer)playerGenericObjectRef;

				// Ignore Lilac's ball if playerControlOnly is true
				if (playerControlOnly && playerClassRef.state == playerClassRef.State_Ball)
					continue;

				if (FPCollision.CheckAABB(this, cRect, playerGenericObjectRef, playerClassRef.hbTouch))
				{
					SpriteRenderer[] playerSprites = playerClassRef.GetComponentsInChildren<SpriteRenderer>();
					// -999 marks "no plane chosen". Every branch assigns a plane, so the check
					// below only fails when a plane itself is -999 or lower.
					int spriteLayerSortOrder = -999;

					// Ties go to the bottom row and the right column: a player exactly level with
					// the centre uses a bottom plane, and one exactly at its x uses a right plane.
					if (playerGenericObjectRef.position.y > position.y)
					{
						if (playerGenericObjectRef.position.x < position.x)
							spriteLayerSortOrder = topLeftPlane;
						else
							spriteLayerSortOrder = topRightPlane;
					}
					else
					{
						if (playerGenericObjectRef.position.x < position.x)
							spriteLayerSortOrder = bottomLeftPlane;
						else
							spriteLayerSortOrder = bottomRightPlane;
					}

					if (spriteLayerSortOrder > -999)
					{
						if (playerSprites.Length > 0)
						{
							for (int i = 0; i < playerSprites.Length; i++)
							{
								playerSprites[i].sortingOrder = spriteLayerSortOrder;
							}
						}
					}
				
				}

			}

			// Affect other objects
			if (affectedObjects.Length > 0)
			{
				for (int i = 0; i < affectedObjects.Length; i++)
				{
					if (affectedObjects[i] != null)
					{
						// Quadrants for listed objects follow the same tie rules as for players.
						if (FPCollision.CheckAABB(this, cRect, affectedObjects[i], hbStandard))
						{
							SpriteRenderer[] affectedObjectSprites = affectedObjects[i].GetComponentsInChildren<SpriteRenderer>();
							int spriteLayerSortOrder = -999;

							if (affectedObjects[i].position.y > position.y)
							{
								if (affectedObjects[i].position.x < position.x)
									spriteLayerSortOrder = topLeftPlane;
								else
									spriteLayerSortOrder = topRightPlane;
							}
							else
							{
								if (affectedObjects[i].position.x < position.x)
									spriteLayerSortOrder = bottomLeftPlane;
								else
									spriteLayerSortOrder = bottomRightPlane;
							}

							if (spriteLayerSortOrder > -999)
							{
								if (affectedObjectSprites.Length > 0)
								{
									for (int j = 0; j < affectedObjectSprites.Length; j++)
									{
										affectedObjectSprites[j].sortingOrder = spriteLayerSortOrder;
									}
								}
							}
						}
					}
				}
			}
		}
	}

}
