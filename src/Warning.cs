/*
 * A stage object that keeps a warning icon and a back box attached to parentObject, holding them
 * against chosen screen edges. Update sets the layer once, repositions the object every frame,
 * pulses the back box red while the parent is at x ≥ −50, and counts down an optional duration.
 * The object removes itself through FPStage.DestroyStageObject once parentObject is null.
 * ObjectCreated restores defaults so the object can be reused.
 */
using UnityEngine;

public class Warning : FPBaseObject {

	[Header ("Warning Settings")]
	public SpriteRenderer backSprite;
	public Vector2 warningBoxSize;
	public Sprite warningBoxIcon;
	public bool snapToParent;
	public Vector2 parentOffset;

	[Header ("Screen Boundaries")]
	public bool top;
	public bool left;
	public bool right;
	public bool bottom;

	//the position that the thing was originally at
	private Vector2 start;
	/// <summary>
	/// Must be assigned after ObjectCreated, or the first SetupPosition call destroys the warning.
	/// </summary>
	[HideInInspector] public GameObject parentObject;

	[HideInInspector] public SpriteRenderer spriteRenderer;
	private bool spawnChild;
	/// <summary>
	/// When false, a snapped warning hides while its target is inside the camera view widened by
	/// half the box size.
	/// </summary>
	[HideInInspector] public bool alwaysShowWhenSnapped;

	/// <summary>
	/// Counted down by FPStage.deltaTime; the default of −1 means no limit.
	/// </summary>
	public float duration = -1;

	private float colorFlashTimer;

	/// <summary>
	/// Shared by all instances and set back to −1 by ResetStaticVars.
	/// </summary>
	public static int classID = -1;

	private Vector3 originalPosition;

