using UnityEngine;

public class FPCameraHotspot : MonoBehaviour {
	[Header("Hotspot Settings")]
	public Vector2 range;
	public float playerBias = 3;
	public float followBreakDistance = 1000;
	private float playerBiasCurrent = 500F;

	public float exitOffset = 0;	//How far past the edge must the player go before it kicks out of bounds, use to create room for early enters
	//For providing camera with room before entering the region so it can scroll to it rather than snap to it.
	public float entryOffsetLeft;
	public float entryOffsetRight;
	public float entryOffsetTop;
	public float entryOffsetBottom;

	//For providing camera with room for its new edges, causing it to scroll towards the hotspot before setting a edge to align with it.
	//Only works with cameras that's default bias is pointing away from that direction.
	public float extraEdgeRangeLeft = 0;
	public float extraEdgeRangeRight = 0;
	public float extraEdgeRangeTop;
	public float extraEdgeRangeBottom;

	public int priority;
	public bool deactivateOnNPCTalk = false;

	[Header("Borders")]
	public bool left;
	public bool right;
	public bool top;
	public bool bottom;
	public bool instantChange = false;	//Ignores Transition Code, use when you want an instantaneous boundary change.

	[Header("Boundary Changes")]
	public bool changeBoundaries = false; //When true, changes the boundary to whatever is declared on xsize and ysize
	public float xSize;
	public float ySize;

	[Header("Camera Offset")]
	public Vector2 cameraMovement;
	public Vector2 cameraMovementOffset;
	public Vector2 cameraMovementSpeed;
	public Transform cameraTarget;//Where the camera goes when it is looking at it
	public bool followTargetX;
	public bool followTargetY;
	public bool zoomOut;

	private int updateBuffer = 0;

	//Private variables
	[HideInInspector] public float edgeLeft;
	[HideInInspector] public float edgeRight;
	[HideInInspector] public float edgeTop;
	[HideInInspector] public float edgeBottom;

	private bool playerInRange;
	private bool needsSetCameraRefreshed;

	//Editor
	void OnDrawGizmos() {
		Gizmos.color = new Color(0, 0, 0, .5f);
		Gizmos.DrawCube(transform.position, new Vector3(16 * 3, 16 * 3, 1));

		//Camera Edge Position
		Vector3 LT;
		Vector3 RB;
		LT.z = transform.position.z + .5f;
		RB.z = transform.position.z + .5f;

		//Extended
		Gizmos.color = new Color(.5f, 1, 0, .5f);

		//Top Border
		LT.x = transform.position.x - range.x - extraEdgeRangeLeft;
		LT.y = transform.position.y + range.y + extraEdgeRangeTop;
		RB.x = transform.position.x + range.x + extraEdgeRangeRight;
		RB.y = LT.y;
		Gizmos.DrawLine(LT, RB);

		//Left Border
		RB.x = LT.x;
		RB.y = transform.position.y - range.y - extraEdgeRangeBottom;
		Gizmos.DrawLine(LT, RB);
		
		//Right Border
		LT.x = transform.position.x + range.x + extraEdgeRangeRight;
		LT.y = RB.y;
		Gizmos.DrawLine(LT, RB);

		//Bottom border
		RB.x = LT.x;
		RB.y = transform.position.y + range.y + extraEdgeRangeTop;
		Gizmos.DrawLine(LT, RB);

		//Player Entry Offsets
		Gizmos.color = new Color(1, .5f, 0, .5f);
		//Top Border
		LT.x = transform.position.x - range.x + entryOffsetLeft;
		LT.y = transform.position.y + range.y - entryOffsetTop;
		RB.x = transform.position.x + range.x - entryOffsetRight;
		RB.y = LT.y;
		Gizmos.DrawLine(LT, RB);
		
		//Left Border
		RB.x = LT.x;
		RB.y = transform.position.y - range.y + entryOffsetBottom;
		Gizmos.DrawLine(LT, RB);
		
		//Right Border
		LT.x = transform.position.x + range.x - entryOffsetRight;
		LT.y = RB.y;
		Gizmos.DrawLine(LT, RB);
		
		//Bottom border
		RB.x = LT.x;
		RB.y = transform.position.y + range.y - entryOffsetTop;
		Gizmos.DrawLine(LT, RB);

		Gizmos.color = new Color(1, 1, 0, .5f);
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}

