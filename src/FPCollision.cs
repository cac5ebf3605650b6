/*
 * Tests overlap between game objects' hitboxes, and sweeps hitboxes or circles through the 2D
 * physics scene to detect terrain. The CheckAABB overloads compare axis-aligned boxes placed at
 * each object's position. The CheckOOBB overloads all funnel into one method that handles rotated
 * boxes, using a circle broadphase, a corner-containment test and segment intersection. The
 * terrain checks cast from where the object was one frame ago, share the one-slot rayResult buffer
 * and read it straight after the cast. SolidAABB pushes object B out of object A along the shorter
 * axis and returns which side of A it ended on.
 */
using UnityEngine;

public static class FPCollision{

	/// <summary>
	/// Side codes returned by SolidAABB, which returns 0 when B is not pushed out on either axis.
	/// </summary>
	public const int SIDE_TOP = 1;
	public const int SIDE_LEFT = 2;
	public const int SIDE_RIGHT = 3;
	public const int SIDE_BOTTOM = 4;

	/// <summary>
	/// Both boxes are offsets from their object's position, with y growing upward (top &gt;
	/// bottom). Returns false if either box is disabled, or if checkLayers is set and the layers
	/// differ.
	/// </summary>
	public static bool CheckAABB (FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB, bool checkLayers = false, bool ignoreScaleA = false, bool ignoreScaleB = false)
	{
		if (!rectA.enabled || !rectB.enabled) {
			return false;
		}

		if (checkLayers && objectA.collisionLayer != objectB.collisionLayer) {
			return false;
		}

		// A negative x scale mirrors the box about the object's origin, so left -2, right 6
		// becomes left -6, right 2.
		if (!ignoreScaleA && objectA.scale.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}

		if (!ignoreScaleB && objectB.scale.x < 0) {
			float temp = rectB.left;
			rectB.left = -rectB.right;
			rectB.right = -temp;
		}

		// The comparisons are strict, so boxes that only touch do not overlap: A at x 0 with right
		// 10 against B at x 10 with left 0 gives 10 > 10, which is false.
		if (objectA.position.x + rectA.left < objectB.position.x + rectB.right
		   && objectA.position.x + rectA.right > objectB.position.x + rectB.left
		   && objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
		   && objectA.position.y + rectA.bottom < objectB.position.y + rectB.top) {

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same test, but box A comes from raw extents, which are never mirrored by scale and have no
	/// enabled flag.
	/// </summary>
	public static bool CheckAABB (FPBaseObject objectA, float leftA, float topA, float rightA, float bottomA, FPBaseObject objectB, FPHitBox rectB, bool checkLayers = false, bool ignoreScaleB = false)
	{
		if (!rectB.enabled) {
			return false;
		}

		if (checkLayers && objectA.collisionLayer != objectB.collisionLayer) {
			return false;
		}

		if (!ignoreScaleB && objectB.scale.x < 0) {
			float temp = rectB.left;
			rectB.left = -rectB.right;
			rectB.right = -temp;
		}

		if (objectA.position.x + leftA < objectB.position.x + rectB.right
			&& objectA.position.x + rightA > objectB.position.x + rectB.left
			&& objectA.position.y + topA > objectB.position.y + rectB.bottom
			&& objectA.position.y + bottomA < objectB.position.y + rectB.top) {

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Mirror of the overload above, with B as the raw-extent box.
	/// </summary>
	public static bool CheckAABB (FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, float leftB, float topB, float rightB, float bottomB, bool checkLayers = false, bool ignoreScaleA = false)
	{
		if (!rectA.enabled) {
			return false;
		}

		if (checkLayers && objectA.collisionLayer != objectB.collisionLayer) {
			return false;
		}

		if (!ignoreScaleA && objectA.scale.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}
		
		if (objectA.position.x + rectA.left < objectB.position.x + rightB
		    && objectA.position.x + rectA.right > objectB.position.x + leftB
		    && objectA.position.y + rectA.top > objectB.position.y + bottomB
		    && objectA.position.y + rectA.bottom < objectB.position.y + topB) {
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Both boxes are raw extents, so only the layer filter can reject the pair early.
	/// </summary>
	public static bool CheckAABB (FPBaseObject objectA, float leftA, float topA, float rightA, float bottomA, FPBaseObject objectB, float leftB, float topB, float rightB, float bottomB, bool checkLayers = false)
	{
		if (checkLayers && objectA.collisionLayer != objectB.collisionLayer) {
			return false;
		}


		if (objectA.position.x + leftA < objectB.position.x + rightB
		    && objectA.position.x + rightA > objectB.position.x + leftB
		    && objectA.position.y + topA > objectB.position.y + bottomB
		    && objectA.position.y + bottomA < objectB.position.y + topB) {
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Pairs of corner indices, one pair per box edge, for corners ordered top-left, top-right,
	/// bottom-left, bottom-right: top 0-1, left 0-2, right 1-3, bottom 2-3.
	/// </summary>
	private static int[] boxIndices = new int[8] {0, 1, 0, 2, 1, 3, 2, 3};

	/// <summary>
	/// Single-slot hit buffer shared by every cast in this class; each cast overwrites it, so at
	/// most one hit is ever reported.
	/// </summary>
	private static RaycastHit2D[] rayResult = new RaycastHit2D[1];

	/// <summary>
	/// Unpacks both objects and delegates to the full CheckOOBB overload.
	/// </summary>
	public static bool CheckOOBB (FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB, bool checkLayers = false, bool ignoreScaleA = false, bool ignoreScaleB = false)
	{
		return CheckOOBB (objectA.position, objectA.angle, objectA.useRotation, objectA.scale, objectA.collisionLayer, rectA, objectB.position, objectB.angle, objectB.useRotation, objectB.scale, objectB.collisionLayer, rectB, checkLayers, ignoreScaleA, ignoreScaleB);
	}

	public static bool CheckOOBB (FPBaseObject objectA, FPHitBox rectA, Vector2 positionB, float angleB, bool useRotationB, Vector3 scaleB, int collisionLayerB, FPHitBox rectB, bool checkLayers = false, bool ignoreScaleA = false, bool ignoreScaleB = false)
	{
		return CheckOOBB (objectA.position, objectA.angle, objectA.useRotation, objectA.scale, objectA.collisionLayer, rectA, positionB, angleB, useRotationB, scaleB, collisionLayerB, rectB, checkLayers, ignoreScaleA, ignoreScaleB);
	}

	/// <summary>
	/// Angles are in degrees and are applied only when the matching useRotation flag is set. The
	/// scale is read only for its x sign, which decides whether the box is mirrored.
	/// </summary>
	public static bool CheckOOBB (Vector2 positionA, float angleA, bool useRotationA, Vector3 scaleA, int collisionLayerA, FPHitBox rectA, Vector2 positionB, float angleB, bool useRotationB, Vector3 scaleB, int collisionLayerB, FPHitBox rectB, bool checkLayers = false, bool ignoreScaleA = false, bool ignoreScaleB = false)
	{
		if (!rectA.enabled || !rectB.enabled) {
			return false;
		}
		
		if (checkLayers && collisionLayerA != collisionLayerB) {
			return false;
		}
		

		if (!ignoreScaleA && scaleA.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}
		if (!ignoreScaleB && scaleB.x < 0) {
			float temp = rectB.left;
			rectB.left = -rectB.right;
			rectB.right = -temp;
		}

		// Broadphase quick check
		float broadLocalCircumcircleA = new Vector2(Mathf.Max(Mathf.Abs(rectA.left), Mathf.Abs(rectA.right)), Mathf.Max(Mathf.Abs(rectA.top), Mathf.Abs(rectA.bottom))).magnitude;
		float broadLocalCircumcircleB = new Vector2(Mathf.Max(Mathf.Abs(rectB.left), Mathf.Abs(rectB.right)), Mathf.Max(Mathf.Abs(rectB.top), Mathf.Abs(rectB.bottom))).magnitude;
		// Each radius is the distance from the origin to the farthest box corner; for left -3,
		// right 5, top 4, bottom -2 that is the length of (5, 4), about 6.4. Centres farther apart
		// than the sum of both radii cannot overlap.
		if ((positionA - positionB).sqrMagnitude > (broadLocalCircumcircleA + broadLocalCircumcircleB) * (broadLocalCircumcircleA + broadLocalCircumcircleB)) {
			return false;
		}

		// The corner order here has to match boxIndices.
		Vector2[] cornersA = new Vector2[4];
		Vector2[] cornersB = new Vector2[4];
		cornersA[0].x = rectA.left;
		cornersA[0].y = rectA.top;
		cornersA[1].x = rectA.right;
		cornersA[1].y = rectA.top;
		cornersA[2].x = rectA.left;
		cornersA[2].y = rectA.bottom;
		cornersA[3].x = rectA.right;
		cornersA[3].y = rectA.bottom;
		cornersB[0].x = rectB.left;
		cornersB[0].y = rectB.top;
		cornersB[1].x = rectB.right;
		cornersB[1].y = rectB.top;
		cornersB[2].x = rectB.left;
		cornersB[2].y = rectB.bottom;
		cornersB[3].x = rectB.right;
		cornersB[3].y = rectB.bottom;
		
		// The box with the smaller width plus height is moved into the other box's local frame.
		// After this, both corner arrays share one frame, and the edge test below relies on that.
		if (rectA.right - rectA.left + (rectA.top - rectA.bottom) > rectB.right - rectB.left + (rectB.top - rectB.bottom)) {
			
			// Rotate B's corners by B's angle, move them to world space, make them relative to A,
			// then undo A's rotation.
			if(useRotationB) {
				Quaternion rot = Quaternion.Euler(0,0,angleB);
				cornersB[0] = rot * cornersB[0];
				cornersB[1] = rot * cornersB[1];
				cornersB[2] = rot * cornersB[2];
				cornersB[3] = rot * cornersB[3];
			}
			
			cornersB[0] += positionB;
			cornersB[1] += positionB;
			cornersB[2] += positionB;
			cornersB[3] += positionB;
			
			cornersB[0] -= positionA;
			cornersB[1] -= positionA;
			cornersB[2] -= positionA;
			cornersB[3] -= positionA;
			
			if(useRotationA) {
				Quaternion rot = Quaternion.Euler(0,0,-angleA);
				cornersB[0] = rot * cornersB[0];
				cornersB[1] = rot * cornersB[1];
				cornersB[2] = rot * cornersB[2];
				cornersB[3] = rot * cornersB[3];
			}
			
			// A corner strictly inside the larger box proves overlap without the edge test.
			if (cornersB[0].x > rectA.left && cornersB[0].x < rectA.right && cornersB[0].y < rectA.top && cornersB[0].y > rectA.bottom) {
				return true;
			}
			if (cornersB[1].x > rectA.left && cornersB[1].x < rectA.right && cornersB[1].y < rectA.top && cornersB[1].y > rectA.bottom) {
				return true;
			}
			if (cornersB[2].x > rectA.left && cornersB[2].x < rectA.right && cornersB[2].y < rectA.top && cornersB[2].y > rectA.bottom) {
				return true;
			}
			if (cornersB[3].x > rectA.left && cornersB[3].x < rectA.right && cornersB[3].y < rectA.top && cornersB[3].y > rectA.bottom) {
				return true;
			}
			
		} else {
	
			// Same transform with roles swapped: A's corners are taken into B's local frame.
			if(useRotationA) {
				Quaternion rot = Quaternion.Euler(0,0,angleA);
				cornersA[0] = rot * cornersA[0];
				cornersA[1] = rot * cornersA[1];
				cornersA[2] = rot * cornersA[2];
				cornersA[3] = rot * cornersA[3];
			}
			
			cornersA[0] += positionA;
			cornersA[1] += positionA;
			cornersA[2] += positionA;
			cornersA[3] += positionA;
			
			cornersA[0] -= positionB;
			cornersA[1] -= positionB;
			cornersA[2] -= positionB;
			cornersA[3] -= positionB;
			
			if(useRotationB) {
				Quaternion rot = Quaternion.Euler(0,0,-angleB);
				cornersA[0] = rot * cornersA[0];
				cornersA[1] = rot * cornersA[1];
				cornersA[2] = rot * cornersA[2];
				cornersA[3] = rot * cornersA[3];
			}


			
			if (cornersA[0].x > rectB.left && cornersA[0].x < rectB.right && cornersA[0].y < rectB.top && cornersA[0].y > rectB.bottom) {
				return true;
			}
			if (cornersA[1].x > rectB.left && cornersA[1].x < rectB.right && cornersA[1].y < rectB.top && cornersA[1].y > rectB.bottom) {
				return true;
			}
			if (cornersA[2].x > rectB.left && cornersA[2].x < rectB.right && cornersA[2].y < rectB.top && cornersA[2].y > rectB.bottom) {
				return true;
			}
			if (cornersA[3].x > rectB.left && cornersA[3].x < rectB.right && cornersA[3].y < rectB.top && cornersA[3].y > rectB.bottom) {
				return true;
			}
		}
		
		// No contained corner was found, so test all 16 pairs of edges, four edges of each box,
		// for a crossing.
		for (int i = 0; i < 8; i += 2) {
			for (int j = 0; j < 8; j += 2) {
				if (CheckLineIntersection (cornersA[boxIndices[i]], cornersA[boxIndices[i + 1]], cornersB[boxIndices[j]], cornersB[boxIndices[j + 1]])) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Parametric test of segment p1-p2 against segment p3-p4. Each numerator is compared to the
	/// shared denominator instead of being divided by it, and both parameters must lie in [0, 1],
	/// ends included.
	/// </summary>
	private static bool CheckLineIntersection (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		Vector2 p2_p1 = p2 - p1;
		Vector2 p3_p4 = p3 - p4;
		Vector2 p1_p3 = p1 - p3;

		float p3_p4_cross_p1_p3 = p3_p4.y * p1_p3.x - p3_p4.x * p1_p3.y;
		float p1_p3_cross_p2_p1 = p2_p1.x * p1_p3.y - p2_p1.y * p1_p3.x;
		float p2_p1_cross_p3_p4 = p2_p1.y * p3_p4.x - p2_p1.x * p3_p4.y;

		// A zero denominator means the segments are parallel or collinear; these are always
		// reported as not crossing.
		if (p2_p1_cross_p3_p4 == 0) {
			return false;
		}

		// Checks that t = p3_p4_cross_p1_p3 / denominator is in [0, 1]. The comparisons flip for a
		// negative denominator. For p1 (0,0), p2 (2,0), p3 (1,-1), p4 (1,1), the denominator is 4
		// and the numerator 2, so t is 0.5.
		if (p2_p1_cross_p3_p4 > 0) {
			if (p3_p4_cross_p1_p3 < 0 || p3_p4_cross_p1_p3 > p2_p1_cross_p3_p4) {
				return false;
			}
		} else {
			if (p3_p4_cross_p1_p3 > 0 || p3_p4_cross_p1_p3 < p2_p1_cross_p3_p4) {
				return false;
			}
		}

		// Same range check for the parameter along p3-p4; in the example above its numerator is
		// also 2, so the segments cross at (1,0).
		if (p2_p1_cross_p3_p4 > 0) {
			if (p1_p3_cross_p2_p1 < 0 || p1_p3_cross_p2_p1 > p2_p1_cross_p3_p4) {
				return false;
			}
		} else {
			if (p1_p3_cross_p2_p1 > 0 || p1_p3_cross_p2_p1 < p2_p1_cross_p3_p4) {
				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// Compares squared distance with the squared sum of radii, strictly, so radii 3 and 4 at
	/// distance 7 give 49 &lt; 49, which is false.
	/// </summary>
	public static bool CheckCircle (FPBaseObject objectA, float radiusA, FPBaseObject objectB, float radiusB)
	{
		Vector2 position = objectA.position - objectB.position;
		float totalradius = radiusA + radiusB;
		if (position.x * position.x + position.y * position.y < totalradius * totalradius) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sweeps the hitbox from its position one frame earlier to its current position, rotated by
	/// the object's angle, and reports any collider hit in between.
	/// </summary>
	public static bool CheckTerrainOOBB (FPBaseObject objectA, FPHitBox rectA, bool ignoreScaleA = false)
	{
		if (!ignoreScaleA && objectA.scale.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}
		
		Vector2 boxCenter = new Vector2();
		Vector2 boxSize = new Vector2();
		// Steps back along velocity by one frame; at velocity (300, 0) and deltaTime 0.02 the cast
		// starts 6 units behind and travels 6 units.
		boxCenter.x = objectA.position.x + (rectA.left + rectA.right) / 2 - objectA.velocity.x * FPStage.deltaTime;
		boxCenter.y = objectA.position.y + (rectA.top + rectA.bottom) / 2 - objectA.velocity.y * FPStage.deltaTime;
		boxSize.x = rectA.right - rectA.left;
		boxSize.y = rectA.top - rectA.bottom;
		float maxDistance = Mathf.Sqrt(objectA.velocity.x * objectA.velocity.x + objectA.velocity.y * objectA.velocity.y) * FPStage.deltaTime;

		// collisionLayer is passed as the layer-mask argument of the cast.
		if (Physics2D.BoxCastNonAlloc (boxCenter, boxSize, objectA.angle, objectA.velocity, rayResult, maxDistance, objectA.collisionLayer) > 0) {

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// These overloads only fill defaults: a square side, no solids hack, and a size multiplier of
	/// 1.
	/// </summary>
	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, float colliderBoxSide, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, colliderBoxSide, colliderBoxSide, ignoreScaleA);
	}
	
	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, float colliderBoxSide, bool enableSolidsHack, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, colliderBoxSide, colliderBoxSide, enableSolidsHack, ignoreScaleA);
	}

	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, float colliderBoxWidth, float colliderBoxHeight, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, colliderBoxWidth, colliderBoxHeight, false, ignoreScaleA);
	}
	
	/// <summary>
	/// Builds an enabled box centred on the object from a width and height, e.g. 16 by 24 gives
	/// left -8, right 8, top 12, bottom -12.
	/// </summary>
	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, float colliderBoxWidth, float colliderBoxHeight, bool enableSolidsHack, bool ignoreScaleA = false)
	{
		FPHitBox colliderRect = new FPHitBox ();
		colliderRect.left = -colliderBoxWidth / 2;
		colliderRect.right = colliderBoxWidth / 2;
		colliderRect.top = colliderBoxHeight / 2;
		colliderRect.bottom = -colliderBoxHeight / 2;
		colliderRect.enabled = true;

		return CheckTerrainBoxThroughPlatforms (objectA, colliderRect, 1, enableSolidsHack, ignoreScaleA);
	}

	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, FPHitBox rectA, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, rectA, 1, ignoreScaleA);
	}

	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, FPHitBox rectA, bool enableSolidsHack, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, rectA, 1, enableSolidsHack, ignoreScaleA);
	}
	
	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, FPHitBox rectA, float hitBoxSizeMultiplier, bool ignoreScaleA = false)
	{
		return CheckTerrainBoxThroughPlatforms (objectA, rectA, hitBoxSizeMultiplier, false, ignoreScaleA);
	}

	/// <summary>
	/// Sweeps the box along the last frame's motion, then decides from the surface normal and the
	/// collider's tag whether the hit counts.
	/// </summary>
	public static bool CheckTerrainBoxThroughPlatforms (FPBaseObject objectA, FPHitBox rectA, float hitBoxSizeMultiplier, bool enableSolidsHack, bool ignoreScaleA = false)
	{
		if (!ignoreScaleA && objectA.scale.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}

		//Add the Speculative Collision Skin
		// http://www.box2d.org/2011/05/speculative-collision/
		if (hitBoxSizeMultiplier != 1) {
			// Grows each axis about its centre by the multiplier; width 20 with multiplier 1.5
			// gives 5 per side, so left -10, right 10 becomes -15, 15.
			float sizeAdjustment = (rectA.right - rectA.left) * (hitBoxSizeMultiplier - 1f) / 2;
			rectA.right = rectA.right + sizeAdjustment;
			rectA.left = rectA.left - sizeAdjustment;
			
			sizeAdjustment = (rectA.top - rectA.bottom) * (hitBoxSizeMultiplier - 1f) / 2;
			rectA.top = rectA.top + sizeAdjustment;
			rectA.bottom = rectA.bottom - sizeAdjustment;
		}
		
		Vector2 boxCenter = new Vector2();
		Vector2 boxSize = new Vector2();
		boxCenter.x = objectA.position.x + (rectA.left + rectA.right) / 2 - objectA.velocity.x * FPStage.deltaTime;
		boxCenter.y = objectA.position.y + (rectA.top + rectA.bottom) / 2 - objectA.velocity.y * FPStage.deltaTime;
		boxSize.x = rectA.right - rectA.left;
		boxSize.y = rectA.top - rectA.bottom;
		float maxDistance = Mathf.Sqrt (objectA.velocity.x * objectA.velocity.x + objectA.velocity.y * objectA.velocity.y) * FPStage.deltaTime;
		// The box is rotated to the direction of motion rather than to objectA.angle; velocity (0,
		// -1) gives atan2 of -90, which Repeat maps to 270.
		float angle = Mathf.Repeat (Mathf.Atan2 (objectA.velocity.y, objectA.velocity.x) * Mathf.Rad2Deg, 360);
		

		int castResult = Physics2D.BoxCastNonAlloc (boxCenter, boxSize, angle, objectA.velocity, rayResult, maxDistance, objectA.collisionLayer);		
		if (castResult > 0) {
			
			Vector2 normal = rayResult [0].normal;
			// A normal whose y is barely above zero is snapped to a horizontal unit vector so
			// near-flat walls do not count as floors.
			if (0 < normal.y && normal.y < 0.001f) {
				normal.y = 0;
				normal.x = Mathf.Round (normal.x);
			}
			Vector2 velocityDirection = objectA.velocity.normalized;
			// Likewise, a direction falling by less than 0.001 is treated as purely horizontal.
			if (-0.001f < velocityDirection.y && velocityDirection.y < 0) {
				velocityDirection.y = 0;
				velocityDirection.x = Mathf.Round (velocityDirection.x);
			}
			
			// A negative dot means the motion goes into the surface; tiny negatives are zeroed so
			// that grazing a surface does not count.
			float dot = Vector2.Dot (normal, velocityDirection);
			if (-0.001f < dot && dot < 0) {
				dot = 0;
			}
			// Platforms block only from above: the normal must point up and the motion must go
			// into it, so an object rising through a platform passes.
			if (rayResult [0].collider.tag == "Terrain Platform") {
				if (normal.y > 0 && dot < 0) {
					return true;
				}
			} else {
				// Without the hack, any other collider blocks. With it, a solid blocks only when
				// the motion goes into its surface.
				if (enableSolidsHack) {
					return dot < 0;
				}
				return true;
			}
			
		}

		return false;
	}

	/// <summary>
	/// Circle version of the swept check: it casts from one frame back along velocity and reports
	/// any hit, without filtering by tag.
	/// </summary>
	public static bool CheckTerrainCircle (FPBaseObject objectA, float radius)
	{
		Vector2 origin = new Vector2 ();
		origin.x = objectA.position.x - objectA.velocity.x * FPStage.deltaTime;
		origin.y = objectA.position.y - objectA.velocity.y * FPStage.deltaTime;
		float maxDistance = Mathf.Sqrt (objectA.velocity.x * objectA.velocity.x + objectA.velocity.y * objectA.velocity.y) * FPStage.deltaTime;

		if (Physics2D.CircleCastNonAlloc (origin, radius, objectA.velocity, rayResult, maxDistance, objectA.collisionLayer) > 0) {

			return true;
		}

		return false;
	}


	/// <summary>
	/// Zero direction and zero distance, so the cast covers only the circle at the given location.
	/// </summary>
	public static bool CheckTerrainCircle (Vector2 location, int collisionLayer, float radius)
	{
		Vector2 origin = new Vector2 ();
		float maxDistance = 0;
		origin.x = location.x;
		origin.y = location.y;
		
		if (Physics2D.CircleCastNonAlloc (origin, radius, new Vector2(0,0), rayResult, maxDistance, collisionLayer) > 0) {
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns the colliders touching a circle at a point. The buffer has one slot, so the array
	/// holds at most one collider, and it is empty when there is no hit.
	/// </summary>
	public static Collider2D[] GetTerrainAtPoint (Vector2 location, int collisionLayer, float radius)
	{
		Vector2 origin = new Vector2 ();
		origin.x = location.x;
		origin.y = location.y;
		
		int hits = Physics2D.CircleCastNonAlloc (origin, radius, new Vector2(0,0), rayResult, 0, collisionLayer);
		if(hits > 0) {

			Collider2D[] result = new Collider2D[hits];
			for(int i = 0; i < hits; ++i) {
				result[i] = rayResult[i].collider;
			}

			return result;
		}
		return new Collider2D[0];
	}

	public static bool CheckTerrainCircleThroughPlatforms (FPBaseObject objectA, float radius)
	{
		return CheckTerrainCircleThroughPlatforms (objectA, radius, false);
	}
	
	public static bool CheckTerrainCircleThroughPlatforms (FPBaseObject objectA, float radius, bool enableSolidsHack)
	{
		return CheckTerrainCircleThroughPlatforms(objectA.position,objectA.velocity,objectA.collisionLayer, radius, enableSolidsHack);
	}

	public static bool CheckTerrainCircleThroughPlatforms (Vector2 location, Vector2 velocity, int collisionLayer, float radius)
	{
		return CheckTerrainCircleThroughPlatforms (location, velocity, collisionLayer, radius, false);
	}

	/// <summary>
	/// Circle counterpart of CheckTerrainBoxThroughPlatforms, with the same snapping, platform and
	/// solids-hack rules, but taking position and velocity directly.
	/// </summary>
	public static bool CheckTerrainCircleThroughPlatforms (Vector2 location, Vector2 velocity, int collisionLayer, float radius, bool enableSolidsHack)
	{
		Vector2 origin = new Vector2 ();
		origin.x = location.x - velocity.x * FPStage.deltaTime;
		origin.y = location.y - velocity.y * FPStage.deltaTime;
		float maxDistance = Mathf.Sqrt (velocity.x * velocity.x + velocity.y * velocity.y) * FPStage.deltaTime;
		
		int castResult = Physics2D.CircleCastNonAlloc (origin, radius, velocity, rayResult, maxDistance, collisionLayer);
		if (castResult > 0) {
			
			Vector2 normal = rayResult [0].normal;
			if (0 < normal.y && normal.y < 0.001f) {
				normal.y = 0;
				normal.x = Mathf.Round (normal.x);
			}
			Vector2 velocityDirection = velocity.normalized;
			if (-0.001f < velocityDirection.y && velocityDirection.y < 0) {
				velocityDirection.y = 0;
				velocityDirection.x = Mathf.Round (velocityDirection.x);
			}
			
			float dot = Vector2.Dot (normal, velocityDirection);
			if (-0.001f < dot && dot < 0) {
				dot = 0;
			}
			if (rayResult [0].collider.tag == FPResources.STR_TAG_TERRAINPLATFORM) {
				if (normal.y > 0 && dot < 0) {
					return true;
				}
			} else {
				if (enableSolidsHack) {
					return dot < 0;
				}
				return true;
			}
			
		}
		
		return false;
	}

	/// <summary>
	/// Treats A as solid and moves B out of it along the axis that needs the shorter shift.
	/// Velocity into A is zeroed on that axis, and the side of A that B ends on is returned: for
	/// example, SIDE_TOP means B is resting above A.
	/// </summary>
	public static int SolidAABB (FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB, bool allowAlteringPosition = true, bool allowAlteringVelocity = true, bool ignoreScaleA = false, bool ignoreScaleB = false)
	{
		Vector2 newPositionX = objectB.position; // x-modified position
		Vector2 newPositionY = objectB.position; // y-modified position
		float resultDistanceX, resultDistanceY;
		int resultSideX = 0;
		int resultSideY = 0;

		if (!ignoreScaleA && objectA.scale.x < 0) {
			float temp = rectA.left;
			rectA.left = -rectA.right;
			rectA.right = -temp;
		}
		
		if (!ignoreScaleB && objectB.scale.x < 0) {
			float temp = rectB.left;
			rectB.left = -rectB.right;
			rectB.right = -temp;
		}

		// Shrinks A by 1 unit at top and bottom for the horizontal test, so B resting flush on A's
		// top or bottom is not taken as touching its side.
		rectA.top--;
		rectA.bottom++;

		//right
		if (objectB.position.x > objectA.position.x) {
			// B's centre is right of A's; if their edges meet or overlap, B's left edge is placed
			// on A's right edge. At x equal to A's, the else branch pushes left instead.
			if (objectB.position.x + rectB.left <= objectA.position.x + rectA.right
			  && objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
			  && objectA.position.y + rectA.bottom < objectB.position.y + rectB.top) {
				
				newPositionX.x = objectA.position.x + rectA.right - rectB.left;
				
				resultSideX = FPCollision.SIDE_RIGHT;
			}
			
		}  else if (objectB.position.x + rectB.right >= objectA.position.x + rectA.left
		            && objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
		            && objectA.position.y + rectA.bottom < objectB.position.y + rectB.top) {
			
			newPositionX.x = objectA.position.x + rectA.left - rectB.right;
			
			resultSideX = FPCollision.SIDE_LEFT;
		}
		
		// Restores the vertical extent and shrinks A by 1 unit at left and right, so the vertical
		// test ignores B pressed flush against a side.
		rectA.top++;
		rectA.bottom--;
		rectA.left++;
		rectA.right--;
		
		//up
		if (objectB.position.y > objectA.position.y) {
			if (objectB.position.y + rectB.bottom <= objectA.position.y + rectA.top
			  && objectA.position.x + rectA.left < objectB.position.x + rectB.right
			  && objectA.position.x + rectA.right > objectB.position.x + rectB.left) {
				
				
				newPositionY.y = objectA.position.y + rectA.top - rectB.bottom;
				
				resultSideY = FPCollision.SIDE_TOP;
			}
		}
		else if (objectB.position.y + rectB.top >= objectA.position.y + rectA.bottom
		         && objectA.position.x + rectA.left < objectB.position.x + rectB.right
		         && objectA.position.x + rectA.right > objectB.position.x + rectB.left) {
			
			newPositionY.y = objectA.position.y + rectA.bottom - rectB.top;
			
			resultSideY = FPCollision.SIDE_BOTTOM;
		}
		
		// Squared shift for each candidate; an axis with no collision keeps B's position and
		// scores 0.
		resultDistanceX = (newPositionX.x - objectB.position.x) * (newPositionX.x - objectB.position.x)
			+ (newPositionX.y - objectB.position.y) * (newPositionX.y - objectB.position.y);
		
		resultDistanceY = (newPositionY.x - objectB.position.x) * (newPositionY.x - objectB.position.x)
			+ (newPositionY.y - objectB.position.y) * (newPositionY.y - objectB.position.y);
		
		// The shorter shift wins, and ties go to the vertical result. For A at (0,0) with box ±16
		// and B at (22,20) with box ±8, the x shift is 2 and the y shift is 4, so B moves to x 24
		// and SIDE_RIGHT is returned.
		if (resultDistanceX < resultDistanceY) {
			// The x result is used only if it found a side, or if neither axis did; otherwise the
			// larger y shift is still preferred over the 0 from a missing x collision.
			if (resultSideX > 0 || resultSideY == 0) {
				
				if (allowAlteringPosition) {
					objectB.position = newPositionX;
				}
				
				// Only the velocity component heading back into A is cleared; motion away from A
				// is kept.
				if (allowAlteringVelocity) {
					switch (resultSideX) {
					case FPCollision.SIDE_LEFT:
						if (objectB.velocity.x > 0) {
							objectB.velocity.x = 0;
						}
						break;
					case FPCollision.SIDE_RIGHT:
						if (objectB.velocity.x < 0) {
							objectB.velocity.x = 0;
						}
						break;
					}
				}
				return resultSideX;
			} else {
				
				if (allowAlteringPosition) {
					objectB.position = newPositionY;
				}
				
				if (allowAlteringVelocity) {
					switch (resultSideY) {
					case FPCollision.SIDE_TOP:
						if (objectB.velocity.y < 0) {
							objectB.velocity.y = 0;
						}
						break;
					case FPCollision.SIDE_BOTTOM:
						if (objectB.velocity.y > 0) {
							objectB.velocity.y = 0;
						}
						break;
					}
				}
				
				return resultSideY;
			}
		} else {
			// With no collision on either axis this branch runs, B's position is rewritten
			// unchanged, and 0 is returned.
			if (resultSideY > 0 || resultSideX == 0) {
				
				if (allowAlteringPosition) {
					objectB.position = newPositionY;
				}
				
				if (allowAlteringVelocity) {
					switch (resultSideY) {
					case FPCollision.SIDE_TOP:
						if (objectB.velocity.y < 0) {
							objectB.velocity.y = 0;
						}
						break;
					case FPCollision.SIDE_BOTTOM:
						if (objectB.velocity.y > 0) {
							objectB.velocity.y = 0;
						}
						break;
					}
				}
				return resultSideY;
			} else {
				
				if (allowAlteringPosition) {
					objectB.position = newPositionX;
				}
				
				if (allowAlteringVelocity) {
					switch (resultSideX) {
					case FPCollision.SIDE_LEFT:
						if (objectB.velocity.x > 0) {
							objectB.velocity.x = 0;
						}
						break;
					case FPCollision.SIDE_RIGHT:
						if (objectB.velocity.x < 0) {
							objectB.velocity.x = 0;
						}
						break;
					}
				}
				return resultSideX;
			}
		}
	}

}