	void Start()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start ();
		classID = FPStage.RegisterObjectType( this, this.GetType(), 48 );
		objectID = classID;
	}
	public override void ResetStaticVars ()
	{
		base.ResetStaticVars ();
		classID = -1;
	}
	/// <summary>
	/// Resetting spawnChild makes SetupLayer run again. The back box has zero scale, so it is
	/// invisible until SetupLayer applies warningBoxSize.
	/// </summary>
	public override void ObjectCreated () {
		start.x = transform.position.x;
		start.y = transform.position.y;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spawnChild = false;
		snapToParent = false;
		parentObject = null;
		parentOffset = Vector2.zero;
		warningBoxSize = Vector2.zero;
		top = false;
		bottom = false;
		left = false;
		right = false;
		duration = -1;
		spriteRenderer.enabled = true;
		backSprite.enabled = true;
		backSprite.transform.localScale = new Vector3(0,0,1);
		alwaysShowWhenSnapped = false;
	}

	// Update is called once per frame
	void Update () {
		SetupLayer();
		SetupPosition();

		if ( parentObject != null )
		{
			if ( parentObject.transform.position.x >= -50 )
			{
				// colorFlashTimer is an angle in degrees that wraps at 360. The red value is
				// cos·0.5+0.5, so it is 1 at 0°, 0 at 180° and 1 again at 360°.
				colorFlashTimer += FPStage.deltaTime*20f;
				if ( colorFlashTimer >= 360 ) colorFlashTimer -= 360;
				Color c = new Color( Mathf.Cos( Mathf.Deg2Rad * colorFlashTimer ) * 0.5f + 0.5f,0,0,0.5f);
				backSprite.color = c;
			}
		}

		if ( duration > -1 ) {
			duration -= FPStage.deltaTime;
			if ( duration < 0 ) {
				FPStage.DestroyStageObject( this );
				return;
			}
		}
	}

	/// <summary>
	/// Runs once per spawn, guarded by spawnChild. Snapped warnings go to layer 5 and others to "FG
	/// Plane A", and the back box copies that layer.
	/// </summary>
	public void SetupLayer()
	{
		if ( spawnChild == false )
		{
			if ( snapToParent == true ) gameObject.layer = 5; else gameObject.layer = LayerMask.NameToLayer("FG Plane A");
			backSprite.gameObject.layer = gameObject.layer;

			backSprite.transform.localScale = new Vector3(warningBoxSize.x,warningBoxSize.y,1);
			spawnChild = true;
		}
	}

	public void SetupPosition()
	{
		if ( parentObject == null )
		{
			FPStage.DestroyStageObject( this );
		} else if ( parentObject.transform.position.x < -50 ) {
			parentObject = null;
		} else {

			float cameraLeft = FPCamera.stageCamera.left;
			float cameraRight = FPCamera.stageCamera.right;
			float cameraTop = FPCamera.stageCamera.top;
			float cameraBottom = FPCamera.stageCamera.bottom;

			if ( snapToParent == true )
			{
				start.x = parentObject.transform.position.x + parentOffset.x;
				start.y = parentObject.transform.position.y + parentOffset.y;

				if ( alwaysShowWhenSnapped == false && start.x > cameraLeft - warningBoxSize.x*0.5f && start.x < cameraRight + warningBoxSize.x*0.5f && start.y > cameraBottom - warningBoxSize.y*0.5f && start.y < cameraTop + warningBoxSize.y*0.5f ) { //disable if we are not just outside of the camera's boundaries
					spriteRenderer.enabled = false;
					backSprite.enabled = false;
				} else {
					spriteRenderer.enabled = true;
					backSprite.enabled = true;

					// Turns the world position into one relative to the camera's top-left corner,
					// divided by zoom. For example, x 500 with left 400 and zoom 2 gives 50. y
					// becomes zero or negative inside the view.
					start.x -= FPCamera.stageCamera.left;
					start.x /= FPCamera.stageCamera.GetZoom();
					start.y -= FPCamera.stageCamera.top;
					start.y /= FPCamera.stageCamera.GetZoom();

					position.x = start.x;
					position.y = start.y;
					
					// With a box height of 32 and a ySize of 240, y is held between −224 and −16.
					if ( top == true && bottom == true ) {
						position.y = Mathf.Max( Mathf.Min( start.y, -warningBoxSize.y*0.5f ), -FPCamera.stageCamera.ySize + warningBoxSize.y*0.5f );
					} else if ( top == true ) {
						position.y = Mathf.Min ( start.y, -warningBoxSize.y*0.5f );
					} else if ( bottom == true ) {
						position.y = Mathf.Max ( start.y, -FPCamera.stageCamera.ySize + warningBoxSize.y*0.5f );
					}
					
					if ( right == true && left == true ) {
						position.x = Mathf.Max( Mathf.Min ( start.x, FPCamera.stageCamera.xSize - warningBoxSize.x*0.5f ), warningBoxSize.x*0.5f );
					} else if ( right == true ) {
						position.x = Mathf.Min ( start.x, FPCamera.stageCamera.xSize - warningBoxSize.x*0.5f );
					} else if ( left == true ) {
						position.x = Mathf.Max ( start.x, warningBoxSize.x*0.5f );
					}
				}
			}
			else
			{
				// Works in world units against the camera edges and only moves the spawn position
				// inward. If both top and bottom are set, bottom is applied last.
				if ( top == true )
				{
					position.y = Mathf.Min ( start.y, cameraTop - warningBoxSize.y*0.5f );
				}
				if ( bottom == true )
				{
					position.y = Mathf.Max ( start.y, cameraBottom + warningBoxSize.y*0.5f );
				}
				if ( right == true )
				{
					position.x = Mathf.Min ( start.x, cameraRight - warningBoxSize.x*0.5f );
				}
				if ( left == true )
				{
					position.x = Mathf.Max ( start.x, cameraLeft + warningBoxSize.x*0.5f );
				}
			}
		}
	}

	/// <summary>
	/// Must be paired with ExecutePostPauseActions, which moves the object back to the position
	/// saved here.
	/// </summary>
	public void ExecutePrePauseActions()
	{
		originalPosition = transform.position;
		transform.position = new Vector3(1000+warningBoxSize.x,1000+warningBoxSize.y,originalPosition.z);
	}

	public void ExecutePostPauseActions()
	{
		transform.position = new Vector3(originalPosition.x,originalPosition.y,originalPosition.z);
	}
}