	void Start ()
	{
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;
	}
	
	void LateUpdate ()
	{
		if (FPCamera.stageCamera.targetPlayer == null) {
			return;
		}

		CheckPlayerPositionAndSetCameraRequest ();
	}

	//--Does this every frame.
	void CheckPlayerPositionAndSetCameraRequest() {
		if (FPCamera.stageCamera.targetPlayer == null) {
			return;
		}

		//--ON ENTER
		if(playerInRange == false) {
			if(FPCamera.stageCamera.targetPlayer.position.x > edgeLeft + entryOffsetLeft &&
			  FPCamera.stageCamera.targetPlayer.position.x < edgeRight - entryOffsetRight &&
			   FPCamera.stageCamera.targetPlayer.position.y > edgeBottom + entryOffsetBottom &&
			   FPCamera.stageCamera.targetPlayer.position.y < edgeTop - entryOffsetTop) {
				//Entering Hotbox
				playerInRange = true;
			}
		}

		//--ON HOTBOX
		if (playerInRange) {
			// While the NPC controller is out of its default state, this hotspot withdraws its
			// request instead of holding the camera.
			if(deactivateOnNPCTalk && NPCController.stage != null && NPCController.stage.state != NPCController.stage.State_Default) {
				//Don't try setting it, remove previous and lower priority requests if it's already set
				FPCamera.stageCamera.ResetRequestCameraHotspot(this);
			}
			else {
				FPCamera.stageCamera.SetRequestCameraHotspot (this);
			}


			//--ON EXIT
			if(exitOffset != 0) {
				if(FPCamera.stageCamera.targetPlayer.position.x < edgeLeft - exitOffset ||
				   FPCamera.stageCamera.targetPlayer.position.x > edgeRight + exitOffset ||
				   FPCamera.stageCamera.targetPlayer.position.y < edgeBottom - exitOffset ||
				   FPCamera.stageCamera.targetPlayer.position.y > edgeTop + exitOffset) {
					playerInRange = false;	
					FPCamera.stageCamera.ResetRequestCameraHotspot (this);
				}
			}
			else {
				if(FPCamera.stageCamera.targetPlayer.position.x < edgeLeft ||
				   FPCamera.stageCamera.targetPlayer.position.x > edgeRight ||
				   FPCamera.stageCamera.targetPlayer.position.y < edgeBottom ||
				   FPCamera.stageCamera.targetPlayer.position.y > edgeTop) {
					playerInRange = false;	
					FPCamera.stageCamera.ResetRequestCameraHotspot (this);
				}
			}
		}
	}

