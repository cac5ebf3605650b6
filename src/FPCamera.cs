/*
 * Drives a 2D stage's orthographic cameras. In Start it builds one child Camera for each
 * configured parallax layer plus a UI camera, and stores itself in the static stageCamera. Each
 * LateUpdate first picks the highest-priority active camera hotspot. UpdateCamera then follows the
 * target through a slack dead zone and applies look-ahead, shake and any zoom request. It also
 * glides the visible boundaries toward the pending newX/newY values, clamps the view box to them
 * and places every layer camera from that box. Other code steers it only through shared state:
 * zoom and hotspot requests, boundary and slack setters, and the look and movement fields, some of
 * which are consumed or reset during the next UpdateCamera.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPCamera : MonoBehaviour {

	/// <summary>
	/// Set to the last FPCamera whose Start ran. The static SetCameraTarget overloads and the
	/// standard zoom helpers read it instead of this, so they need a started camera.
	/// </summary>
	public static FPCamera stageCamera;
	
	// ============== SETTINGS  ==============
	
	// --Boundary Settings--
	// These are the camera boundaries.
	[Header("Boundary Settings")]
	public float xBoundaryL;	// Left blocked region
	public float xBoundaryR;	// Right blocked region
	public float yBoundaryT;	// Top blocked region
	public float yBoundaryB;	// Bottom blocked region

	/// <summary>
	/// Targets that the visible boundaries move toward. The player is clamped against these at once
	/// in UpdateCamera, while the view box uses the gliding xBoundaryL/R and yBoundaryT/B. A
	/// changed boundary therefore blocks the player before the screen edge reaches it.
	/// </summary>
	[HideInInspector] public float newXboundaryL;	// Pending left boundary change
	[HideInInspector] public float newXboundaryR;	// Pending right boundary change
	[HideInInspector] public float newYboundaryT;	// Pending top boundary change
	[HideInInspector] public float newYboundaryB;	// Pending bottom boundary change
	
	// Boundary limitation settings
	public bool enforceBoundaryT = false;	// Prevent Player from going above top boundary
	public bool enforceBoundaryB = false;	// Prevent Player from going below bottom boundary
	
	// Stored boundary lock settings
	private bool storedBoundaryL;
	private bool storedBoundaryR;
	private bool storedBoundaryT;
	private bool storedBoundaryB;

	// --Camera Shake Settings--
	[HideInInspector] public float screenShakeModifier = 1f;

	/// <summary>
	/// Speed added to the player's speed when a boundary widens. SetBoundaries sets 1 for a smooth
	/// move or infinity to snap. While any boundary is still widening, it grows by FPStage.frame
	/// every UpdateCamera, so the move speeds up.
	/// </summary>
	private float boundaryMoveSpeed = 1f;

	public float xBoundarySpeed = 1f;
	public float yBoundarySpeed = 1f;

	/// <summary>
	/// Unlike top and bottom, the horizontal limits are enforced by default. Start copies all four
	/// flags into the stored fields, and SetBoundaries restores them from there.
	/// </summary>
	public bool enforceBoundaryL = true;
	public bool enforceBoundaryR = true;
	
	/// <summary>
	/// Minimum step per call when a boundary narrows, so the proportional 10% glide cannot stall
	/// just short of its target.
	/// </summary>
	private static readonly float xBoundarySmoothingDeltaLimitL = 0.25f;
	private static readonly float xBoundarySmoothingDeltaLimitR = 0.25f;
	private static readonly float yBoundarySmoothingDeltaLimitT = 0.25f;
	private static readonly float yBoundarySmoothingDeltaLimitB = 0.25f;

	/// <summary>
	/// Hotspot whose SetCamera was last applied. ProcessCameraHotspotRequests calls its
	/// RestoreCamera before replacing it or once it has been destroyed.
	/// </summary>
	private FPCameraHotspot currentHotspot;

	public bool enableFallingKO;	// Is falling off screen enabled
	
	// --Screen Settings--
	[Header("Screen Settings")]
	public RenderTexture renderTarget;		// Target output render
	public RenderTexture lightingTarget;	// Lighting overlay output
	public RenderTexture uiTarget;			// UI overlay output
	
	/// <summary>
	/// Half the screen size, filled in Start. UpdateCamera treats xpos/ypos as the view centre and
	/// uses these to get the edges and the layer camera origins.
	/// </summary>
	public float xCenter;
	public float yCenter;
	/// <summary>
	/// Current dead-zone half-widths: the target may move this far, by absolute value, from
	/// xpos/ypos before the camera follows. They start at xSlack/ySlack, are changed by AddSlack,
	/// SetSlack and target switches, and are relaxed every UpdateCamera.
	/// </summary>
	private float xSlackActual;
	private float ySlackActual;

	[HideInInspector] public Camera lightingCamera;	// Camera outputting to the lighting effects layer

	/// <summary>
	/// Edges of the view box, computed by UpdateCamera after zoom and boundary clamping. Y grows
	/// upward, so top is greater than bottom.
	/// </summary>
	[HideInInspector] public float left;
	[HideInInspector] public float top;
	[HideInInspector] public float right;
	[HideInInspector] public float bottom;
	
	// --Look Settings--
	[Header("Look Settings")]
	[HideInInspector] public float lookX;
	[HideInInspector] public float lookY;

	/// <summary>
	/// Wanted look shift; lookX/lookY ease toward these each frame. lookOffsetY is reset to 0 at
	/// the end of every UpdateCamera, while lookOffsetX persists until the look-ahead logic changes
	/// it.
	/// </summary>
	[HideInInspector] public float lookOffsetX;
	[HideInInspector] public float lookOffsetY;
	
	/// <summary>
	/// Extra offset added to the final camera centre after boundary clamping, so it can push the
	/// view past the stage limits.
	/// </summary>
	[HideInInspector] public float movementX;
	[HideInInspector] public float movementY;


	/// <summary>
	/// Minimum slack reduction per call while following a target that is not a player.
	/// </summary>
	private static readonly float xSlackGlideDeltaMinLimit = 0.16666667f;
	private static readonly float ySlackGlideDeltaMinLimit = 0.16666667f;


	/// <summary>
	/// Minimum vertical look step per call, so lookY reaches lookOffsetY instead of approaching it
	/// forever.
	/// </summary>
	private static readonly float lookSmoothingMinLimit = 0.25f;

	[Header("Height Modifier")]
	public float heightOffset;		// How high the camera is in stage (affects the background a lot, so choose wisely)
	public float heightModifier;	// How much the background is angled
	
	/// <summary>
	/// Copied from parallaxLayers.Length in Start. The loops here use it, so layers added to the
	/// array later are ignored, and GetParallaxLayer returns null before Start.
	/// </summary>
	private int layerCount;			// How many layers of FG/BG are there
	
	public FPBaseObject target;		// Target object for the camera
	public FPPlayer targetPlayer;	// Player target for the camera
	
	// --Position Tracking--
	[HideInInspector] public float xpos;
	[HideInInspector] public float ypos;
	
	[HideInInspector] public float screenShake;		// Intensity of the camera shake.
	
	[HideInInspector] public float shakeX;	// Amount of horizontal camera shake.
	[HideInInspector] public float shakeY;	// Amount of vertical camera shake

	private Vector3 camResult;				// Reused vector to avoid allocations.

	private Camera uiCam;					// Camera for the UI

	/// <summary>
	/// Hotspots that asked to control the camera. Entries stay until ResetRequestCameraHotspot
	/// removes them, or until ProcessCameraHotspotRequests drops them once destroyed or inactive.
	/// </summary>
	private List<FPCameraHotspot> listRequestedCameraHotspots = new List<FPCameraHotspot>(2);

	// --Zooming Settings--
	[Header("Zooming Settings")]

	[SerializeField] protected float zoom = 1f;     // The zoom level of the camera
	/// <summary>
	/// Priorities for RequestZoom. Within one frame the highest-priority request wins, and on a tie
	/// the smaller zoom value wins.
	/// </summary>
	public static readonly float ZoomPriority_Low = 25f;
	public static readonly float ZoomPriority_Medium = 50f;
	public static readonly float ZoomPriority_High = 75f;
	public static readonly float ZoomPriority_VeryHigh = 100f;
	public float zoomMin = 0.5f;            // Min zoom given
	public float zoomMax = 2f;              // Max zoom given
	public float zoomSpeed = 0.1f;          // Power of the zoom given
	/// <summary>
	/// Pending request for the next UpdateCamera. A priority of negative infinity means none, so
	/// any finite priority beats it.
	/// </summary>
	protected float requestedZoomValue = 1f;
	protected float requestedZoomPriority = float.NegativeInfinity;

	[HideInInspector]
	public Color shadowTint = Color.clear;
	
	public float xSize = 640f;		// In-game screen width
	public float ySize = 360f;		// In-game screen height
	
	public float xSlack = 24f;		// How far the player can move before the camera starts to move
	public float ySlack = 48f;		// How far the player can move before the camera starts to move
	public float lookAheadSize = 64f; // How far the camera will shift to show the player ahead of time.
	public float lookUpSize = 64f;	// How far the camera will shift when the player looks up
	public float lookDownSize = -64f;// How far the camera will shift when the player looks down
	// --Parallax and Layer Settings--
	[Header("Parallax Settings")]
	public ParallaxLayer[] parallaxLayers = new ParallaxLayer[1];
	
	/// <summary>
	/// Editor drawing: outlines the first parallax layer's size from the origin, extending right
	/// and downward, and marks this object's position with a 48-unit black square.
	/// </summary>
	void OnDrawGizmos(){
		if(parallaxLayers.Length > 0){
			// --Boundary Box--
			Vector3 corner1 = new Vector3(0, 0, 0);
			Vector3 corner2 = new Vector3(parallaxLayers[0].xSize, 0, 0);
			Vector3 corner3 = new Vector3(0, -parallaxLayers[0].ySize, 0);
			Vector3 corner4 = new Vector3(parallaxLayers[0].xSize, -parallaxLayers[0].ySize, 0);
			Gizmos.color = new Color(1f, 1f, 1f, 0.75f);
			Gizmos.DrawLine (corner1, corner2); // Top line
			Gizmos.DrawLine (corner3, corner4); // Bottom line
			Gizmos.DrawLine (corner1, corner3); // Left line
			Gizmos.DrawLine (corner2, corner4); // Right line
		}
		// --Origin Point--
		Gizmos.color = new Color(0, 0, 0);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}
	
	/// <summary>
	/// Each layer's ySize is negated here, so layer heights follow the stage's downward-negative y
	/// axis from now on. Other code relying on stageCamera or the layer cameras needs this to have
	/// run.
	/// </summary>
	void Start(){
		stageCamera = this;
		
		// --Import Screen Size--
		xCenter = xSize * 0.5f;
		yCenter = ySize * 0.5f;
		
		xSlackActual = xSlack;
		ySlackActual = ySlack;
		
		layerCount = parallaxLayers.Length;
		
		// --Create a camera for each layer--
		bool hasLighting = false;
		// Each layer gets its own orthographic child camera limited to its layer mask. The Camera
		// depth is the negated layerDepth, so layers with a larger layerDepth render earlier,
		// behind the others.
		for(int i = 0; i < layerCount; i++){
			GameObject newCameraObject = new GameObject();
			newCameraObject.name = parallaxLayers[i].layerMask + " parallax layer Camera";
			newCameraObject.transform.parent = transform;
			parallaxLayers[i].cam = newCameraObject.AddComponent<Camera>();

			// Access the camera itself to give it settings
			parallaxLayers[i].cam.orthographic = true;
			parallaxLayers[i].cam.eventMask = (int)parallaxLayers[i].layerMask;
			parallaxLayers[i].cam.cullingMask = (int)parallaxLayers[i].layerMask;
			parallaxLayers[i].cam.nearClipPlane = -64f;
			parallaxLayers[i].cam.farClipPlane = 1024f;
			parallaxLayers[i].cam.orthographicSize = 180f;
			parallaxLayers[i].cam.depth = -parallaxLayers[i].layerDepth;
			
			// All non-lighting layers draw onto renderTarget without clearing, so they stack. The
			// lighting layer clears to shadowTint in its own texture and becomes lightingCamera.
			if(parallaxLayers[i].layerMask != StageLayerIDs.LIGHTING){ // Is not lighting
				parallaxLayers[i].cam.targetTexture = renderTarget; // Don't send to lighting render
				parallaxLayers[i].cam.clearFlags = CameraClearFlags.Nothing;	// Don't make layers clear.
			}else{ // Is lighting
				parallaxLayers[i].cam.targetTexture = lightingTarget; // Send to lighting render
				parallaxLayers[i].cam.clearFlags = CameraClearFlags.SolidColor;	// Make light layer clear
				parallaxLayers[i].cam.backgroundColor = shadowTint;
				lightingCamera = parallaxLayers[i].cam;
				hasLighting = true;
			}
			// The foreground plane camera's culling mask is replaced by a fixed mask rather than
			// its own layer alone.
			if(parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
			{
				parallaxLayers[i].cam.cullingMask = 3856;
			}
			
			// SetOriginalSize receives the height after it has been negated.
			parallaxLayers[i].ySize = -parallaxLayers[i].ySize;
			parallaxLayers[i].SetOriginalSize(parallaxLayers[i].xSize, parallaxLayers[i].ySize);
		}
		
		
		// Setup clear camera if possible
		if(parallaxLayers.Length > 0){ // Make the farthest camera clear others only if there is at least 1 layer
			// Finds the layer with the largest layerDepth, which is the first to render, and makes
			// only that camera clear the shared renderTarget. Because the search starts at -1, a
			// layer qualifies only when its layerDepth is above -1.
			int lowestClearCamera = -1;
			float lowestDepthNumber = -1;
			for(int i = 0; i < layerCount; i++){
				if(parallaxLayers[i].layerDepth > lowestDepthNumber){
					lowestDepthNumber = parallaxLayers[i].layerDepth;
					lowestClearCamera = i;
				}
			}
			if(lowestClearCamera > -1)
			{
				parallaxLayers[lowestClearCamera].cam.clearFlags = CameraClearFlags.SolidColor;
			}
		}
		
		
		// --Setup the UI camera--
		GameObject newUIcameraObject = new GameObject();
		// The UI camera is not parented to this object and gets a fixed position centred on the
		// screen rectangle; nothing here moves it when the stage scrolls.
		uiCam = newUIcameraObject.AddComponent<Camera>();
		newUIcameraObject.name = "UI display Camera";
		uiCam.orthographic = true;
		uiCam.eventMask = (int)StageLayerIDs.UI;
		uiCam.cullingMask = (int)StageLayerIDs.UI;
		uiCam.nearClipPlane = -64f;
		uiCam.farClipPlane = 256f;
		uiCam.orthographicSize = ySize * 0.5f;
		uiCam.depth = 1f;	// Make it render after other cameras to show up.
		uiCam.transform.position = new Vector3(xSize * 0.5f, ySize * -0.5f, -10);
		
		// Without lighting, the UI draws directly over the stage in renderTarget. With lighting,
		// it goes to its own uiTarget, cleared to transparent.
		if(!hasLighting){ // Render UI to display when there is no lighting.
			uiCam.targetTexture = renderTarget;
			uiCam.clearFlags = CameraClearFlags.Nothing;
		}else{	// Render UI to lighting pass
			uiCam.targetTexture = uiTarget;
			uiCam.clearFlags = CameraClearFlags.SolidColor;
			uiCam.backgroundColor = Color.clear;
		}

        // Equal left and right boundaries are replaced by the FG_PLANE width, for both the current
        // and pending values. For example, an FG_PLANE 1280 wide gives 0 and 1280. With no
        // FG_PLANE layer, the boundaries stay equal.
        if (xBoundaryL == xBoundaryR)
        {
            for (int i = 0; i < layerCount; i++)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    xBoundaryL = 0;
                    xBoundaryR = parallaxLayers[i].xSize;
                    newXboundaryL = 0;
                    newXboundaryR = parallaxLayers[i].xSize;
                    break;
                }
            }
        }

        // Same for the vertical pair, using the negated height: an FG_PLANE with ySize 720 gives
        // top 0 and bottom -720.
        if (yBoundaryT == yBoundaryB)
        {
            for (int i = 0; i < layerCount; i++)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    yBoundaryT = 0;
                    yBoundaryB = parallaxLayers[i].ySize;
                    newYboundaryT = 0;
                    newYboundaryB = parallaxLayers[i].ySize;
                    break;
                }
            }
        }

		// Store original boundary lock settings
		storedBoundaryL = enforceBoundaryL;
		storedBoundaryR = enforceBoundaryR;
		storedBoundaryT = enforceBoundaryT;
		storedBoundaryB = enforceBoundaryB;

		// The saved filtering mode is read only when UpdateScreenFilter is called, here and by any
		// later caller.
		UpdateScreenFilter();
	}

	/// <summary>
	/// Builds an extra camera, not parented here, that matches a layer's depth and mask, also culls
	/// layer 28, and draws into the given texture without clearing. It reads layer.cam, so it needs
	/// a layer set up by Start. Nothing here moves it afterwards; UpdateCamera only resizes it when
	/// it is stored as the layer's cutoutcam or causticscam.
	/// </summary>
	public Camera CreateNewCamera(ParallaxLayer layer, RenderTexture target)
	{
		GameObject newCameraObject = new GameObject();
		newCameraObject.name = "LightingCamLayer" + layer.ToString();

		Camera newCamera = newCameraObject.AddComponent<Camera>();
		newCamera.orthographic = true;
		newCamera.eventMask = (int)layer.layerMask;
		newCamera.cullingMask = (int)layer.layerMask | (1 << 28);
		newCamera.nearClipPlane = -64f;
		newCamera.farClipPlane = 1024f;
		newCamera.orthographicSize = 180f;
		newCamera.depth = layer.cam.depth;
		newCamera.targetTexture = target;
		newCamera.clearFlags = CameraClearFlags.Nothing;
		newCamera.backgroundColor = Color.clear;

		return newCamera;
	}

	/// <summary>
	/// Linear search that returns the first layer whose layerMask equals the given ID, or null if
	/// none matches or Start has not yet set layerCount.
	/// </summary>
	public ParallaxLayer GetParallaxLayer(StageLayerIDs layer)
	{
		for(int i = 0; i < layerCount; i++)
		{
			if(parallaxLayers[i].layerMask == layer)
			{
				return parallaxLayers[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Resets the pending boundaries to the full FG_PLANE extents and restores the enforce flags
	/// recorded in Start. Only widening moves depend on smooth: false snaps them on the next
	/// UpdateCamera, and true lets them glide from speed 1. A pending boundary that moved inward
	/// still glides by the 10% rule. With no FG_PLANE layer, the pending values are left unchanged.
	/// </summary>
	public void SetBoundaries(bool smooth = false)
    {
        {
            for (int i = 0; i < layerCount; i++)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
					newXboundaryL = 0;
                    newXboundaryR = parallaxLayers[i].xSize;
                    break;
                }
            }
            
            for (int i = 0; i < layerCount; i++)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    newYboundaryT = 0;
                    newYboundaryB = parallaxLayers[i].ySize;
                    break;
                }
            }
        }

		if(smooth)
		{
			boundaryMoveSpeed = 1f;
		}
		else
		{
			boundaryMoveSpeed = float.PositiveInfinity;
		}

		// Restore forced boundaries
		enforceBoundaryL = storedBoundaryL;
		enforceBoundaryR = storedBoundaryR;
		enforceBoundaryT = storedBoundaryT;
		enforceBoundaryB = storedBoundaryB;
	}
	
	/// <summary>
	/// Widens the dead zone; the vertical part also subtracts lookOffsetY. Both results are clamped
	/// to plus or minus the screen size: with xSize 640, adding 1000 to a slack of 24 leaves 640.
	/// </summary>
	public void AddSlack(float x, float y){
		xSlackActual += x;
		ySlackActual += y - lookOffsetY;
		
		xSlackActual = Mathf.Max(-xSize, Mathf.Min(xSlackActual, xSize));
		ySlackActual = Mathf.Max(-ySize, Mathf.Min(ySlackActual, ySize));
	}
    
	/// <summary>
	/// Sets the dead zone directly without clamping. UpdateCamera then relaxes it toward
	/// xSlack/ySlack for a player target, or toward 0 for other targets.
	/// </summary>
	public void SetSlack(float x, float y)
    {
        xSlackActual = x;
        ySlackActual = y;
    }

    /// <summary>
    /// Finds an object by name and makes it the target. Either reference becomes null when the
    /// object lacks that component, and nothing happens if no object has the name. Unlike the
    /// GameObject overload, slack and look state are kept.
    /// </summary>
    public static void SetCameraTarget(string objectName)
    {
        GameObject gameObject = GameObject.Find(objectName);

        if (gameObject != null)
        {
            stageCamera.target = gameObject.gameObject.GetComponent<FPBaseObject>();
            stageCamera.targetPlayer = gameObject.gameObject.GetComponent<FPPlayer>();

            // With the MIRROR_LENS powerup, the UI projection is mirrored horizontally by
            // multiplying it with a -1 x scale. The object named Pixel Art Target is flipped in x
            // only while its x scale is still positive.
            if (stageCamera.targetPlayer != null && stageCamera.targetPlayer.IsPowerupActive(FPPowerup.MIRROR_LENS))
            {
                Matrix4x4 mat = stageCamera.uiCam.projectionMatrix;
                mat *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
                stageCamera.uiCam.projectionMatrix = mat;

                GameObject target = GameObject.Find("Pixel Art Target");

                if (target.transform.localScale.x > 0.0f)
                {
                    target.transform.localScale = new Vector3(target.transform.localScale.x * -1.0f, target.transform.localScale.y, target.transform.localScale.z);

                }
            }
        }
    }

    /// <summary>
    /// Switches target with little jump. The slack is set to the signed offset between the new
    /// object and the old target, so the camera barely moves until the new target leaves that
    /// window, which UpdateCamera then shrinks. For example, a new target 300 units right of the
    /// player gives xSlackActual 300. Look offsets are cleared so the old look-ahead does not carry
    /// over.
    /// </summary>
    public static void SetCameraTarget(GameObject targetObject)
    {
        if (targetObject != null)
        {
            // Save the slack
			if (stageCamera.targetPlayer != null)
			{
				stageCamera.SetSlack(
					targetObject.transform.position.x - stageCamera.targetPlayer.position.x,
					targetObject.transform.position.y - stageCamera.targetPlayer.position.y
				);
			}
			else if (stageCamera.target != null)
			{
				stageCamera.SetSlack(
					targetObject.transform.position.x - stageCamera.target.position.x,
					targetObject.transform.position.y - stageCamera.target.position.y
				);
			}

			stageCamera.target = targetObject.gameObject.GetComponent<FPBaseObject>();
            stageCamera.targetPlayer = targetObject.gameObject.GetComponent<FPPlayer>();
			stageCamera.lookOffsetX = 0;
			stageCamera.lookOffsetY = 0;
			stageCamera.lookX = 0;
			stageCamera.lookY = 0;
		}
    }
	
	/// <summary>
	/// Mode 0 selects point filtering and mode 1 bilinear on renderTarget; any other value leaves
	/// the current filter mode.
	/// </summary>
	public void UpdateScreenFilter() {
		switch(FPSaveManager.screenFiltering) {
		case 0: // Point
			if(renderTarget.filterMode != FilterMode.Point)
				renderTarget.filterMode = FilterMode.Point;
			break;
		case 1: // Bilinear
			if(renderTarget.filterMode != FilterMode.Bilinear)
				renderTarget.filterMode = FilterMode.Bilinear;
			break;
		}
	}
	
	/// <summary>
	/// Shifts every layer except FG_PLANE against the given amount, scaled by its parallax factors,
	/// by changing its lasting move offset. The change shows on the next UpdateCamera.
	/// </summary>
	public void PushLayers(Vector2 amount){
		ParallaxLayer currLayer;
		for(int i = 0; i < layerCount; i++ ){
			currLayer = parallaxLayers[i];
			if(currLayer.layerMask != StageLayerIDs.FG_PLANE){
				currLayer.xMovePos-=amount.x*currLayer.xFactor;
				currLayer.yMovePos-=amount.y*currLayer.yFactor;
			}
		}
	}
	
    /// <summary>
    /// Hotspots are resolved first, so a hotspot's SetCamera or ApplyHotspotUpdate changes take
    /// effect in the same frame's camera update.
    /// </summary>
    private void LateUpdate()
    {
		ProcessCameraHotspotRequests();
		UpdateCamera();
    }
	
	/// <summary>
	/// Order of steps: target tracking and look-ahead, slack relaxation and player clamping, shake,
	/// look easing, boundary gliding, zoom request, view box clamping, then layer placement from
	/// the clamped box.
	/// </summary>
	public void UpdateCamera()
    {
		float newx = 0, newy = 0;
		// Center on target
		if(target != null){
			newx = target.position.x;
			// Dead-zone follow: the camera moves only by the amount the target lies outside xpos
			// plus or minus |xSlackActual|. With xpos 100 and slack 24, a target at 130 moves xpos
			// to 106, while a target at 110 leaves it.
			if(newx > xpos+Mathf.Abs(xSlackActual)){
				xpos = newx-Mathf.Abs(xSlackActual);
			}else if(newx < xpos-Mathf.Abs(xSlackActual)){
				xpos = newx+Mathf.Abs(xSlackActual);
			}
			
			// Move camera up and down.
			newy = target.position.y;
			if(newy > ypos+Mathf.Abs(ySlackActual)){
				ypos = newy-Mathf.Abs(ySlackActual);
			}else if(newy < ypos-Mathf.Abs(ySlackActual)){
				ypos = newy+Mathf.Abs(ySlackActual);
			}		
		}
		
		// Check boundaries against target
        if (targetPlayer != null)
        {
            if (!targetPlayer.manualCamera)
            {
                // Look-ahead uses ground speed on the ground and horizontal velocity in the air.
                // manualCamera skips it and leaves the offsets as they are.
                float displayedVelocity = 0;
                if (targetPlayer.onGround)
                    displayedVelocity = targetPlayer.groundVel;
                else
                    displayedVelocity = targetPlayer.velocity.x;

                // At or above top speed, the look shifts lookAheadSize in the direction of travel
                // along the ground slope. The cosine of groundAngle gives the horizontal part and
                // half the sine the vertical part. In the air the angle counts as 0, so the shift
                // is purely horizontal: plus or minus 64 with the default size.
                if (Mathf.Abs(displayedVelocity) >= targetPlayer.topSpeed)
                {
                    if (displayedVelocity < 0)
                    {
                        if (targetPlayer.onGround)
                        {
                            lookOffsetX = Mathf.Cos(Mathf.Deg2Rad * targetPlayer.groundAngle) * -lookAheadSize;
                            lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * -0.5f;
                        }
                        else
                        {
                            lookOffsetX = Mathf.Cos(0f) * -lookAheadSize;
                            lookOffsetY = Mathf.Sin(0f) * lookAheadSize * -0.5f;
                        }
                    }
                    else
                    {
                        if (targetPlayer.onGround)
                        {
                            lookOffsetX = Mathf.Cos(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize;
                            lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * 0.5f;
                        }
                        else
                        {
                            lookOffsetX = Mathf.Cos(0f) * lookAheadSize;
                            lookOffsetY = Mathf.Sin(0f) * lookAheadSize * 0.5f;
                        }
                    }
                }
                else if (targetPlayer.onGround || Mathf.Abs(displayedVelocity) < (targetPlayer.topSpeed / 2))
				{
					// The horizontal look-ahead is dropped on the ground below top speed, or in
					// the air below half top speed. In the air between half and full top speed,
					// the previous offset is kept.
					lookOffsetX = 0;
				}
            }
			
			// Move slack towards its default value.
			float decrement = 0.5f + Mathf.Abs(xSlackActual) * 0.1f * FPStage.frame;
			// Moves the slack toward xSlack/ySlack by at most decrement times deltaTime, never
			// overshooting. The same step, sized from the horizontal slack, is used for both axes.
			// With FPStage.frame and deltaTime both 1, a horizontal slack of 100 gives decrement
			// 10.5 and becomes 89.5.
			xSlackActual = Mathf.Max(xSlackActual - decrement * FPStage.deltaTime, Mathf.Min(xSlack, xSlackActual + decrement * FPStage.deltaTime));
			ySlackActual = Mathf.Max(ySlackActual - decrement * FPStage.deltaTime, Mathf.Min(ySlack, ySlackActual + decrement * FPStage.deltaTime));
			
			// Keep player from clipping out of the camera
			if(enforceBoundaryL && targetPlayer.position.x - targetPlayer.halfWidth < newXboundaryL){
				// The player is clamped against the pending boundaries, not the gliding ones, and
				// loses all horizontal speed on hitting a side.
				targetPlayer.position.x = newXboundaryL + targetPlayer.halfWidth;
				targetPlayer.velocity.x = 0;
				targetPlayer.groundVel = 0;
			}
			if(enforceBoundaryR && targetPlayer.position.x + targetPlayer.halfWidth > newXboundaryR){
				targetPlayer.position.x = newXboundaryR - targetPlayer.halfWidth;
				targetPlayer.velocity.x = 0;
				targetPlayer.groundVel = 0;
			}
			// The top and bottom tests allow half the player's height past the boundary before
			// clamping. Hitting the top also removes any upward velocity, while the bottom clamp
			// leaves velocity unchanged.
			if(enforceBoundaryT && targetPlayer.position.y > newYboundaryT+targetPlayer.halfHeight){
				targetPlayer.position.y = newYboundaryT+targetPlayer.halfHeight;
				targetPlayer.velocity.y = Mathf.Min(0, targetPlayer.velocity.y);
			}
			if(enforceBoundaryB && targetPlayer.position.y < newYboundaryB-targetPlayer.halfHeight){
				targetPlayer.position.y = newYboundaryB-targetPlayer.halfHeight;
			}
		}else if(target != null){
			// Decrement slack towards 0 until it reaches it.
			float gp = 30 * FPStage.frameScale;
			// Without a player target, the slack shrinks to 0 instead of to xSlack. Each step
			// removes 1/30 of it, scaled by frameScale, but at least xSlackGlideDeltaMinLimit, and
			// stops at 0. With frameScale 1, a slack of 60 drops by 2 to 58, and one of 0.1 drops
			// straight to 0.
			if(xSlackActual > 0){
				xSlackActual -= Mathf.Max(xSlackActual / gp, xSlackGlideDeltaMinLimit);
				if(xSlackActual < 0)
					xSlackActual = 0;
			}else if(xSlackActual < 0){
				xSlackActual -= Mathf.Min(xSlackActual / gp, -xSlackGlideDeltaMinLimit);
				if(xSlackActual > 0)
					xSlackActual = 0;
			}
			gp = 30 * FPStage.frameScale;
			if(ySlackActual > 0){
				ySlackActual -= Mathf.Max(ySlackActual / gp, ySlackGlideDeltaMinLimit);
				if(ySlackActual < 0)
					ySlackActual = 0;
			}else if(ySlackActual < 0){
				ySlackActual -= Mathf.Min(ySlackActual / gp, -ySlackGlideDeltaMinLimit);
				if(ySlackActual > 0)
					ySlackActual = 0;
			}
		}
		
		// Process shake value for shake
		if(screenShake > 0f){
			// screenShake is both a countdown in deltaTime units and the intensity. When it runs
			// out, both offsets are zeroed.
			screenShake -= FPStage.deltaTime;
			
			// Bounds checking
			if(screenShake <= 0f){
				screenShake = 0f;
				shakeX = 0f;
				shakeY = 0f;
			}else if(screenShakeModifier >= 0.001f){ // To prevent it from being "zero" but not quite, restrain to multiple of 1000th.
				// Each axis gets a random offset within plus or minus half the remaining shake,
				// capped at 30, times screenShakeModifier. A shake of 10 gives offsets within plus
				// or minus 5; a shake of 50 gives offsets within plus or minus 15.
				shakeX = Random.Range(Mathf.Min(screenShake, 30f) * -0.5f * screenShakeModifier,
						Mathf.Min(screenShake, 30f) * 0.5f * screenShakeModifier);
				shakeY = Random.Range(Mathf.Min(screenShake, 30f) * -0.5f * screenShakeModifier,
						Mathf.Min(screenShake, 30f) * 0.5f * screenShakeModifier);
			}else{
				shakeX = 0f;
				shakeY = 0f;
			}
		}else if(shakeX != 0f || shakeY != 0f){
			shakeX = 0f;
			shakeY = 0f;
		}
		
		// Camera look
		if(lookX < lookOffsetX){
			// lookX moves linearly at 3 per deltaTime unit and is clamped so it lands on
			// lookOffsetX.
			lookX += 3f * FPStage.deltaTime;
			if(lookX > lookOffsetX)
				lookX = lookOffsetX;
		}else if(lookX > lookOffsetX){
			lookX -= 3f * FPStage.deltaTime;
			if(lookX < lookOffsetX)
				lookX = lookOffsetX;
		}
		if(lookY < lookOffsetY){
			// lookY eases by 10% of the remaining gap per call, at least lookSmoothingMinLimit,
			// with no deltaTime scaling. From 0 toward 64, the first step is 6.4.
			lookY += Mathf.Max((lookOffsetY - lookY) * 0.1f, lookSmoothingMinLimit);

			if(lookY > lookOffsetY)
				lookY = lookOffsetY;
		}else if(lookY > lookOffsetY){
			lookY += Mathf.Min((lookOffsetY - lookY) * 0.1f, -lookSmoothingMinLimit);

			if(lookY < lookOffsetY)
				lookY = lookOffsetY;
		}
		
		// The vertical look target lasts for this update only, so whatever sets it must do so
		// every frame.
		lookOffsetY = 0;
		float playerVelocity = 0;
		bool noPlayerPresent = targetPlayer == null;
		bool isMoving = false;
		
		// Move boundaries towards new boundaries
		// Left boundary
        if (xBoundaryL < newXboundaryL)
        {
            // A boundary that narrows the view glides by 10% of the gap times FPStage.frame, at
            // least 0.25 per call, and is then clamped to its target. With frame 1, the left edge
            // moving from 0 to 100 first steps to 10.
            xBoundaryL += Mathf.Max((newXboundaryL - xBoundaryL) * 0.1f * FPStage.frame, xBoundarySmoothingDeltaLimitL);

            // Clamp to new boundary
            if (xBoundaryL > newXboundaryL)
                xBoundaryL = newXboundaryL;
        }
        else if (xBoundaryL > newXboundaryL)
        {
        	// A boundary that widens the view snaps when boundaryMoveSpeed is infinite. Otherwise
        	// it moves toward its target by playerVelocity per deltaTime unit, using the same
        	// move-toward clamp as the slack; with a player target, playerVelocity is its speed
        	// plus boundaryMoveSpeed.
        	if(float.IsPositiveInfinity(boundaryMoveSpeed))
        	{
                xBoundaryL = newXboundaryL;
            }
        	else
        	{
                isMoving = true;
	            if(!noPlayerPresent)
	                playerVelocity = targetPlayer.velocity.magnitude + boundaryMoveSpeed;
	            xBoundaryL = Mathf.Max(xBoundaryL - playerVelocity * FPStage.deltaTime, Mathf.Min(newXboundaryL, xBoundaryL + playerVelocity * FPStage.deltaTime));
        	}
        }

        // Right boundary
        if (xBoundaryR > newXboundaryR)
        {
            // The right, top and bottom edges repeat the same two cases with mirrored signs. With
            // y negative downward, the top narrows by decreasing and the bottom by increasing.
            xBoundaryR += Mathf.Min((newXboundaryR - xBoundaryR) * 0.1f * FPStage.frame, -xBoundarySmoothingDeltaLimitR);

            // Clamp to new boundary
            if (xBoundaryR < newXboundaryR)
                xBoundaryR = newXboundaryR;
        }
        else if (xBoundaryR < newXboundaryR)
        {
			if(float.IsPositiveInfinity(boundaryMoveSpeed))
        	{
                xBoundaryR = newXboundaryR;
            }
        	else
        	{
	            isMoving = true;
	            if(!noPlayerPresent)
	                playerVelocity = targetPlayer.velocity.magnitude + boundaryMoveSpeed;
	            xBoundaryR = Mathf.Max(xBoundaryR - playerVelocity * FPStage.deltaTime, Mathf.Min(newXboundaryR, xBoundaryR + playerVelocity * FPStage.deltaTime));
        	}
        }

        // Top boundary
        if (yBoundaryT > newYboundaryT)
        {
            yBoundaryT += Mathf.Min((newYboundaryT - yBoundaryT) * 0.1f * FPStage.frame, -yBoundarySmoothingDeltaLimitT);

            // Clamp to new boundary
            if (yBoundaryT < newYboundaryT)
                yBoundaryT = newYboundaryT;
        }
        else if (yBoundaryT < newYboundaryT)
        {
			if(float.IsPositiveInfinity(boundaryMoveSpeed))
        	{
                yBoundaryT = newYboundaryT;
            }
        	else
        	{
	            isMoving = true;
	            if(!noPlayerPresent)
	                playerVelocity = targetPlayer.velocity.magnitude + boundaryMoveSpeed;
	            yBoundaryT = Mathf.Max(yBoundaryT - playerVelocity * FPStage.deltaTime, Mathf.Min(newYboundaryT, yBoundaryT + playerVelocity * FPStage.deltaTime));
        	}
        }

        // Bottom boundary
        if (yBoundaryB < newYboundaryB)
        {
            yBoundaryB += Mathf.Max((newYboundaryB - yBoundaryB) * 0.1f * FPStage.frame, yBoundarySmoothingDeltaLimitB);

            // Clamp to new boundary
            if (yBoundaryB > newYboundaryB)
                yBoundaryB = newYboundaryB;
        }else if (yBoundaryB > newYboundaryB)
        {
			if(float.IsPositiveInfinity(boundaryMoveSpeed))
        	{
                yBoundaryB = newYboundaryB;
            }
        	else
        	{
	            isMoving = true;
	            if(!noPlayerPresent)
	                playerVelocity = targetPlayer.velocity.magnitude + boundaryMoveSpeed;
	            yBoundaryB = Mathf.Max(yBoundaryB - playerVelocity * FPStage.deltaTime, Mathf.Min(newYboundaryB, yBoundaryB + playerVelocity * FPStage.deltaTime));
        	}
        }

        // The speed-up applies only while some widening move is in progress. It is not reset here
        // when the move finishes; SetBoundaries resets it.
        if(isMoving)
            boundaryMoveSpeed += 1 * FPStage.frame;


		// Process the requested zoom value
		if (!float.IsNegativeInfinity(requestedZoomPriority))
		{
			// A zoom request changes zoom only in the next update after it is made. Once it is
			// used, the priority returns to negative infinity, so the next frame's requests
			// compete afresh. With no request, zoom keeps its last value.
			zoom = requestedZoomValue;

			// Reset the request
			requestedZoomPriority = float.NegativeInfinity;
		}

        // Screen adjustment
        left = xpos - (xCenter * zoom) + lookX;
        right = xpos + (xCenter * zoom) + lookX;
        top = ypos + (yCenter * zoom) + lookY;
        bottom = ypos - (yCenter * zoom) + lookY;
        // The box is centred on xpos/ypos plus the look shift, spans the screen size times zoom,
        // and is then pushed inside the boundaries. When the boundaries are closer together than
        // the box, both edges clamp and the box shrinks. With xpos 50, xCenter 320, zoom 1 and
        // lookX 0, left -270 becomes 0 and right becomes 640.
        if (left < xBoundaryL)
        {
            left = xBoundaryL;
            right = xBoundaryL + (xSize * zoom);

            // Check if we exceeded the right boundary
            if (right > xBoundaryR)
                right = xBoundaryR;
        }
        else if (right > xBoundaryR)
        {
            right = xBoundaryR;
            left = xBoundaryR - (xSize * zoom);

            // Check if we exceeded the left boundary
            if (left < xBoundaryL)
                left = xBoundaryL;
        }
        // Vertical clamping works the same way with top as the larger y, so the bottom edge is
        // found by subtracting the height from the top boundary.
        if (top > yBoundaryT)
        {
            top = yBoundaryT;
            bottom = yBoundaryT - (ySize * zoom);

            // Check if we exceeded the bottom boundary
            if (bottom < yBoundaryB)
                bottom = yBoundaryB;
        }
        else if (bottom < yBoundaryB)
        {
            bottom = yBoundaryB;
            top = yBoundaryB + (ySize * zoom);

            // Check if we exceeded the top boundary
            if (top > yBoundaryT)
                top = yBoundaryT;

        }

        // Layer positions are measured from the box's top-left corner: half the screen is
        // subtracted from the centre in x and added in y. Shake and movementX/Y are added after
        // clamping, so they can show beyond the boundaries. The layer loop adds xCenter back and
        // subtracts yCenter to get each camera's centre.
        newx=(right+left)/2;
        newx+=shakeX-xCenter+movementX;
        newy=(top+bottom)/2;
        newy+=shakeY+yCenter+movementY;
		
		// Setup zoom value
		float newzoom = zoom;
		
		// Compensate for boundaries: shrink the zoom to the visible area
        float zoomX = FPCommon.RoundToQuantumWithinErrorThreshold(right - left, 1) / xSize;
        float zoomY = FPCommon.RoundToQuantumWithinErrorThreshold(top - bottom, 1) / ySize;
        // If clamping made the box smaller than the screen times zoom, the effective zoom shrinks
        // to fit the smaller axis. Boundaries 480 apart with xSize 640 and zoom 1 give 0.75. The
        // stored zoom field is not changed.
        if (zoomX < newzoom)
            newzoom = zoomX;
        if (zoomY < newzoom)
            newzoom = zoomY;
		
		// multi-layer movement.
		ParallaxLayer cLayer;
		for(int i = 0; i < layerCount; i++)
        {
			cLayer = parallaxLayers[i];
			// Each layer first advances its own scroll offset by its move speed, apart from the
			// camera. It then takes the camera position scaled by its parallax factor, plus that
			// offset.
			cLayer.xMovePos += cLayer.xMoveSpeed * FPStage.deltaTime;
			cLayer.yMovePos += cLayer.yMoveSpeed * FPStage.deltaTime;
			// A wrapping layer pulls its offset back by one layer width when it leaves 0 to xSize,
			// and its final x passes through Mathf.Repeat over the layer width.
			if(cLayer.wrapX)
			{
				if(cLayer.xMovePos < 0)
					cLayer.xMovePos += cLayer.xSize;
				else if(cLayer.xMovePos > cLayer.xSize)
					cLayer.xMovePos -= cLayer.xSize;
					
				cLayer.xpos = Mathf.Repeat(newx * cLayer.xFactor + cLayer.xMovePos, cLayer.xSize);
            }else{
				cLayer.xpos = (newx * cLayer.xFactor) + cLayer.xMovePos;
            }
			
			if(cLayer.wrapY)
			{
				// The vertical wrap comparisons are mirrored because ySize was negated in Start.
				if(cLayer.yMovePos > 0)
					cLayer.yMovePos += cLayer.ySize;
				else if(cLayer.yMovePos < cLayer.ySize)
					cLayer.yMovePos -= cLayer.ySize;
					
				cLayer.ypos = Mathf.Repeat(newy * cLayer.yFactor + cLayer.yMovePos, cLayer.ySize);
            }else{
				cLayer.ypos = (newy * cLayer.yFactor) + cLayer.yMovePos;
            }
			
			// Layers other than the foreground get an extra vertical shift of heightOffset plus
			// left times heightModifier, scaled by the negated yFactor. Their height therefore
			// follows both a fixed offset and the horizontal scroll position.
			if(cLayer.layerMask != StageLayerIDs.FG_PLANE){
				cLayer.ypos += (heightOffset+(left*heightModifier)) * -cLayer.yFactor;
			}
			
			// Positions are floored to whole units before the half-screen adjustment, so layer
			// cameras sit on whole coordinates.
			camResult.x = Mathf.Floor(cLayer.xpos) + xCenter;
			camResult.y = Mathf.Floor(cLayer.ypos) - yCenter;
			camResult.z = -10;
			cLayer.cam.transform.position = camResult;
			// Each layer's size blends between no zoom and newzoom by zoomFactor. With yCenter
			// 180, zoomFactor 0.5 and newzoom 0.75, it is 180 times 0.875, which is 157.5. Cutout
			// and caustics cameras, when present, get the same size.
			cLayer.cam.orthographicSize = yCenter * ((1-cLayer.zoomFactor)*1 + (cLayer.zoomFactor*newzoom));
			if(cLayer.cutoutcam != null){
				cLayer.cutoutcam.orthographicSize = yCenter * ((1-cLayer.zoomFactor)*1 + (cLayer.zoomFactor*newzoom));				
			}
			if(cLayer.causticscam != null){
				cLayer.causticscam.orthographicSize = yCenter * ((1-cLayer.zoomFactor)*1 + (cLayer.zoomFactor*newzoom));				
			}
        }
	}

	public float GetZoom() { return zoom; }

	/// <summary>
	/// Returns a zoom one step closer to 2, by 1.25% of the gap per deltaTime unit, capped at 1.5.
	/// It reads stageCamera rather than this and does not change zoom itself. From zoom 1 with
	/// deltaTime 1, it returns 1.0125.
	/// </summary>
	public float GetStandardZoomIncrementedValue()
	{
		if(stageCamera.GetZoom() < 1.5f)
			return Mathf.Min(stageCamera.GetZoom() + ((2f-stageCamera.GetZoom()) * 0.0125f * FPStage.deltaTime), 1.5f);
        else
			return 1.5f;
	}

	/// <summary>
	/// Returns a zoom one step closer to 1: 2.5% of the gap per deltaTime unit, but at least
	/// 0.00625 whatever deltaTime is, and never below 1. From 1.5 with deltaTime 1, the step is
	/// 0.0125, giving 1.4875.
	/// </summary>
	public float GetStandardZoomDecrementedValue()
	{
		if(stageCamera.GetZoom() > 1f)
			return Mathf.Max(stageCamera.GetZoom() + Mathf.Min((1f-stageCamera.GetZoom()) * 0.025f * FPStage.deltaTime, -0.00625f), 1f);
        else
			return 1f;
	}

	/// <summary>
	/// Shorthand for a request at ZoomPriority_Low.
	/// </summary>
	public void RequestZoom(float zoomValue)
	{
		RequestZoom(zoomValue, ZoomPriority_Low);
	}

	/// <summary>
	/// Keeps only the best request since the last UpdateCamera. A higher priority replaces it, an
	/// equal priority replaces it only with a smaller zoom value, and anything lower is ignored.
	/// </summary>
	public void RequestZoom(float zoomValue, float priority)
	{
		// Compare request priorities, the highest priority will be set
		if(requestedZoomPriority < priority ||
			(requestedZoomPriority == priority && requestedZoomValue > zoomValue))
		{
			requestedZoomPriority = priority;
			requestedZoomValue = zoomValue;
		}
	}

	private void ProcessCameraHotspotRequests()
	{
		FPCameraHotspot requestedHotspot = null;

		// Compacts the request list in place, advancing the index only when an entry is kept, and
		// picks the active hotspot with the highest priority. On a tie the earlier entry stays
		// chosen, because the comparison is strict.
		for(int i = 0; i < listRequestedCameraHotspots.Count; )
		{
			if(listRequestedCameraHotspots[i] == null || !listRequestedCameraHotspots[i].isActiveAndEnabled)
			{
				listRequestedCameraHotspots.RemoveAt(i);
			}
			else
			{
				if(requestedHotspot == null || listRequestedCameraHotspots[i].priority > requestedHotspot.priority)
				{
					requestedHotspot = listRequestedCameraHotspots[i];
				}

				++i;
			}
		}

		// Unity's overloaded == reports a destroyed hotspot as null while the reference is still
		// set. Such a hotspot is restored and forgotten here, so the comparison below does not
		// restore it a second time.
		if(currentHotspot == null && !ReferenceEquals(currentHotspot, null))
		{
			currentHotspot.RestoreCamera();
			currentHotspot = null;
		}

		// On a change, the old hotspot is restored before the new one applies its settings. With
		// no change, SetCamera is reapplied only when the hotspot reports that it needs a refresh.
		if(requestedHotspot != currentHotspot)
		{
			if(currentHotspot != null)
			{
				currentHotspot.RestoreCamera();
			}

			currentHotspot = requestedHotspot;

			if(currentHotspot != null)
			{
				currentHotspot.SetCamera();
			}
		}
		else if(currentHotspot != null && currentHotspot.GetNeedsSetCameraRefreshed())
		{
			currentHotspot.SetCamera();
		}

		// The active hotspot gets ApplyHotspotUpdate every frame, after any SetCamera.
		if(currentHotspot != null)
		{
			currentHotspot.ApplyHotspotUpdate();
		}
	}

	/// <summary>
	/// Adds an active hotspot to the request list once. It returns true even if the hotspot was
	/// already listed, and false for null or inactive ones; the request takes effect on the next
	/// LateUpdate.
	/// </summary>
	public bool SetRequestCameraHotspot(FPCameraHotspot hotspot)
	{
		if(hotspot == null || !hotspot.isActiveAndEnabled)
		{
			return false;
		}

		if(!listRequestedCameraHotspots.Contains(hotspot))
		{
			listRequestedCameraHotspots.Add(hotspot);
		}

		return true;
	}

	/// <summary>
	/// Removes a hotspot's request, returning false if it was null or not listed. The camera is
	/// restored only when ProcessCameraHotspotRequests next sees a different winner, not here.
	/// </summary>
	public bool ResetRequestCameraHotspot(FPCameraHotspot hotspot)
	{
		if(hotspot == null || !listRequestedCameraHotspots.Contains(hotspot))
		{
			return false;
		}

		listRequestedCameraHotspots.Remove(hotspot);

		return true;
	}
}