	public void ApplyHotspotUpdate() {
		if (FPCamera.stageCamera.targetPlayer == null) 
			return;

		//Camera Move
		if (cameraMovement.x != 0) {
			if(cameraMovementSpeed.x != 0) {
				// Oscillates the camera by cameraMovement using platformTimer in degrees scaled by
				// speed; with speed zero the offset alone fixes a constant phase.
				FPCamera.stageCamera.movementX = Mathf.Sin (Mathf.Deg2Rad * ((FPStage.platformTimer * cameraMovementSpeed.x) + cameraMovementOffset.x)) * cameraMovement.x;
			}
			else if(cameraMovementOffset.x != 0) {
				FPCamera.stageCamera.movementX = Mathf.Sin(Mathf.Deg2Rad * cameraMovementOffset.x) * cameraMovement.x;
			}
			else {
				FPCamera.stageCamera.movementX = cameraMovement.x;
			}
		} else {
			FPCamera.stageCamera.movementX = 0;
		}

		if (cameraMovement.y != 0) {
			if(cameraMovementSpeed.y != 0) {
				FPCamera.stageCamera.movementY = Mathf.Sin (Mathf.Deg2Rad * ((FPStage.platformTimer * cameraMovementSpeed.y) + cameraMovementOffset.y)) * cameraMovement.y;
			}
			else if(cameraMovementOffset.y != 0) {
				FPCamera.stageCamera.movementY = Mathf.Sin(Mathf.Deg2Rad * cameraMovementOffset.y) * cameraMovement.y;
			}
			else {
				FPCamera.stageCamera.movementY = cameraMovement.y;
			}
		}
		else {
			FPCamera.stageCamera.movementY = 0;
		}

		// Zoom is only requested while the followed player is active in the hierarchy.
		if(zoomOut && FPStage.GetActiveInHierarchy(FPCamera.stageCamera.targetPlayer.gameObject)) 
			FPCamera.stageCamera.RequestZoom(FPCamera.stageCamera.GetStandardZoomIncrementedValue(), FPCamera.ZoomPriority_VeryHigh);

		//Jump to location (if set)
		if (cameraTarget != null) {
			if(cameraTarget.gameObject.activeInHierarchy) {
				Vector2 currentDelta = (Vector2)cameraTarget.transform.position - (Vector2)FPCamera.stageCamera.targetPlayer.transform.position;

				if(currentDelta.sqrMagnitude < (followBreakDistance * followBreakDistance)) {
					// Blend factor is 0.8 raised to 1/deltaTime, so the ease toward playerBias
					// depends on frame time; with deltaTime 1 it takes 80% of the old value.
					playerBiasCurrent = Mathf.Lerp(playerBiasCurrent, playerBias, Mathf.Pow(.8f, 1/FPStage.deltaTime));
					// Never lets the bias drop below playerBias; it falls at most one unit per
					// deltaTime step.
					playerBiasCurrent = Mathf.Max(playerBiasCurrent - (1 * FPStage.deltaTime), playerBias);
					
					float xEdgeBuffer = FPCamera.stageCamera.xSize;
					float xVisualBuffer = (xEdgeBuffer/9);
					// A larger bias shrinks the look offset; playerBiasCurrent starts at 500, so
					// early offsets are small, e.g. a delta of 200 gives 0.4.
					float xOffset = currentDelta.x / (playerBiasCurrent);
					
					float yEdgeBuffer = FPCamera.stageCamera.ySize;
					float yVisualBuffer = (yEdgeBuffer/5);
					float yOffset = currentDelta.y / (playerBiasCurrent);
					
					FPCamera.stageCamera.targetPlayer.manualCamera = true;
					// Offset is kept within half the camera size minus a ninth of it; with xSize
					// 360 that is -140 to 140.
					if(followTargetX) FPCamera.stageCamera.lookOffsetX = Mathf.Clamp(xOffset, (-xEdgeBuffer/2) + xVisualBuffer, (xEdgeBuffer/2) - xVisualBuffer);
					else FPCamera.stageCamera.lookOffsetX = 0;

					// Vertically a fifth is reserved instead, so with ySize 240 the range is -72
					// to 72.
					if(followTargetY) FPCamera.stageCamera.lookOffsetY = Mathf.Clamp(yOffset, (-yEdgeBuffer/2) + yVisualBuffer, (yEdgeBuffer/2) - yVisualBuffer);
					else FPCamera.stageCamera.lookOffsetY = 0;
				} else {
					// Beyond followBreakDistance the bias resets so the next approach eases in
					// again from 500.
					playerBiasCurrent = 500F;
					FPCamera.stageCamera.targetPlayer.manualCamera = false;
				}
			}

			// Keeps the top boundary pinned each update so an instant change is not eased back.
			if(instantChange && top) {
				FPCamera.stageCamera.yBoundaryT = edgeTop + extraEdgeRangeTop;
			}
		}
	}

	public void SetCamera() {
		//--Set based who's walking
		FPCamera.stageCamera.enforceBoundaryL = false;
		FPCamera.stageCamera.enforceBoundaryR = false;
		FPCamera.stageCamera.enforceBoundaryT = false;
		FPCamera.stageCamera.enforceBoundaryB = false;

		//Setting .newxboundaryL will tell the camera to slowly slide to such a position, their CAP is set in xBoundaryL
		if (left) {
			FPCamera.stageCamera.newXboundaryL = edgeLeft - extraEdgeRangeLeft;
		}
		
		if (right) { 
			FPCamera.stageCamera.newXboundaryR = edgeRight + extraEdgeRangeRight;
		}

		if (top) {
			FPCamera.stageCamera.newYboundaryT = edgeTop + extraEdgeRangeTop;
		}
		
		if (bottom) {
			FPCamera.stageCamera.newYboundaryB = edgeBottom - extraEdgeRangeBottom;
		}

		// Writing the cap values as well as the new targets skips the slide entirely.
		if (instantChange) {
			if(left) FPCamera.stageCamera.xBoundaryL = edgeLeft - extraEdgeRangeLeft;
			if(right) FPCamera.stageCamera.xBoundaryR = edgeRight + extraEdgeRangeRight;
			if(top) FPCamera.stageCamera.yBoundaryT = edgeTop + extraEdgeRangeTop;
			if(bottom) FPCamera.stageCamera.yBoundaryB = edgeBottom - extraEdgeRangeBottom;
		}

		//Setting changeBoundaries will allow the Parallax Layers' boundary to change
		//This is specifically for if you are shifting to another screen, check if it's set otherwise you might get problems when
		//you shift from a layer that's specifically set different from what the level is.
		if(changeBoundaries) {
			for(int i=0; i < FPCamera.stageCamera.parallaxLayers.Length; i++) {
				if(FPCamera.stageCamera.parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
					FPCamera.stageCamera.parallaxLayers[i].xSize = xSize;
					// The FG_PLANE layer stores its vertical size negated.
					FPCamera.stageCamera.parallaxLayers[i].ySize = -ySize;
				}
			}
		}

		// Cleared here so SetRange can flag that the camera must be set again with the new edges.
		needsSetCameraRefreshed = false;
	}

	public bool GetNeedsSetCameraRefreshed() {
		return needsSetCameraRefreshed;
	}

	public void SetRange(float x, float y) {
		range = new Vector2 (x, y);
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;

		// Forces the enter check to rerun against the new edges in the same call.
		playerInRange = false; //Reset
		needsSetCameraRefreshed = true;
		CheckPlayerPositionAndSetCameraRequest ();
	}

	public void RestoreCamera() {
		//Reset Settings, we don't reset  yBoundaryT because that does it pretty quickly
		FPPlayer player = FPCamera.stageCamera.targetPlayer;
		if (player == null) {
			// Falls back to the stage's player so the reset still applies when the camera has no
			// target.
			player = FPStage.currentStage.GetPlayerInstance_FPPlayer();
		}

		for(int i=0; i < FPCamera.stageCamera.parallaxLayers.Length; i++) {
			if(FPCamera.stageCamera.parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE) {
				FPCamera.stageCamera.parallaxLayers[i].xSize = FPCamera.stageCamera.parallaxLayers[i].GetOriginalSizeX();
				FPCamera.stageCamera.parallaxLayers[i].ySize = FPCamera.stageCamera.parallaxLayers[i].GetOriginalSizeY();
			}
		}

		if (player != null) {
			player.manualCamera = false;

			float distance;
			if(exitOffset != 0) {
				// Positive distance is how far the player lies outside the exit box along the
				// worst axis; inside, it is negative.
				distance = Mathf.Max (
					player.position.x - (edgeRight + exitOffset),
					(edgeLeft - exitOffset) - player.position.x,
					player.position.y - (edgeTop + exitOffset),
					(edgeBottom - exitOffset) - player.position.y
					);
			}
			else { 
				distance = Mathf.Max (
					player.position.x - edgeRight,
					edgeLeft - player.position.x,
					player.position.y - edgeTop,
					edgeBottom - player.position.y
					);
			}

			// Under 100 units the camera eases to its boundaries; farther away it jumps.
			if (distance < 100) {//If close enough, ease
				FPCamera.stageCamera.SetBoundaries(true);
			} else {//If too far away, warp
				FPCamera.stageCamera.SetBoundaries(false);
			}
		}


		FPCamera.stageCamera.movementX = 0;
		FPCamera.stageCamera.movementY = 0;
	}
}
