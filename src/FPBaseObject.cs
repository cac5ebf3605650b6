/*
 * Gives a Unity object its position, scale and rotation state, and optionally moves it through 2D
 * terrain. Each frame Process360Movement saves the previous values, turns off the body collider,
 * and runs either AirCollision or GroundCollision. Those two methods place fourteen line-cast
 * sensors around the object, clip the movement by the nearest wall, floor or roof hit, and update
 * groundAngle, groundVel and velocity. AirCollision hands off to GroundCollision on landing, and
 * GroundCollision marks the object airborne when no floor grips. LateUpdate then draws the sensor
 * boxes while FPStage.showColliders is on and pushes position, rotation and scale to the
 * transform, or reads them back from it.
 */
using System.Text;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base component for stage objects; subclasses use the virtual hooks, and the stage drives
/// Process360Movement, which moves position, velocity and groundVel against terrain on the object's
/// own collision layer.
/// </summary>
public class FPBaseObject : MonoBehaviour
{
	/// <summary>
	/// Collision logging runs only when this flag, FPStage.logCollisionData, enablePhysics and
	/// terrainCollision are all true.
	/// </summary>
	[HideInInspector] public bool logCollisionData;

	[Header("360 Movement Settings")]
	public bool enablePhysics; // defines if object can be treated as a physical object and can collide with solid and platform layers
	/// <summary>
	/// When false, Process360Movement skips the sensors and just integrates velocity into position,
	/// using groundVel along groundAngle while onGround.
	/// </summary>
	public bool terrainCollision = true; // additional method for disabling terrain collision for specific object without (yet) full disable of physics, dynamically accessible
	protected float angleGripLimitIncline = 80.0f; // set to around 78 for SA2
	protected float angleGripLimitDecline = 80.0f; // set to around 78 for SA2

	/// <summary>
	/// Set by AirCollision on landing and cleared by GroundCollision when no floor sensor grips; it
	/// chooses which of the two runs next frame.
	/// </summary>
	[HideInInspector] public bool onGround;
	[HideInInspector] public bool onGroundLastFrame;
	/// <summary>
	/// Forces sensorAngle to follow groundAngle even when groundVel is zero; Process360Movement
	/// clears it after each run.
	/// </summary>
	[HideInInspector] public bool mustRotate;
	[HideInInspector] public float groundVel;			// positive right-moving, negative left-moving
	[HideInInspector] public float groundAngle;			// angle of the general plane of ground(floor, ceiling, right wall, left wall)
	[HideInInspector] public float ceilingAngle;		// angle of the immediate ceiling
	[HideInInspector] public float sensorAngle;			// current angle to use for sensors
	[HideInInspector] public float gravityAngle;		// angle of gravity
	/// <summary>
	/// Per-step movement offset in world units, computed as velocity times deltaTime in air or as
	/// the ground step, then shortened to the nearest hit before being added to position.
	/// </summary>
	[HideInInspector] public Vector2 destination;
	/// <summary>
	/// Derived from sensorAngle in PositionSensorsOnGround and matches the QUADRANT_ constants: 0
	/// floor, 1 left wall, 2 roof, 3 right wall.
	/// </summary>
	[HideInInspector] public int quadrant;

	[HideInInspector] public Vector2 prevPosition;
	[HideInInspector] public Vector2 prevVelocity;
	[HideInInspector] public float prevGroundVel;		// positive right-moving, negative left-moving
	[HideInInspector] public float prevAngle;
	[HideInInspector] public float prevGroundAngle;

	/// <summary>
	/// groundVel value that Process360Movement keeps applying while groundFallbackTimer is above
	/// zero; GroundCollision(false) sets both when it snaps a landing with nonzero groundVel.
	/// </summary>
	private float groundFallback = 0.0f;
	/// <summary>
	/// Counts down by FPStage.deltaTime on ground frames; DropGroundFallbackTimer zeroes it so the
	/// fallback stops at once.
	/// </summary>
	private float groundFallbackTimer;
	/// <summary>
	/// Each axis is updated on its own by TerrainCheck when that axis had no push-out, and position
	/// falls back to it when all four directions are blocked.
	/// </summary>
	[HideInInspector] public Vector2 lastSafePosition;	// last position along one axis where there was no collision between character and terrain
	/// <summary>
	/// Enables TerrainCheck at the end of every Process360Movement call.
	/// </summary>
	public bool playerTerrainCheck = false;

	[HideInInspector] public Collider2D colliderGround;		// here we're saving ground collider for easier access if needed
	[HideInInspector] public Collider2D colliderWall;		// here we're saving wall collider for easier access if needed
	[HideInInspector] public Collider2D colliderRoof;		// here we're saving roof collider for easier access if needed

	// NOTICE: please match these sensor constants with FPCommon class
	public const int QUADRANT_FLOOR = 0;
	public const int QUADRANT_LWALL = 1;
	public const int QUADRANT_ROOF = 2;
	public const int QUADRANT_RWALL = 3;

	public const int SENSOR_COUNT = 14;
//////////////////////////////////////////////////////////////////////////////////
//	SENSORS	--          --      --          LAYOUT
//	0 (-,o)[a] used by floor collider (bottom-left)
//	1 (o,o)[a] used by floor collider (bottom-center)
//	2 (o,o)[a] used by floor collider (bottom-right)
//	3 (o,o)[a] used by floor collider (center-left)
//	4 (o,o)[a] used by floor collider (center-right)
//	5 (o,-)[b] used by wall air collider (left)
//	6 (-,-)[b] used by wall air collider (right)
//	7 (o,o)[c] used by wall ground collider (left-center)
//	8 (-,o)[c] used by wall ground collider (right-center)
//	9 (o,-)[d] used by wall ground collider (left-top)
//	10 (-,o)[d] used by wall ground collider (right-top)
//	11 (o,o)[e] used by roof collider (left)
//	12 (o,o)[e] used by roof collider (center)
//	13 (-,o)[e] used by roof collider (right)
//
//	(a) = a floor collision when on floor or a floor collider in air
//	(b) = a wall collision in air
//	(c) = a wall collision on the ground
//	(d) = a top wall collision on the ground used for priority checks
//	(e) = a roof collision (currently in air and ground)
//
//	NOTICE: this layout is set by assuming optimal use of arrays, with
//	sensors sorted in a descending use order where sensors most often
//	used are on top despite the quadrant they're used on
/////////////////////////////////////////////////////////////////////////////
	[HideInInspector] public int collisionSideX; // down for airborn collisions
	/// <summary>
	/// Receives the first floor (0) or roof (11) sensor index from GetCollisionSides; AirCollision
	/// sets it to -1 for a floor landing or -2 for a roof hit.
	/// </summary>
	[HideInInspector] public int collisionSideY;
	/// <summary>
	/// Loop step over the wall sensors: 1 checks every sensor from collisionSideX to 10, and 2
	/// checks one side only, either 5,7,9 (left) or 6,8,10 (right).
	/// </summary>
	private int collisionBoth;
	/// <summary>
	/// Needs at least SENSOR_COUNT entries, because the movement loops index 0 to 13 without
	/// checking the array length.
	/// </summary>
	public FPSensor[] collisionSensors = new FPSensor[ 14 ];
	public float halfWidth;
	public float halfHeight;
	public float wallOffset;
	public float sensorOffsetX;
	public float sensorOffsetY;
	/// <summary>
	/// Reused buffer that Raycast replaces with a fresh three-slot array on each call.
	/// </summary>
	private RaycastHit2D[] hits = new RaycastHit2D[3];
	[HideInInspector] public Collider2D colliderBody;

	[Header("Object Draw Settings")]
	public bool useScaling;					// do we want scaling to function? NOTICE: this only affects sprites, but not other visuals, such as sensors, which will still scale
	public bool useRotation;				// do we want rotation to function? NOTICE: this only affects sprites, but not other visuals, such as sensors, which will still scale
	public bool allowFloatPositions;		// this disables unsnapped path of movement/translation
	public bool disablePositionSnap;		// this disables pixel snap
	public FPDirection direction;			// which way is the character facing?

	[HideInInspector] public Vector2 position;
	[HideInInspector] public Vector2 velocity;
	[HideInInspector] public Vector2 platformVelocity;	// velocity of a platform we're interacting with, let's us do smooth movement on a moving platform
	/// <summary>
	/// Only copied to transform.localScale when useScaling is set; a negative x also mirrors
	/// sensorOffsetX in both sensor layouts.
	/// </summary>
	[HideInInspector] public Vector3 scale;
	protected bool scaleSet = false;					// is scaling enabled? since we can't use null on a struct
	/// <summary>
	/// Layer mask with only the object's own layer bit set, so every sensor cast only sees
	/// colliders on that same layer.
	/// </summary>
	[HideInInspector] public int collisionLayer;
	public float angle;									// sprite angle
	[HideInInspector] public int objectID;
	[HideInInspector] public int stageListPos;

	/// <summary>
	/// One LineRenderer per sensor, created on demand in LateUpdate; the array itself only exists
	/// for objects that had enablePhysics at Start.
	/// </summary>
	private LineRenderer[] debugColliders;

	[Header("Object Activation Settings")]
	public FPActivationMode activationMode = FPActivationMode.XY_RANGE;
	public Vector2 activationRange = new Vector2( 160f, 320f );
	public bool interactWithObjects = true;
	[HideInInspector] public FPLight lightObj;

	/// <summary>
	/// Captured at the start of each Process360Movement call; gates every log append so the strings
	/// are only built when logging is on.
	/// </summary>
	private bool isLogActive;
	/// <summary>
	/// Collects one movement report per call; it is flushed to Debug.Log and emptied at the end of
	/// Process360Movement.
	/// </summary>
	private StringBuilder sbLog;
	private int indentSize;
	private string indent;

	/// <summary>
	/// Seeds position from the transform and sets a unit scale unless SetScale already ran. For
	/// physics objects it finds the body collider and gives each sensor a one-slot hit buffer.
	/// </summary>
	protected void Start()
    {
		position.x = transform.position.x;
		position.y = transform.position.y;

		if ( !scaleSet )
		{
			scale.x = 1.0f;
			scale.y = 1.0f;
			scale.z = 1.0f;
			scaleSet = true;
		}

		// Example: an object on layer 8 gets the mask 1 << 8 = 256.
		collisionLayer = ( 1 << gameObject.layer );

		if ( enablePhysics )
		{
			colliderBody = GetComponent<Collider2D>();

			// A one-element buffer means LinecastNonAlloc stores only a single hit per sensor, and
			// every check afterwards reads result[0].
			for ( int i = 0; i < collisionSensors.Length; i++ )
			{
				collisionSensors[ i ].result = new RaycastHit2D[ 1 ];
			}
			
			// Only the array is allocated here; LateUpdate fills it the first time
			// FPStage.showColliders is on.
			debugColliders = new LineRenderer[ SENSOR_COUNT ];
		}

		sbLog = new StringBuilder();
	}

	/// <summary>
	/// Called when the object is made; it forces XY_RANGE activation and clears the sensor debug
	/// flags.
	/// </summary>
	public virtual void ObjectCreated()
	{
		activationMode = FPActivationMode.XY_RANGE;

		ResetSensorsDebugCollision();
	}

	public virtual void OnActivation() {}
	public virtual void OnDeactivation() {}
	public virtual void ResetStaticVars() {}

	/// <summary>
	/// Copies this frame's motion state into the prev* fields; Process360Movement does the same
	/// copy itself before moving.
	/// </summary>
	public virtual void SavePreviousFrameValues()
	{
		prevPosition = position;
		prevVelocity = velocity;
		prevGroundVel = groundVel;
		prevAngle = angle;
		prevGroundAngle = groundAngle;
		onGroundLastFrame = onGround;
	}

    /// <summary>
    /// Creates or destroys the debug LineRenderers as FPStage.showColliders toggles, draws the
    /// sensors while it is on, and then syncs the transform.
    /// </summary>
    protected void LateUpdate()
    {
		// The debugColliders[0] == null test serves as the "not yet created" marker. Once
		// DestroyDebugColliders has run, Unity's destroyed objects compare equal to null, so
		// turning display back on rebuilds the set.
		if ( FPStage.showColliders && enablePhysics && terrainCollision && debugColliders != null && debugColliders.Length > 0 && debugColliders[ 0 ] == null )
		{
			for ( int i = 0; i < SENSOR_COUNT; i++ )
			{
				GameObject debugObject = new GameObject( "DebugCollider" );
				debugObject.layer = gameObject.layer;
				debugColliders[ i ] = debugObject.AddComponent<LineRenderer>();
				debugColliders[ i ].sortingOrder = 9;
				debugColliders[ i ].receiveShadows = false;
				debugColliders[ i ].startWidth = 1f;
				debugColliders[ i ].endWidth = 1f;
				debugColliders[ i ].material = FPResources.material[ FPResources.MATERIAL_DEFAULT ];
				debugColliders[ i ].startColor = new Color( 1.0f, 0.0f, 1.0f );
				debugColliders[ i ].endColor = new Color( 1.0f, 0.0f, 1.0f );
				debugColliders[ i ].positionCount = 5;
				debugColliders[ i ].useWorldSpace = false;
			}
		} else if ( enablePhysics && !FPStage.showColliders && debugColliders != null && debugColliders.Length > 0 && debugColliders[ 0 ] != null )
		{
            DestroyDebugColliders();
        }

		// Checked again after the creation branch, so boxes are drawn in the same frame they are
		// created.
		if ( FPStage.showColliders && enablePhysics && terrainCollision && debugColliders != null && debugColliders.Length > 0 && debugColliders[ 0 ] != null )
		{
			DrawColliders( true );
		}

		// Runs last in LateUpdate, so the transform shows the position left by that frame's
		// movement.
		UpdateTransform();
	}

	/// <summary>
	/// Has two directions. Normally the logical position, angle and scale are pushed to the
	/// transform. With allowFloatPositions the transform is treated as the source, and position,
	/// scale and angle are read back from it instead.
	/// </summary>
	protected void UpdateTransform()
	{
		// Position snapping uses Floor, so 10.7 draws at 10 and -3.2 draws at -4, while the
		// logical position keeps its fraction.
		if ( !allowFloatPositions )
		{
			Vector3 pos;

			if ( !disablePositionSnap )
			{
				pos.x = Mathf.Floor( position.x );
				pos.y = Mathf.Floor( position.y );
			} else {
				pos.x = position.x;
				pos.y = position.y;
			}

			pos.z = transform.position.z;
			transform.position = pos;

			if ( useRotation )
			{
				transform.rotation = Quaternion.Euler( 0.0f, 0.0f, angle );
			}

			if ( useScaling )
			{
				transform.localScale = scale;
			}
		} else
		{
			// position is overwritten from the transform here, so movement computed this frame is
			// lost unless something else has already moved the transform.
			position.x = transform.position.x;
			position.y = transform.position.y;

			if ( useScaling )
			{
				scale = transform.localScale;
			}

			if ( useRotation )
			{
				angle = transform.rotation.eulerAngles.z;
			}
		}
	}

	/// <summary>
	/// Marks the scale as set so Start will not reset it to 1; the values are copied one axis at a
	/// time.
	/// </summary>
	public void SetScale( Vector3 newScale )
	{
		scale.x = newScale.x;
		scale.y = newScale.y;
		scale.z = newScale.z;
		scaleSet = true;
	}

	public bool IsScaleSet()
	{
		return scaleSet;
	}

	/// <summary>
	/// Makes velocity and groundVel agree, using the state the object is in now as the source.
	/// </summary>
	public void EqualizeAirAndGroundVelocity()
	{
		if ( onGround )
		{
			EqualizeAirVelocityToGroundVelocity();
		} else
		{
			EqualizeGroundVelocityToAirVelocity();
		}
	}

	/// <summary>
	/// Projects groundVel onto the slope direction. For example, groundVel 10 at groundAngle 90
	/// gives velocity (0, 10), assuming GetCleanCos and GetCleanSin act as cosine and sine.
	/// </summary>
	public void EqualizeAirVelocityToGroundVelocity()
	{
		velocity.x = groundVel * FPCommon.GetCleanCos( groundAngle * Mathf.Deg2Rad );
		velocity.y = groundVel * FPCommon.GetCleanSin( groundAngle * Mathf.Deg2Rad );
	}

	/// <summary>
	/// Takes the component of velocity along the slope's direction vector. Example: velocity (3, 4)
	/// at groundAngle 0 gives groundVel 3.
	/// </summary>
	public void EqualizeGroundVelocityToAirVelocity()
	{
		groundVel = Vector2.Dot( velocity, Quaternion.Euler( 0, 0, groundAngle ) * Vector2.right );
	}

	/// <summary>
	/// Zeroing the timer stops the next ground frame from replacing groundVel with groundFallback.
	/// </summary>
	public void DropGroundFallbackTimer()
	{
		groundFallbackTimer = 0.0f;
	}

	/// <summary>
	/// Per-frame movement entry point. It clears the previous results, runs terrain collision or
	/// plain integration, applies conveyor pushes to grounded objects, optionally runs
	/// TerrainCheck, and flushes the log.
	/// </summary>
	public void Process360Movement()
	{
		// Evaluated once per call, so nested methods read this cached flag rather than the four
		// settings.
		isLogActive = FPStage.logCollisionData && enablePhysics && terrainCollision && logCollisionData;

		// reset colliders since we're recalculating terrain collisions
		colliderGround = null;
		colliderWall = null;
		colliderRoof = null;

		// reset all collisions and debug colliders
		for ( int i = 0; i < SENSOR_COUNT; i++ )
		{
			collisionSensors[ i ].collision = false;
			collisionSensors[ i ].debugCollision = false;
		}

		// disable physics body collider, it'll interfere with sensors
		if ( colliderBody != null )
		{
			// The object's own collider sits on the same layer as the sensors, so it is turned off
			// for the line casts and turned back on afterwards.
			colliderBody.enabled = false;
		}

		// Because position is copied into prevPosition here, GetCollisionSides sees the two as
		// equal during this call and falls back to velocity to pick sides.
		prevPosition = position;
		prevVelocity = velocity;
		prevGroundVel = groundVel;
		prevAngle = angle;
		prevGroundAngle = groundAngle;
		onGroundLastFrame = onGround;

		// Each report starts at an indent of two spaces, and every nested step adds two more
		// through GetIndent.
		if ( isLogActive )
		{
			indentSize = 2;
			indent = GetIndent( indentSize, ' ' );
			sbLog.Remove( 0, sbLog.Length );
			if ( FPStage.timeEnabled ) {
				sbLog.AppendLine( $"{FPStage.currentStage.minutes:00}'{FPStage.currentStage.seconds:00}\"{FPStage.currentStage.milliSeconds:00}: Process360Movement() begins for {GetGameObjectHierarchyName( gameObject, 5 )}" );
			} else {
				sbLog.AppendLine( $"deltaTime = {FPStage.deltaTime:F6}: Process360Movement() begins for {GetGameObjectHierarchyName( gameObject, 5 )}" );
			}
			sbLog.AppendLine( $"{indent}Starting position = {position:F3}, velocity = {velocity:F3}, groundVel = {groundVel:F3}" );
		}

		if ( terrainCollision ) {
			// controlling collisions
			if ( onGround )
			{
				// A stationary object keeps its old sensorAngle unless mustRotate asks for a
				// refresh.
				if ( groundVel != 0.0f || mustRotate )
				{
					sensorAngle = groundAngle;
				}

				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}Object is onGround, groundAngle = {groundAngle:F3}" );
				}
				// The indent is raised before and lowered after the call, so lines logged inside
				// GroundCollision sit one level deeper.
				indent = GetIndent( indentSize += 2, ' ' );
				GroundCollision();
				indent = GetIndent( indentSize -= 2, ' ' );

				// This check runs after GroundCollision, so the fallback replaces whatever
				// groundVel that call produced for every ground frame until the timer runs out.
				if ( groundFallbackTimer > 0.0f )
				{
					groundVel = groundFallback;

					groundFallbackTimer -= FPStage.deltaTime;

					if ( isLogActive )
					{
						sbLog.AppendLine( $"{indent}groundFallback = {groundFallback:F3} is applied, groundFallbackTimer is now at {groundFallbackTimer:F6}" );
					}
				}
			} else
			{
				// In air the sensors do not rotate, but sensorAngle still tracks groundAngle so it
				// is current when the object lands.
				sensorAngle = groundAngle;

				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}Object is not onGround, groundAngle = {groundAngle:F3}" );
				}
				indent = GetIndent( indentSize += 2, ' ' );
				AirCollision();
				indent = GetIndent( indentSize -= 2, ' ' );
			}
		} else {
			// Without terrain collision there are no sensors: a grounded object moves along
			// groundAngle at groundVel, and an airborne one keeps its velocity.
			if ( onGround )
			{
				// proper ground movement, regulated by the speed
				velocity.x = groundVel * Mathf.Cos( groundAngle * Mathf.Deg2Rad );
				velocity.y = groundVel * Mathf.Sin( groundAngle * Mathf.Deg2Rad );
			}

			// Plain Euler step; for example, velocity (60, 0) with deltaTime 0.5 moves the object
			// 30 units right.
			position += velocity * FPStage.deltaTime;
		}

		// reverting the collider back to active state
		if ( colliderBody != null )
		{
			// Turned back on here, so other code that uses the body collider sees it enabled
			// outside the sensor pass.
			colliderBody.enabled = true;
		}

		// Consumed by this frame's sensor placement, so a later forced rotation must set it again.
		mustRotate = false;

		// Conveyor pushes only run when the stage confirms the FPConveyor class against its pool
		// type ID.
		if ( FPStage.ConfirmClassWithPoolTypeID( typeof( FPConveyor ), FPConveyor.classID ) )
		{
			FPBaseObject conveyorObject = null;
			FPConveyor conveyor;

			FPHitBox hitBox = new FPHitBox();

			// The test box is the object's half extents shifted by the sensor offsets, so it lines
			// up with the sensor frame and not the raw transform.
			hitBox.top = halfHeight + sensorOffsetY;
			hitBox.bottom = -halfHeight + sensorOffsetY;
			hitBox.right = halfWidth + sensorOffsetX;
			hitBox.left = -halfWidth + sensorOffsetX;
			hitBox.enabled = true;

			// NOTICE: this will make all conveyors in a level that are colliding with player affect player
			while ( FPStage.ForEach( FPConveyor.classID, ref conveyorObject ) )
			{
				conveyor = (FPConveyor)conveyorObject;

				// A push needs both an overlap with the conveyor's hbTouch box and onGround; every
				// overlapping conveyor adds its own push.
				if ( FPCollision.CheckOOBB( this, hitBox, conveyor, conveyor.hbTouch ) && onGround )
				{
					position.x += Mathf.Cos( conveyor.angle * Mathf.Deg2Rad ) * conveyor.pushSpeed * FPStage.deltaTime;
					position.y += Mathf.Sin( conveyor.angle * Mathf.Deg2Rad ) * conveyor.pushSpeed * FPStage.deltaTime;

					// high speed conveyor mode that attaches player to the current conveyor, but *ONLY* horizontally
					// NOTICE: this will cause issues with vertical moving and diagonal conveyors if implemented in the future
					if ( conveyor.chaseMode && Mathf.Abs( conveyor.pushSpeed ) > 6.0f )
					{
						// The chase handling only affects objects that also carry an FPPlayer
						// component, and it only runs for conveyors faster than 6 in either
						// direction.
						FPPlayer player = GetComponent<FPPlayer>();

						if ( player != null )
						{
							if ( conveyor.pushSpeed > 0 ) {
								player.direction = FPDirection.FACING_LEFT;
							} else {
								player.direction = FPDirection.FACING_RIGHT;
							}
							
							// Example with pushSpeed 8: holding left gives at least -11 (and
							// lowers groundVel by deltaTime each frame), holding right gives at
							// least -5, and no input gives -8.
							if ( player.input.left )
							{
								player.groundVel = Mathf.Max( -conveyor.pushSpeed - 3, player.groundVel - FPStage.deltaTime );
							} else if ( player.input.right ) {
								player.groundVel = Mathf.Max( -conveyor.pushSpeed + 3, player.groundVel );
							} else {
								player.groundVel = -conveyor.pushSpeed;
							}

							// platformVelocity.x is set to the belt speed, and GroundCollision
							// uses it to choose a wall side when groundVel itself is zero.
							player.platformVelocity.x = conveyor.pushSpeed;
							player.chaseMode = true;
						}
					}
				}
			}
		}

		// Runs after collision and conveyors, so its push-outs act on the final position of the
		// frame.
		if ( playerTerrainCheck )
		{
			TerrainCheck();
		}

		if ( isLogActive ) {
			sbLog.AppendLine( $"{indent}Ending position = {position:F3}, velocity = {velocity:F3}, groundVel = {groundVel:F3}, groundAngle = {groundAngle:F3}, onGround = {( onGround ? "true" : "false" )}" );
			// Passing gameObject as context lets the editor highlight the object when the log
			// entry is selected.
			Debug.Log( sbLog.ToString(), gameObject );
			sbLog.Remove( 0, sbLog.Length );
		}
	}

	/// <summary>
	/// Places sensor start points around the unrotated box in world space. Air casts are built from
	/// these start points plus destination, so the end and gripStart fields are not set here.
	/// </summary>
	private void PositionSensorsInAir()
	{
		collisionSensors[ 0 ].start.x = -halfWidth + 2.0f;
		collisionSensors[ 1 ].start.x = 0.0f;
		collisionSensors[ 2 ].start.x = halfWidth - 2.0f;
		collisionSensors[ 3 ].start.x = halfWidth * -0.5f;
		collisionSensors[ 4 ].start.x = halfWidth * 0.5f;

		collisionSensors[ 0 ].start.y = -halfHeight;
		collisionSensors[ 1 ].start.y = -halfHeight;
		collisionSensors[ 2 ].start.y = -halfHeight;
		collisionSensors[ 3 ].start.y = -halfHeight;
		collisionSensors[ 4 ].start.y = -halfHeight;

		collisionSensors[ 5 ].start.x = -halfWidth;
		collisionSensors[ 6 ].start.x = halfWidth;
		collisionSensors[ 5 ].start.y = wallOffset;
		collisionSensors[ 6 ].start.y = wallOffset;

		collisionSensors[ 7 ].start.x = -halfWidth;
		collisionSensors[ 8 ].start.x = halfWidth;
		collisionSensors[ 7 ].start.y = 2.0f - halfHeight;
		collisionSensors[ 8 ].start.y = 2.0f - halfHeight;

		collisionSensors[ 9 ].start.x = -halfWidth;
		collisionSensors[ 10 ].start.x = halfWidth;
		collisionSensors[ 9 ].start.y = halfHeight - 2.0f;
		collisionSensors[ 10 ].start.y = halfHeight - 2.0f;

		collisionSensors[ 11 ].start.x = -halfWidth + 2.0f;
		collisionSensors[ 12 ].start.x = 0;
		collisionSensors[ 13 ].start.x = halfWidth - 2.0f;
		collisionSensors[ 11 ].start.y = halfHeight;
		collisionSensors[ 12 ].start.y = halfHeight;
		collisionSensors[ 13 ].start.y = halfHeight;

		// With negative scale.x the horizontal sensor offset is subtracted, mirroring the sensor
		// frame with the sprite.
		for ( int i = 0; i < SENSOR_COUNT; i++ )
		{
			if ( scale.x >= 0 ) {
				collisionSensors[ i ].start.x += position.x + sensorOffsetX;
			} else {
				collisionSensors[ i ].start.x += position.x - sensorOffsetX;
			}
			collisionSensors[ i ].start.y += position.y + sensorOffsetY;
		}
	}

	/// <summary>
	/// Builds every sensor in local space, adds the sensor offset, rotates the whole set by
	/// sensorAngle around the object's origin, and only then translates it to position, so the
	/// sensors lie flat against walls and ceilings.
	/// </summary>
	private void PositionSensorsOnGround()
	{
		collisionSensors[ 0 ].start.x = -halfWidth + 2.0f;
		collisionSensors[ 1 ].start.x = 0;
		collisionSensors[ 2 ].start.x = halfWidth - 2.0f;
		collisionSensors[ 3 ].start.x = halfWidth * -0.5f;
		collisionSensors[ 4 ].start.x = halfWidth * 0.5f;

		collisionSensors[ 0 ].end.x = collisionSensors[ 0 ].start.x;
		collisionSensors[ 1 ].end.x = collisionSensors[ 1 ].start.x;
		collisionSensors[ 2 ].end.x = collisionSensors[ 2 ].start.x;
		collisionSensors[ 3 ].end.x = collisionSensors[ 3 ].start.x;
		collisionSensors[ 4 ].end.x = collisionSensors[ 4 ].start.x;

		collisionSensors[ 0 ].gripStart.x = collisionSensors[ 0 ].start.x;
		collisionSensors[ 1 ].gripStart.x = collisionSensors[ 1 ].start.x;
		collisionSensors[ 2 ].gripStart.x = collisionSensors[ 2 ].start.x;
		collisionSensors[ 3 ].gripStart.x = collisionSensors[ 3 ].start.x;
		collisionSensors[ 4 ].gripStart.x = collisionSensors[ 4 ].start.x;

		collisionSensors[ 0 ].start.y = -halfHeight;
		collisionSensors[ 1 ].start.y = -halfHeight;
		collisionSensors[ 2 ].start.y = -halfHeight;
		collisionSensors[ 3 ].start.y = -halfHeight;
		collisionSensors[ 4 ].start.y = -halfHeight;

		// Floor casts run from 12 above the foot line to 12 below it, so the object can snap to
		// floors within 12 units either way; this matches the 12-unit step size in
		// GroundCollision.
		collisionSensors[ 0 ].gripStart.y = -halfHeight + 12.0f;
		collisionSensors[ 1 ].gripStart.y = -halfHeight + 12.0f;
		collisionSensors[ 2 ].gripStart.y = -halfHeight + 12.0f;
		collisionSensors[ 3 ].gripStart.y = -halfHeight + 12.0f;
		collisionSensors[ 4 ].gripStart.y = -halfHeight + 12.0f;

		// The end is 24 units past gripStart along the rotated down axis.
		collisionSensors[ 0 ].end.y = -halfHeight - 12.0f;
		collisionSensors[ 1 ].end.y = -halfHeight - 12.0f;
		collisionSensors[ 2 ].end.y = -halfHeight - 12.0f;
		collisionSensors[ 3 ].end.y = -halfHeight - 12.0f;
		collisionSensors[ 4 ].end.y = -halfHeight - 12.0f;

		collisionSensors[ 5 ].start.x = -halfWidth;
		collisionSensors[ 6 ].start.x = halfWidth;

		collisionSensors[ 5 ].start.y = wallOffset;
		collisionSensors[ 6 ].start.y = wallOffset;

		// Wall sensors cast from gripStart at x = 0, which is the body's center line. The cast
		// therefore covers the whole half width before reaching past the edge.
		collisionSensors[ 5 ].gripStart.x = 0.0f;
		collisionSensors[ 6 ].gripStart.x = 0.0f;

		collisionSensors[ 5 ].gripStart.y = wallOffset;
		collisionSensors[ 6 ].gripStart.y = wallOffset;

		collisionSensors[ 7 ].start.x = -halfWidth;
		collisionSensors[ 8 ].start.x = halfWidth;
		collisionSensors[ 7 ].start.y = 2.0f - halfHeight;
		collisionSensors[ 8 ].start.y = 2.0f - halfHeight;

		collisionSensors[ 7 ].gripStart.x = 0.0f;
		collisionSensors[ 8 ].gripStart.x = 0.0f;
		collisionSensors[ 7 ].gripStart.y = 2.0f - halfHeight;
		collisionSensors[ 8 ].gripStart.y = 2.0f - halfHeight;

		collisionSensors[ 9 ].start.x = -halfWidth;
		collisionSensors[ 10 ].start.x = halfWidth;
		collisionSensors[ 9 ].start.y = halfHeight - 2.0f;
		collisionSensors[ 10 ].start.y = halfHeight - 2.0f;

		collisionSensors[ 9 ].gripStart.x = 0.0f;
		collisionSensors[ 10 ].gripStart.x = 0.0f;
		collisionSensors[ 9 ].gripStart.y = halfHeight - 2.0f;
		collisionSensors[ 10 ].gripStart.y = halfHeight - 2.0f;

		collisionSensors[ 11 ].start.x = -halfWidth + 2.0f;
		collisionSensors[ 12 ].start.x = 0.0f;
		collisionSensors[ 13 ].start.x = halfWidth - 2.0f;
		collisionSensors[ 11 ].start.y = halfHeight;
		collisionSensors[ 12 ].start.y = halfHeight;
		collisionSensors[ 13 ].start.y = halfHeight;

		// Roof sensors mirror the floor ones: they run from 12 inside the top edge to 12 beyond
		// it.
		collisionSensors[ 11 ].gripStart.x = -halfWidth + 2.0f;
		collisionSensors[ 12 ].gripStart.x = 0.0f;
		collisionSensors[ 13 ].gripStart.x = halfWidth - 2.0f;
		collisionSensors[ 11 ].gripStart.y = halfHeight - 12.0f;
		collisionSensors[ 12 ].gripStart.y = halfHeight - 12.0f;
		collisionSensors[ 13 ].gripStart.y = halfHeight - 12.0f;

		collisionSensors[ 11 ].end.x = -halfWidth + 2.0f;
		collisionSensors[ 12 ].end.x = 0.0f;
		collisionSensors[ 13 ].end.x = halfWidth - 2.0f;
		collisionSensors[ 11 ].end.y = halfHeight + 12.0f;
		collisionSensors[ 12 ].end.y = halfHeight + 12.0f;
		collisionSensors[ 13 ].end.y = halfHeight + 12.0f;

		// Rotation is around the local origin before translation, so sensorOffsetX and
		// sensorOffsetY rotate too.
		Quaternion rotate = Quaternion.Euler( 0, 0, sensorAngle );

		// The 405 adds 360 plus 45, so each quadrant is centered on a multiple of 90. Examples: 0
		// gives 0, 90 gives 1, 314 gives 3, and 315 wraps to 0.
		quadrant = ((int)sensorAngle + 405) % 360 / 90;

		for ( int i = 0; i < SENSOR_COUNT; i++ )
		{
			if ( scale.x >= 0 ) {
				collisionSensors[ i ].start.x += sensorOffsetX;
				collisionSensors[ i ].gripStart.x += sensorOffsetX;
				collisionSensors[ i ].end.x += sensorOffsetX;
			} else {
				collisionSensors[ i ].start.x -= sensorOffsetX;
				collisionSensors[ i ].gripStart.x -= sensorOffsetX;
				collisionSensors[ i ].end.x -= sensorOffsetX;
			}
			collisionSensors[ i ].start.y += sensorOffsetY;
			collisionSensors[ i ].gripStart.y += sensorOffsetY;
			collisionSensors[ i ].end.y += sensorOffsetY;
			// Rotating a Vector2 by a Quaternion goes through an implicit conversion to Vector3
			// and back, which drops z.
			collisionSensors[ i ].start = rotate * collisionSensors[ i ].start;
			collisionSensors[ i ].gripStart = rotate * collisionSensors[ i ].gripStart;
			collisionSensors[ i ].end = rotate * collisionSensors[ i ].end;
			collisionSensors[ i ].start.x += position.x;
			collisionSensors[ i ].start.y += position.y;
			collisionSensors[ i ].gripStart.x += position.x;
			collisionSensors[ i ].gripStart.y += position.y;
			collisionSensors[ i ].end.x += position.x;
			collisionSensors[ i ].end.y += position.y;
		}
	}

	/// <summary>
	/// Picks which wall sensors (collisionSideX and collisionBoth) and which of floor or roof
	/// (collisionSideY) AirCollision should test, based on the direction of movement.
	/// </summary>
	private void GetCollisionSides()
	{
		Vector2 temp;

		// This branch is normally not taken, because Process360Movement copies position into
		// prevPosition before AirCollision.
		if ( prevPosition != position )
		{
			temp.x = ( position.x - prevPosition.x ) * FPStage.deltaTime;
			temp.y = ( position.y - prevPosition.y ) * FPStage.deltaTime;
		} else {
			temp.x = velocity.x * FPStage.deltaTime;
			temp.y = velocity.y * FPStage.deltaTime;

			// This line replaces the two above it: the sides come from velocity rotated into
			// gravity's frame, so "down" follows gravityAngle.
			temp = Quaternion.Euler( 0, 0, -gravityAngle ) * velocity;
		}
		
		// Below 0.001 horizontally both sides are checked; for example, temp (0.0005, -3) gives
		// sensors 5 to 10 and the floor.
		if ( Mathf.Abs( temp.x ) < 0.001f )	// no horizontal collision
		{
			collisionBoth = 1;
			collisionSideX = 5;
		} else if ( temp.x > 0 ) {	// crashing with right wall
			collisionBoth = 2;
			collisionSideX = 6;
		} else {	// crashing with left wall
			collisionBoth = 2;
			collisionSideX = 5;
		}

		// Zero vertical motion counts as falling, so the floor sensors are tested.
		if ( temp.y <= 0 ) {	// crashing with floor
			collisionSideY = 0;
		} else {	// crashing with roof
			collisionSideY = 11;
		}
	}

	/// <summary>
	/// Moves an airborne object by velocity times deltaTime. It first clips the x part against the
	/// nearest wall hit, then clips the y part against floor or roof. Finally it rebuilds velocity,
	/// and on a floor landing switches to ground mode and snaps through GroundCollision(false).
	/// </summary>
	private void AirCollision()
	{
		if ( isLogActive )
		{
			sbLog.AppendLine( $"{indent}AirCollision() begins" );
		}

		// Sensors must be placed before the side check and casts, since they are positioned from
		// the current position.
		PositionSensorsInAir();
		GetCollisionSides();

		// This is the full unclipped move for the frame; the wall and floor passes below may
		// shorten each axis.
		destination.x = velocity.x * FPStage.deltaTime;
		destination.y = velocity.y * FPStage.deltaTime;

		if ( isLogActive )
		{
			sbLog.AppendLine( $"{indent}Starting air destination = {destination:F3}" );
		}

		int selSensor = -1;
		float sensorDistance;
		float selDistance = Mathf.Infinity;
////////////////////////////////////////////////////////////////////////////////
// wall collisions
	
		indentSize = indentSize += 2;
		indent = GetIndent( indentSize, ' ' );
		// Example: moving right gives collisionSideX 6 and step 2, so sensors 6, 8 and 10 run;
		// with no horizontal motion all of 5 to 10 run.
		for ( int i = collisionSideX; i < 11; i = i + collisionBoth )	// if in air we need to check only left or right collision, depending on destination
		{
			collisionSensors[ i ].end.x = collisionSensors[ i ].start.x + destination.x;
			collisionSensors[ i ].end.y = collisionSensors[ i ].start.y;

			// Wall casts are purely horizontal from start by destination.x; the vertical part is
			// handled later by the floor and roof pass.
			int hit = Physics2D.LinecastNonAlloc( collisionSensors[ i ].start, collisionSensors[ i ].end, collisionSensors[ i ].result, collisionLayer );

			if ( hit > 0 )
			{
				// Sensors 5 and 6 accept any collider not tagged "Terrain Platform", so the object
				// can pass sideways through platforms.
				if ( i < 7 )	// this is a preliminary sensor check most likely for wall checks, regardless of platform
				{
					if ( collisionSensors[ i ].result[ 0 ].collider.tag != "Terrain Platform" )
					{
						// A hit with normal.y of exactly ±1 is a flat floor or ceiling edge and is
						// not treated as a wall.
						if ( Mathf.Abs( collisionSensors[ i ].result[ 0 ].normal.y ) < 1.0f )
						{
							collisionSensors[ i ].collision = true;
							collisionSensors[ i ].debugCollision = true;

							// Squared distance is enough to compare hits, since only the smallest
							// one is kept.
							sensorDistance = ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].gripStart.x ) * ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].gripStart.x ) + ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].gripStart.y ) * ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].gripStart.y );

							if ( sensorDistance < selDistance )
							{
								selSensor = i;
								selDistance = sensorDistance;
							}

							if ( isLogActive )
							{
								sbLog.AppendLine( $"{indent}Wall collision on sensor {i}: distance = {collisionSensors[ i ].result[0].distance:F3}; point = {collisionSensors[ i ].result[0].point:F3}; normal = {collisionSensors[ i ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ i ].result[0].collider.gameObject, 5 )}" );
							}
						} else
						{
							collisionSensors[ i ].collision = false;
							collisionSensors[ i ].debugCollision = false;
						}
					} else {
						collisionSensors[ i ].collision = false;
						collisionSensors[ i ].debugCollision = false;
					}
				} else {	// this is most likely a preliminary sensor check for ceiling, regardless of platform
					// Sensors 7 to 10 skip both "Terrain Platform" and "Terrain Solid" tags and
					// need a steeper normal (|y| < 0.9), so they only react to other tagged
					// colliders.
					if ( collisionSensors[ i ].result[ 0 ].collider.tag != "Terrain Platform" && collisionSensors[ i ].result[ 0 ].collider.tag != "Terrain Solid" )
					{
						if ( Mathf.Abs( collisionSensors[ i ].result[ 0 ].normal.y ) < 0.9f )
						{
							collisionSensors[ i ].collision = true;
							collisionSensors[ i ].debugCollision = true;

							sensorDistance = ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].gripStart.x ) * ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].gripStart.x ) + ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].gripStart.y ) * ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].gripStart.y );

							if ( sensorDistance < selDistance )
							{
								selSensor = i;
								selDistance = sensorDistance;
							}

							if ( isLogActive )
							{
								sbLog.AppendLine( $"{indent}Wall collision on sensor {i}: distance = {collisionSensors[ i ].result[0].distance:F3}; point = {collisionSensors[ i ].result[0].point:F3}; normal = {collisionSensors[ i ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ i ].result[0].collider.gameObject, 5 )}" );
							}
						} else
						{
							collisionSensors[ i ].collision = false;
							collisionSensors[ i ].debugCollision = false;
						}
					} else {
						collisionSensors[ i ].collision = false;
						collisionSensors[ i ].debugCollision = false;
					}
				}
			} else
			{
				collisionSensors[ i ].collision = false;
				collisionSensors[ i ].debugCollision = false;
			}
		}

		indentSize = indentSize -= 2;
		indent = GetIndent( indentSize, ' ' );
/////////////////////////////////////////////////////////////////////////////////////
		if ( selSensor > -1 )
		{
			if ( isLogActive )
			{
				sbLog.Append( $"{indent}selSensor for walls is {selSensor}, destination altered from {destination:F3} " );
			}
			// The closest wall hit wins, and the horizontal move is cut to end exactly at its
			// contact point.
			colliderWall = collisionSensors[ selSensor ].result[0].collider;
			// Measured from start, the sensor's edge point, so the body edge ends on the wall.
			destination.x = collisionSensors[ selSensor ].result[ 0 ].point.x - collisionSensors[ selSensor ].start.x;
			// -1 marks "wall hit" for the velocity rebuild below, where it zeroes the horizontal
			// speed.
			collisionSideX = -1;
			if ( isLogActive )
			{
				sbLog.AppendLine( $"to {destination:F3}" );
			}
		}

		// Selects sensors 0 to 2 for the floor or 11 to 13 for the roof; each cast runs vertically
		// by destination.y.
		int iy = collisionSideY;
		int by = collisionSideY + 3;

		indentSize = indentSize += 2;
		indent = GetIndent( indentSize, ' ' );
		// Floor and roof casts use the y move only; horizontal clipping has already been applied
		// to destination.x.
		for ( int i = iy; i < by; i++ )
		{
			collisionSensors[ i ].end.x = collisionSensors[ i ].start.x;
			collisionSensors[ i ].end.y = collisionSensors[ i ].start.y + destination.y;

			int hit = Physics2D.LinecastNonAlloc( collisionSensors[ i ].start, collisionSensors[ i ].end, collisionSensors[ i ].result, collisionLayer );

			if ( hit > 0 )
			{
				collisionSensors[ i ].collision = true;
				collisionSensors[ i ].debugCollision = true;
			} else {
				collisionSensors[ i ].collision = false;
				collisionSensors[ i ].debugCollision = false;
			}
		}

		selSensor = -1;

		selDistance = Mathf.Infinity;

		// Candidates are ranked after all three casts, by squared distance from their start
		// points.
		for ( int i = iy; i < by; i++ )
		{
			if ( collisionSensors[ i ].collision )
			{
				sensorDistance = ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].start.x ) * ( collisionSensors[ i ].result[0].point.x - collisionSensors[ i ].start.x ) + ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].start.y ) * ( collisionSensors[ i ].result[0].point.y - collisionSensors[ i ].start.y );

				if ( sensorDistance < selDistance )
				{
					// A perfectly vertical surface (|normal.x| = 1) cannot be a floor or roof
					// here.
					if ( Mathf.Abs( collisionSensors[ i ].result[ 0 ].normal.x ) < 1.0f )
					{
						selSensor = i;
						selDistance = sensorDistance;
					}
				}

				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}{(collisionSideY == 0 ? "Floor" : "Roof")} collision on sensor {i}: distance = {collisionSensors[ i ].result[0].distance:F3}; point = {collisionSensors[ i ].result[0].point:F3}; normal = {collisionSensors[ i ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ i ].result[0].collider.gameObject, 5 )}" );
				}
			}
		}

		indentSize = indentSize -= 2;
		indent = GetIndent( indentSize, ' ' );

		if ( selSensor > -1 )
		{
			if ( isLogActive )
			{
				sbLog.AppendLine( $"{indent}selSensor for {(collisionSideY == 0 ? "floor" : "roof")} is {selSensor}, closest collider's tag is \"{collisionSensors[ selSensor].result[0].collider.tag}\"" );
			}

			// Platforms only block when the velocity points against gravity's up direction, so the
			// object can jump up through them. This check applies to roof sensors too.
			if ( collisionSensors[ selSensor].result[0].collider.tag == "Terrain Platform" )
			{
				// Rotating by -gravityAngle puts velocity in gravity's frame, where negative y
				// means falling.
				if ( ( Quaternion.Euler( 0f, 0f, -gravityAngle ) * velocity ).y < 0.0f )
				{
					if ( collisionSideY == 0 ) {
						collisionSideY = -1;
					} else {
						collisionSideY = -2;
					}
					
					if ( isLogActive )
					{
						sbLog.Append( $"{indent}destination is altered from {destination:F3} " );
					}

					// Clips the vertical move to the contact point so the sensor's edge ends on
					// the surface.
					destination.y = collisionSensors[ selSensor ].result[ 0 ].point.y - collisionSensors[ selSensor ].start.y;
					
					if ( isLogActive )
					{
						sbLog.Append( $"to {destination:F3}" );
					}

					if ( collisionSideY == -1 )
					{
						if ( isLogActive )
						{
							sbLog.Append( $", groundAngle is altered from {groundAngle:F3} " );
						}
						
						// A surface normal is turned into a slope angle. Example: normal (0, 1)
						// gives 0, and (-0.707, 0.707) gives -atan2(-0.707, 0.707) = 45 degrees;
						// Repeat keeps the result in 0 to 360.
						groundAngle = -Mathf.Atan2( collisionSensors[ selSensor ].result[0].normal.x, collisionSensors[ selSensor ].result[0].normal.y ) * Mathf.Rad2Deg;
						groundAngle = Mathf.Repeat( groundAngle + 360, 360 );

						if ( isLogActive )
						{
							sbLog.Append( $"to {groundAngle:F3}" );
						}
					}

					if ( isLogActive )
					{
						sbLog.AppendLine();
					}
				}
			} else {
				if ( collisionSideY == 0 ) {
					collisionSideY = -1;
				} else {
					collisionSideY = -2;
				}

				if ( isLogActive )
				{
					sbLog.Append( $"{indent}destination is altered from {destination:F3} " );
				}

				destination.y = collisionSensors[ selSensor ].result[ 0 ].point.y - collisionSensors[ selSensor ].start.y;

				if ( isLogActive )
				{
					sbLog.Append( $"to {destination:F3}" );
				}

				if ( collisionSideY == -1 )
				{
					if ( isLogActive )
					{
						sbLog.Append( $", groundAngle is altered from {groundAngle:F3} " );
					}

					groundAngle = -Mathf.Atan2( collisionSensors[ selSensor ].result[0].normal.x, collisionSensors[ selSensor ].result[0].normal.y ) * Mathf.Rad2Deg;

					groundAngle = Mathf.Repeat( groundAngle + 360, 360 );

					if ( isLogActive )
					{
						sbLog.Append( $"to {groundAngle:F3}" );
					}
				}

				if ( isLogActive )
				{
					sbLog.AppendLine();
				}
			}

			// Indices above 10 are the roof sensors 11 to 13, so a roof hit records its own angle
			// separately from groundAngle.
			if ( selSensor > 10 )
			{
				if ( isLogActive )
				{
					sbLog.Append( $"{indent}ceilingAngle is altered from {ceilingAngle:F3} " );
				}

				ceilingAngle = -Mathf.Atan2( collisionSensors[ selSensor ].result[0].normal.x, collisionSensors[ selSensor ].result[0].normal.y ) * Mathf.Rad2Deg;
				ceilingAngle = Mathf.Repeat( ceilingAngle + 360, 360 );

				if ( isLogActive )
				{
					sbLog.AppendLine( $"to {ceilingAngle:F3}" );
				}
			}
		}
/////////////////////////////////////////////////////////////////////////////////////
		position.x += destination.x;
		// Both clipped axes are applied together, after all sensor decisions are made.
		position.y += destination.y;

		if ( isLogActive )
		{
			sbLog.AppendLine( $"{indent}Object moved in air with destination = {destination:F3}, now in position {position:F3}" );
		}

		// Velocity is only rebuilt after a contact; otherwise the air velocity carries over
		// untouched.
		if ( collisionSideX < 0 || collisionSideY < 0 )	// velocity is disrupted by the floor or wall collision
		{
			Vector2 tempVel;
			// Working in gravity's frame lets the same x and y rules apply under any gravityAngle.
			tempVel = Quaternion.Euler( 0f, 0f, -gravityAngle ) * velocity;

			if ( isLogActive )
			{
				sbLog.Append( $"{indent}Adjusting the original velocity due to collisions; tempVel set to {tempVel:F3}" );
			}

			// Hitting a wall removes all horizontal speed, and groundVel is cleared too.
			if ( collisionSideX == -1 )
			{
				tempVel.x = 0.0f;
				groundVel = 0.0f;

				if ( isLogActive )
				{
					sbLog.Append( $" but its x set to 0.0 due to wall collision, along with groundVel set to 0.0" );
				}
			}

			if ( isLogActive )
			{
				sbLog.AppendLine();
			}

			// collisionSideY here is -1 for a floor landing, -2 for a roof hit, or still 0 or 11
			// when only a wall was hit.
			switch ( collisionSideY )
			{
				case -1:	// floor collision
					colliderGround = collisionSensors[ selSensor ].result[0].collider;

					// Converts the landing velocity into slope speed according to how steep the
					// new floor is. Example: tempVel (2, -10) on a 45-degree floor fails |2| >
					// 8.4, so groundVel = -10 × 0.84 = -8.4. The 300 to 360 range mirrors this
					// with the sign flipped.
					if ( groundAngle < 180 )
					{
						if ( groundAngle < 30 )
						{
							groundVel = tempVel.x;
						} else if ( groundAngle < 60 )
						{
							if ( Mathf.Abs( tempVel.x ) > Mathf.Abs( tempVel.y ) * 0.84f )
							{
								groundVel = tempVel.x;
							} else
							{
								groundVel = tempVel.y * 0.84f;
							}
						} else if ( Mathf.Abs( tempVel.x ) > Mathf.Abs( tempVel.y ) )
						{
							groundVel = tempVel.x;
						} else {
							groundVel = tempVel.y;
						}
					} else if ( groundAngle > 330 )
					{
						groundVel = tempVel.x;
					} else if ( groundAngle > 300 )
					{
						if ( Mathf.Abs( tempVel.x ) > Mathf.Abs( tempVel.y ) * 0.84f )
						{
							groundVel = tempVel.x;
						} else
						{
							groundVel = tempVel.y * -0.84f;
						}
					} else if ( Mathf.Abs( tempVel.x ) > Mathf.Abs( tempVel.y ) )
					{
						groundVel = tempVel.x;
					} else {
						groundVel = -tempVel.y;
					}

					if ( isLogActive )
					{
						sbLog.AppendLine( $"{indent}Ground collision detected, according to groundAngle = {groundAngle:F3} groundVel is set to {groundVel:F3}" );
					}

					// Landing clears any wall contact recorded earlier in the same air pass.
					colliderWall = null;
					onGround = true;

					if ( isLogActive )
					{
						sbLog.Append( $"{indent}Altering velocity according to tempVel = {tempVel:F3} from {velocity:F3} " );
					}
					// Velocity is rebuilt from groundVel along the new slope; the -8.4 example at
					// 45 degrees gives about (-5.94, -5.94).
					velocity.x = groundVel * Mathf.Cos( groundAngle * Mathf.Deg2Rad );
					velocity.y = groundVel * Mathf.Sin( groundAngle * Mathf.Deg2Rad );
					if ( isLogActive )
					{
						sbLog.AppendLine( $"to {velocity:F3}" );
					}

					if ( isLogActive )
					{
						sbLog.AppendLine( $"{indent}AirCollision() transferring to GroundCollision(false)" );
					}
					indentSize = indentSize += 2;
					indent = GetIndent( indentSize, ' ' );
					// Snaps the object onto the new floor without wall checks; with nonzero
					// groundVel this call also arms groundFallback for 2.0 time units.
					GroundCollision( false );
					indentSize = indentSize -= 2;
					indent = GetIndent( indentSize, ' ' );
					if ( isLogActive )
					{
						sbLog.AppendLine( $"{indent}AirCollision() continuing from GroundCollision(false)" );
					}
					break;
				case -2:	// roof collision
					colliderRoof = collisionSensors[ selSensor ].result[0].collider;
					tempVel.y = 0.0f;

					if ( isLogActive )
					{
						sbLog.AppendLine( $"{indent}Roof collision detected, tempVel's y set to 0.0" );
					}

					if ( isLogActive )
					{
						sbLog.Append( $"{indent}Altering velocity according to tempVel = {tempVel:F3} from {velocity:F3} " );
					}
					// Only the upward component is removed; horizontal speed in gravity's frame is
					// kept, then rotated back to world space.
					velocity = Quaternion.Euler( 0f, 0f, gravityAngle ) * tempVel;
					if ( isLogActive )
					{
						sbLog.AppendLine( $"to {velocity:F3}" );
					}
					break;
				default:
					if ( isLogActive )
					{
						sbLog.Append( $"{indent}Altering velocity according to tempVel = {tempVel:F3} from {velocity:F3} " );
					}
					// After a wall-only hit the zeroed x part is rotated back into world space,
					// and vertical speed is kept.
					velocity = Quaternion.Euler( 0f, 0f, gravityAngle ) * tempVel;
					if ( isLogActive )
					{
						sbLog.AppendLine( $"to {velocity:F3}" );
					}
					break;
			}
		}

		if ( isLogActive )
		{
			sbLog.AppendLine( $"{indent}AirCollision() ends" );
		}
	}

	/// <summary>
	/// Moves a grounded object along sensorAngle in steps of at most 12 units. Each step places the
	/// sensors, stops at the nearest wall, follows the floor by averaging the gripping normals, and
	/// drops to air when no floor grips. With doWalls false the wall pass is skipped and the
	/// groundVel fallback is armed instead.
	/// </summary>
	private void GroundCollision( bool doWalls = true )
	{
		if ( isLogActive )
		{
			sbLog.AppendLine( $"{indent}GroundCollision({(doWalls ? "true" : "false")}) begins" );
		}

		int i, j, runs;
		int selSensor = -1;
		
		float sensorDistance;

		float selDistance = Mathf.Infinity;
	
		// prepare to split the motion into steps that are 12 pixels long each
		float tempVel = groundVel * FPStage.deltaTime;
		// Example: groundVel × deltaTime = 30 gives runs = floor(30 / 12) + 1 = 3, so each step
		// moves 10 units; a zero move still runs one step so the floor is re-probed.
		runs = (int)( Mathf.Abs( tempVel ) / 12 ) + 1;

		// Steps are capped at 12 so each one stays within the 12-unit reach of the floor sensors.
		tempVel = tempVel / runs;	// get velocity for each step

		if ( isLogActive ) {
			if ( runs > 1 )
			{
				sbLog.AppendLine( $"{indent}Ground collision processing of groundVel ({groundVel:F3}) over deltaTime ({FPStage.deltaTime:F6}) = {groundVel * FPStage.deltaTime:F6} is split into {runs} steps of stepVel = {tempVel:F3}" );
			} else {
				sbLog.AppendLine( $"{indent}Ground collision processing of groundVel ({groundVel:F3}) over deltaTime ({FPStage.deltaTime:F6}) = {groundVel * FPStage.deltaTime:F6} is calculated in a single step" );
			}
		}

		// check for which side can touch a wall based on groundVel
		if ( Mathf.Abs( groundVel ) >= 0.001f )
		{
			// The wall side follows groundVel, then the platform's horizontal speed projected on
			// the slope, and both sides are checked when neither is moving.
			collisionBoth = 2;

			if ( groundVel > 0 ) {
				collisionSideX = 6;
			} else {
				collisionSideX = 5;
			}
		} else if ( Mathf.Abs( platformVelocity.x * Mathf.Cos( groundAngle * Mathf.Deg2Rad ) ) >= 0.001f )
		{
			collisionBoth = 2;

			if ( platformVelocity.x * Mathf.Cos( groundAngle * Mathf.Deg2Rad ) > 0 ) {
				collisionSideX = 6;
			} else {
				collisionSideX = 5;
			}
		} else {
			collisionBoth = 1;
			collisionSideX = 5;
		}

		indent = GetIndent( indentSize += 2, ' ' );

		// Setting i = runs inside the loop ends it after the current step, which is how walls and
		// falling off stop further steps.
		for ( i = 0; i < runs; i++ )	// make as many steps as necessary
		{
			if ( isLogActive && runs > 1 )
			{
				sbLog.AppendLine( $"{indent}Ground collision starts processing step {i}" );
			}

			indent = GetIndent( indentSize += 2, ' ' );

			// Because sensorAngle is refreshed each step, the sensors rotate to the slope angle
			// measured at the end of the previous step.
			if ( groundVel != 0.0f || mustRotate )
			{
				sensorAngle = groundAngle;
			}

			// Velocity is recomputed from groundVel each step, so a wall stop (groundVel 0) shows
			// up as zero velocity later.
			velocity.x = groundVel * Mathf.Cos( groundAngle * Mathf.Deg2Rad );
			velocity.y = groundVel * Mathf.Sin( groundAngle * Mathf.Deg2Rad );

			destination.x = tempVel * Mathf.Cos( sensorAngle * Mathf.Deg2Rad );
			destination.y = tempVel * Mathf.Sin( sensorAngle * Mathf.Deg2Rad );

			if ( isLogActive )
			{
				sbLog.AppendLine( $"{indent}velocity = {velocity:F3}, step's destination = {destination:F3}" );
			}

			// reposition all the sensors for the current run
			PositionSensorsOnGround();

			// The sensors are rebuilt from the current position and sensorAngle in every step.
			selSensor = -1;

			selDistance = Mathf.Infinity;

			// calculate the wall collision
			if ( doWalls )
			{
				indent = GetIndent( indentSize += 2, ' ' );

				// Ground wall casts run along the slope by the step's destination, from gripStart
				// on the center line to the side edge plus the step.
				for ( j = collisionSideX; j < 11; j = j + collisionBoth )
				{
					collisionSensors[ j ].end.x = collisionSensors[ j ].start.x + destination.x;
					collisionSensors[ j ].end.y = collisionSensors[ j ].start.y + destination.y;

					if ( isLogActive && j < 7 )
					{
						sbLog.AppendLine( $"{indent}Wall collision sensor {j} gripStart = {collisionSensors[ j ].start:F3}, start = {collisionSensors[ j ].gripStart:F3}, end = {collisionSensors[ j ].end:F3}" );
					}

					// Casting from gripStart rather than start covers the body's inner half as
					// well, so a wall already inside the body is still found.
					int hit = Physics2D.LinecastNonAlloc( collisionSensors[ j ].gripStart, collisionSensors[ j ].end, collisionSensors[ j ].result, collisionLayer );

					if ( hit > 0 )
					{
						if ( j < 7 ) // wall-checking sensors
						{
							if ( collisionSensors[ j ].result[ 0 ].collider.tag != "Terrain Platform" )
							{
								collisionSensors[ j ].collision = true;
								collisionSensors[ j ].debugCollision = true;

								sensorDistance = ( collisionSensors[ j ].result[0].point.x - collisionSensors[ j ].gripStart.x ) * ( collisionSensors[ j ].result[0].point.x - collisionSensors[ j ].gripStart.x ) + ( collisionSensors[ j ].result[0].point.y - collisionSensors[ j ].gripStart.y ) * ( collisionSensors[ j ].result[0].point.y - collisionSensors[ j ].gripStart.y );

								if ( sensorDistance < selDistance )
								{
									selSensor = j;
									selDistance = sensorDistance;
								}

								if ( isLogActive )
								{
									sbLog.AppendLine( $"{indent}Wall collision on sensor {j}: distance = {collisionSensors[ j ].result[0].distance:F3}; point = {collisionSensors[ j ].result[0].point:F3}; normal = {collisionSensors[ j ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ j ].result[0].collider.gameObject, 5 )}" );
								}
							} else {
								collisionSensors[ j ].collision = false;
								collisionSensors[ j ].debugCollision = false;
							}
						} else // ceiling-checking sensors
						{
							if ( collisionSensors[ j ].result[ 0 ].collider.tag != "Terrain Platform" && collisionSensors[ j ].result[ 0 ].collider.tag != "Terrain Solid" )
							{
								collisionSensors[ j ].collision = true;
								collisionSensors[ j ].debugCollision = true;

								sensorDistance = ( collisionSensors[ j ].result[0].point.x - collisionSensors[ j ].gripStart.x ) * ( collisionSensors[ j ].result[0].point.x - collisionSensors[ j ].gripStart.x ) + ( collisionSensors[ j ].result[0].point.y - collisionSensors[ j ].gripStart.y ) * ( collisionSensors[ j ].result[0].point.y - collisionSensors[ j ].gripStart.y );

								if ( sensorDistance < selDistance )
								{
									selSensor = j;
									selDistance = sensorDistance;
								}

								if ( isLogActive )
								{
									sbLog.AppendLine( $"{indent}Wall collision on sensor {j}: distance = {collisionSensors[ j ].result[0].distance:F3}; point = {collisionSensors[ j ].result[0].point:F3}; normal = {collisionSensors[ j ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ j ].result[0].collider.gameObject, 5 )}" );
								}
							} else {
								collisionSensors[ j ].collision = false;
								collisionSensors[ j ].debugCollision = false;
							}
						}
					} else {
						collisionSensors[ j ].collision = false;
						collisionSensors[ j ].debugCollision = false;
					}
				}

				indent = GetIndent( indentSize -= 2, ' ' );

				if ( selSensor > -1 )
				{
					if ( isLogActive )
					{
						sbLog.Append( $"{indent}selSensor for walls is {selSensor}, destination altered from {destination:F3} " );
					}
					colliderWall = collisionSensors[ selSensor ].result[0].collider;
					// A wall stops ground motion outright; there is no partial slide along it.
					groundVel = 0.0f;	// moving along ground into a wall, setting groundVel to zero
					// The step is cut so the side sensor's edge point ends on the wall, which may
					// shorten or reverse the step.
					destination.x = collisionSensors[ selSensor ].result[ 0 ].point.x - collisionSensors[ selSensor ].start.x;
					destination.y = collisionSensors[ selSensor ].result[ 0 ].point.y - collisionSensors[ selSensor ].start.y;
					if ( isLogActive )
					{
						sbLog.AppendLine( $"to {destination:F3}; the rest of the steps will be skipped, final step is {i}" );
					}
					// The position update below still runs for this step before the loop exits.
					i = runs;	// hit wall, we cannot go any further
					collisionSideX = -1;
				}
			} else if ( groundVel != 0.0f ) { // as we're recalculating for a potential transition from ground to air with X wall collision, we need to maintain groundvel through a fallback
				groundFallback = groundVel;
				// 2.0 is in FPStage.deltaTime units, since Process360Movement subtracts deltaTime
				// each ground frame.
				groundFallbackTimer = 2.0f; // safeguard time in case no terrain collision is triggered in any other way

				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}groundFallback set to {groundFallback:F3}" );
				}
			}
////////////////////////////////////////////////////////////////////////
			selSensor = -1;

			selDistance = Mathf.Infinity;
			Vector2 selNormal;
			selNormal.x = 0.0f;
			selNormal.y = 0.0f;
			float selAngle;
			// Counts the sensors whose normals went into selNormal, so the average divides by the
			// number of gripping hits.
			int floorHitCount = 0;

			bool platformIntersection = false;
			indent = GetIndent( indentSize += 2, ' ' );
			// First pass, before the step is applied: if any floor sensor touches "Terrain Solid",
			// platformIntersection is set. That flag lets platform hits be dropped on steep slopes
			// below.
			for ( int k = 0; k < 5; k++ )
			{
				int hit = Physics2D.LinecastNonAlloc( collisionSensors[ k ].gripStart, collisionSensors[ k ].end, collisionSensors[ k ].result, collisionLayer );

				if ( hit > 0 )
				{
					// The loop breaks at the first solid hit; one is enough to set the flag.
					if ( collisionSensors[ k ].result[ 0 ].collider.tag == "Terrain Solid" )
					{
						platformIntersection = true;

						if ( isLogActive )
						{
							sbLog.AppendLine( $"{indent}platformIntersection is enabled" );
						}

						break; // will define if all floor sensors should ignore platforms (for instance when there is a small platform inside a larger solid terrain object, like a bridge in a platform)
					}
				}
			}

			// Second pass: each floor cast is moved by this step's destination, so the floor is
			// probed where the object will be.
			for ( int k = 0; k < 5; k++ )
			{
				collisionSensors[ k ].gripStart.x += destination.x;
				collisionSensors[ k ].gripStart.y += destination.y;
				collisionSensors[ k ].end.x += destination.x;
				collisionSensors[ k ].end.y += destination.y;	

				int hit = Physics2D.LinecastNonAlloc( collisionSensors[ k ].gripStart, collisionSensors[ k ].end, collisionSensors[ k ].result, collisionLayer );

				if ( hit > 0 )
				{
					// Same normal-to-angle conversion as in the air pass: (0, 1) gives 0 degrees.
					selAngle = -Mathf.Atan2( collisionSensors[ k ].result[0].normal.x, collisionSensors[ k ].result[0].normal.y ) * Mathf.Rad2Deg;

					// A hit is processed only while ignoreSensor stays true. It turns false only
					// for platform hits during platformIntersection while groundAngle lies in
					// 45–135 or 225–315.
					bool ignoreSensor = true;

					// This will be relevant for stages with platform floor being lower than solid terrain floor, or any other floor for that matter
					if ( platformIntersection && collisionSensors[ k ].result[ 0 ].collider.tag == "Terrain Platform" )
					{
						// Both ranges are open, so at exactly 45, 135, 225 or 315 degrees platform
						// hits are still kept.
						if ( groundAngle > 45.0f && groundAngle < 135.0f )
						{
							ignoreSensor = false;
						} else if ( groundAngle > 225.0f && groundAngle < 315.0f )
						{
							ignoreSensor = false;
						}

						if ( isLogActive && !ignoreSensor )
						{
							sbLog.AppendLine( $"{indent}Platform collision of sensor {k} is culled in accordance with groundAngle = {groundAngle:F3}" );
						}
					}

					if ( ignoreSensor )
					{
						// A hit grips only if its angle is within 80 degrees of the current
						// groundAngle on either side. Example: groundAngle 0 with a hit at 85
						// degrees fails, and a hit at 60 passes.
						if ( -angleGripLimitDecline < Mathf.DeltaAngle( selAngle, groundAngle ) && Mathf.DeltaAngle( selAngle, groundAngle ) < angleGripLimitIncline ) {
							collisionSensors[ k ].collision = true;
							collisionSensors[ k ].debugCollision = true;
							selNormal += collisionSensors[ k ].result[ 0 ].normal;
							floorHitCount++;

							if ( isLogActive )
							{
								sbLog.AppendLine( $"{indent}Floor collision on sensor {k}: distance = {collisionSensors[ k ].result[0].distance:F3}; point = {collisionSensors[ k ].result[0].point:F3}; normal = {collisionSensors[ k ].result[0].normal:F3}; collided with {GetGameObjectHierarchyName( collisionSensors[ k ].result[0].collider.gameObject, 5 )}" );
							}
						} else
						{
							if ( isLogActive )
							{
								sbLog.AppendLine( $"{indent}Floor collision on sensor {k} with normal of {collisionSensors[ k ].result[ 0 ].normal:F3} is at too steep of an angle, as Mathf.DeltaAngle of groundAngle ({groundAngle:F3}) and tempAngle ({selAngle:F3}) is = {Mathf.DeltaAngle( selAngle, groundAngle ):F3} is not between limits of grip angles incline ({angleGripLimitIncline:F3}) and decline ({angleGripLimitDecline:F3})" );
							}

							collisionSensors[ k ].collision = false;
							collisionSensors[ k ].debugCollision = false;
						}

						// The nearest hit is chosen whether or not it gripped, so if the nearest
						// one failed the grip test the branch below goes to air even when other
						// sensors gripped.
						sensorDistance = ( collisionSensors[ k ].result[0].point.x - collisionSensors[ k ].gripStart.x ) * ( collisionSensors[ k ].result[0].point.x - collisionSensors[ k ].gripStart.x ) + ( collisionSensors[ k ].result[0].point.y - collisionSensors[ k ].gripStart.y ) * ( collisionSensors[ k ].result[0].point.y - collisionSensors[ k ].gripStart.y );

						if ( sensorDistance < selDistance )
						{
							selSensor = k;
							selDistance = sensorDistance;
						}
					}
				} else {
					collisionSensors[ k ].collision = false;
					collisionSensors[ k ].debugCollision = false;
				}
			}

			indent = GetIndent( indentSize -= 2, ' ' );

			// Staying on the ground needs the nearest floor hit to also be a gripping one.
			if ( selSensor > -1 && collisionSensors[ selSensor ].collision )
			{
				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}selSensor for floor is {selSensor}, closest collider's tag is \"{collisionSensors[ selSensor].result[0].collider.tag}\"" );
				}

				// After a wall stop in this step, the floor snap is only used if it moves the
				// object less far than the wall-limited destination.
				if ( collisionSideX < 0 )	// we track a wall collision and need to prioritize it over floor destination edit
				{
					Vector2 newDestination;
					newDestination.x = collisionSensors[ selSensor ].result[ 0 ].point.x - collisionSensors[ selSensor ].start.x;
					newDestination.y = collisionSensors[ selSensor ].result[ 0 ].point.y - collisionSensors[ selSensor ].start.y;
					
					if ( isLogActive )
					{
						sbLog.Append( $"{indent}Wall collision is present, destination of {destination:F3} goes against newDest of {newDestination:F3}; " );
					}

					// this will ensure new destination will factor in that there's a wall collision on the floor
					if ( newDestination.x * newDestination.x + newDestination.y * newDestination.y < destination.x * destination.x + destination.y * destination.y )
					{
						// The shorter offset wins, so snapping to the floor cannot carry the
						// object past the wall contact.
						destination = newDestination;

						if ( isLogActive )
						{
							sbLog.AppendLine( "newDest is smaller and writes itself into destination" );
						}
					} else if ( isLogActive )
					{
						sbLog.AppendLine( "destination is not bigger and thus remains the same" );
					}
				} else
				{
					if ( isLogActive )
					{
						sbLog.Append( $"{indent}Wall collision is not present, destination is altered from {destination:F3} " );
					}
					destination.x = collisionSensors[ selSensor ].result[ 0 ].point.x - collisionSensors[ selSensor ].start.x;
					destination.y = collisionSensors[ selSensor ].result[ 0 ].point.y - collisionSensors[ selSensor ].start.y;
					if ( isLogActive )
					{
						sbLog.AppendLine( $"to {destination:F3}" );
					}
				}

				// floorHitCount is at least 1 here, because the chosen sensor has collision set and
				// every sensor with collision set added its normal.
				selNormal.x /= floorHitCount;
				// The averaged normal need not be unit length, but Atan2 only depends on its
				// direction.
				selNormal.y /= floorHitCount;

				if ( isLogActive )
				{
					sbLog.Append( $"{indent}Average normal for {floorHitCount} sensor collisions is {selNormal:F3}, groundAngle altered from {groundAngle:F3} " );
				}
				// The averaged normal gives a single slope angle, so stepping onto an edge between
				// two slopes blends them. Example: normals at 0 and 90 degrees average to 45.
				groundAngle = -Mathf.Atan2( selNormal.x, selNormal.y ) * Mathf.Rad2Deg;
				groundAngle = Mathf.Repeat( groundAngle + 360, 360 );
				if ( isLogActive )
				{
					sbLog.AppendLine( $"to {groundAngle:F3}" );
				}

				// The ground collider comes from the nearest hit, even though the angle comes from
				// the average.
				colliderGround = collisionSensors[ selSensor ].result[0].collider;
			} else {
				if ( isLogActive )
				{
					if ( selSensor <= -1 )
					{
						sbLog.Append( $"{indent}Floor collision is not present; velocity altered from {velocity:F3} " );
					} else if ( selSensor > -1 && !collisionSensors[ selSensor ].collision )
					{
						sbLog.Append( $"{indent}selSensor does not have actual collision, so we're transitioning to air; velocity altered from {velocity:F3} " );
					} else {
						sbLog.Append( $"{indent}Conditions for keeping floor collision aren't met for SOME REASON???, so we're transitioning to air; velocity altered from {velocity:F3} " );
					}
				}

				// Leaving the ground turns slope speed into air velocity along the old groundAngle
				// before it is reset.
				velocity.x = groundVel * Mathf.Cos( groundAngle * Mathf.Deg2Rad );
				velocity.y = groundVel * Mathf.Sin( groundAngle * Mathf.Deg2Rad );

				if ( isLogActive )
				{
					sbLog.AppendLine( $"to {velocity:F3}" );
				}

				if ( isLogActive )
				{
					sbLog.AppendLine( $"{indent}onGround is set to false, groundAngle is set to 0.0; the rest of the steps will be skipped, final step is {i} " );
				}

				// groundAngle is reset to 0, so the next air frame uses 0 as its sensor angle.
				onGround = false;
				i = runs;
				groundAngle = 0;
			}

			// Adds the possibly clipped step. When falling off, the unclipped step is still
			// applied.
			position.x += destination.x;
			position.y += destination.y;

			if ( isLogActive )
			{
				sbLog.AppendLine( $"{indent}Object moved on ground with destination = {destination:F3}, now in position {position:F3}" );
			}

			indent = GetIndent( indentSize -= 2, ' ' );
		}

		indent = GetIndent( indentSize -= 2, ' ' );

		// re-calculate velocity
		if ( onGround )
		{
			// Rebuilds velocity from the final groundVel and groundAngle once all steps are done,
			// so a wall stop leaves velocity at zero.
			velocity.x = groundVel * Mathf.Cos( groundAngle * Mathf.Deg2Rad );
			velocity.y = groundVel * Mathf.Sin( groundAngle * Mathf.Deg2Rad );
		}

		if ( isLogActive ) {
			sbLog.AppendLine( $"{indent}GroundCollision({(doWalls ? "true" : "false")}) ends" );
		}
	}

	// section dedicated to placing unit back into playable area in stages where there's no left and top collision boundaries
	private void TerrainCheck()
	{
		// Pushes the object out of solid terrain with four rays from its center (up, down, left,
		// right). Each axis of lastSafePosition is updated when that axis needed no push, and the
		// object returns to the saved point when every direction was blocked. validated01 and
		// validated02 track the vertical and horizontal axes, and 05–08 track up, right, down and
		// left.
		bool validated01, validated02;
		validated01 = validated02 = true;

		// Rays stop 6 short of the box edge, and push-outs add the 6 back. Example: halfHeight 16
		// with an upward hit at distance 4 moves the object 16 - 4 + 6 = 18 down.
		int offset = 6;

		bool validated05, validated06, validated07, validated08;
		validated05 = validated06 = validated07 = validated08 = true;

		RaycastHit2D[] hits;
		// The rays follow transform.up and transform.right, so they rotate with the transform and
		// not with sensorAngle.
		hits = Raycast( position, transform.up, halfHeight - offset, collisionLayer );

		for ( int i = 0; i < 3; i++ )
		{
			if ( hits[ i ] )
			{
				if ( !hits[ i ].collider.gameObject.tag.Equals( "Terrain Platform" ) )
				{
					// Every stored hit in the buffer pushes on its own, so two solid hits in one
					// direction add two push-outs.
					position -= (Vector2)transform.up * ( halfHeight - hits[ i ].distance + offset );
					validated01 = false;
					validated05 = false;
				}
			}
		}

		// Each later ray starts from the already adjusted position.
		hits = Raycast( position, -transform.up, halfHeight - offset, collisionLayer );

		for ( int i = 0; i < 3; i++ )
		{
			if ( hits[ i ] )
			{
				if ( !hits[ i ].collider.gameObject.tag.Equals( "Terrain Platform" ) )
				{
					position += (Vector2)transform.up * ( halfHeight - hits[ i ].distance + offset );
					validated01 = false;
					validated07 = false;
				}
			}
		}

		hits = Raycast( position, -transform.right, halfWidth - offset, collisionLayer );

		for ( int i = 0; i < 3; i++ )
		{
			if ( hits[ i ] )
			{
				if ( !hits[ i ].collider.gameObject.tag.Equals( "Terrain Platform" ) )
				{
					// The horizontal push-outs use halfWidth in the distance, as the casts
					// themselves do.
					position += (Vector2)transform.right * ( halfWidth - hits[ i ].distance + offset );
					// Horizontal push-outs only invalidate the x axis, so lastSafePosition.y can
					// still update on the same frame.
					validated02 = false;
					validated08 = false;
				}
			}
		}

		hits = Raycast( position, transform.right, halfWidth - offset, collisionLayer );
		
		for ( int i = 0; i < 3; i++ )
		{
			if ( hits[ i ] )
			{
				if ( !hits[ i ].collider.gameObject.tag.Equals( "Terrain Platform" ) )
				{
					position -= (Vector2)transform.right * ( halfWidth - hits[ i ].distance + offset );
					validated02 = false;
					validated06 = false;
				}
			}
		}

		// Each axis of the safe position is saved on its own, only when nothing pushed along that
		// axis.
		if ( validated02 ) {
			lastSafePosition.x = position.x;
		}

		if ( validated01 ) {
			lastSafePosition.y = position.y;
		}

		// A full reset needs all four directions blocked; pushes in fewer directions keep the
		// pushed position.
		if ( !validated05 && !validated06 && !validated07 && !validated08 )
		{ // fall back to the last safe position
			position = lastSafePosition;
		}
	}

	/// <summary>
	/// Returns the field buffer after filling up to three hits. Empty slots stay default, and their
	/// implicit bool tests false in the TerrainCheck loops.
	/// </summary>
	public RaycastHit2D[] Raycast( Vector2 origin, Vector2 direction, float distance, LayerMask mask )
	{
		// A new array is made on every call, so an array returned by an earlier call is not
		// overwritten by later casts.
		hits = new RaycastHit2D[ 3 ];
		Physics2D.RaycastNonAlloc( origin, direction, hits, distance, mask.value );
		
		return hits;
	}

	/// <summary>
	/// Draws each sensor that hit this frame as an 8 by 8 square around its start point, and moves
	/// the unused ones out of view.
	/// </summary>
	private void DrawColliders( bool inAir )
	{
		float tempX;
		float tempY;

		float posZ = -2;

		for ( int i = 0; i < SENSOR_COUNT; i++ )
		{
			// Positions are set as if local, although useWorldSpace is off, so the squares follow
			// the transform's parent space.
			if ( collisionSensors[ i ].debugCollision )
			{
				tempX = collisionSensors[ i ].start.x - 4;
				tempY = collisionSensors[ i ].start.y + 4;
				debugColliders[ i ].SetPosition( 0, new Vector3( tempX, tempY, posZ ) );
				tempX = collisionSensors[ i ].start.x + 4;
				tempY = collisionSensors[ i ].start.y + 4;
				debugColliders[ i ].SetPosition( 1, new Vector3( tempX, tempY, posZ ) );
				tempX = collisionSensors[ i ].start.x + 4;
				tempY = collisionSensors[ i ].start.y - 4;
				debugColliders[ i ].SetPosition( 2, new Vector3( tempX, tempY, posZ ) );
				tempX = collisionSensors[ i ].start.x - 4;
				tempY = collisionSensors[ i ].start.y - 4;
				debugColliders[ i ].SetPosition( 3, new Vector3( tempX, tempY, posZ ) );
				tempX = collisionSensors[ i ].start.x - 4;
				tempY = collisionSensors[ i ].start.y + 4;
				debugColliders[ i ].SetPosition( 4, new Vector3( tempX, tempY, posZ ) );
			} else
			{
				// Idle sensors are collapsed onto one point far to the left so they draw nothing
				// visible.
				debugColliders[ i ].SetPosition( 0, new Vector3( -999, 0, 0 ) );
				debugColliders[ i ].SetPosition( 1, new Vector3( -999, 0, 0 ) );
				debugColliders[ i ].SetPosition( 2, new Vector3( -999, 0, 0 ) );
				debugColliders[ i ].SetPosition( 3, new Vector3( -999, 0, 0 ) );
				debugColliders[ i ].SetPosition( 4, new Vector3( -999, 0, 0 ) );
			}
		}
	}

	/// <summary>
	/// Clears every sensor's debug flag, but only once the debug renderers exist.
	/// </summary>
	protected void ResetSensorsDebugCollision()
	{
		if ( debugColliders != null && debugColliders.Length > 0 && debugColliders[ 0 ] != null )
		{
			for ( int i = 0; i < collisionSensors.Length; i++ )
			{
				collisionSensors[ i ].debugCollision = false;
			}
		}
	}

	/// <summary>
	/// Destroys the debug LineRenderer objects and leaves the array in place, so LateUpdate can
	/// rebuild them later.
	/// </summary>
	private void DestroyDebugColliders()
	{
		if ( debugColliders != null && debugColliders.Length > 0 && debugColliders[ 0 ] != null )
		{
			for ( int i = 0; i < SENSOR_COUNT; i++ )
			{
				// Entries already destroyed elsewhere throw MissingReferenceException, which is
				// swallowed so the remaining entries are still destroyed.
				try
				{
					Destroy( debugColliders[ i ].gameObject );
				} catch ( MissingReferenceException ){ }
			}
		}
	}

	/// <summary>
	/// Re-enabling the component clears stale debug flags so old hits are not drawn.
	/// </summary>
	private void OnEnable()
	{
		ResetSensorsDebugCollision();
	}

	/// <summary>
	/// The debug renderers are separate GameObjects, so disabling this component destroys them
	/// instead of leaving them in the scene.
	/// </summary>
	private void OnDisable()
	{
		DestroyDebugColliders();
	}

	/// <summary>
	/// Builds a "parent &gt; child" path for log messages by walking up to depth parents. Past that
	/// limit it prints the root name, "...", and the current name.
	/// </summary>
	protected string GetGameObjectHierarchyName( GameObject currentGameObject, int depth = 5 )
	{
		// you can modify depth iteration according to your needs
		if ( currentGameObject.transform.parent != null )
		{
			// Each recursion lowers depth by 1, so depth 5 shows up to five ancestors in full
			// before shortening.
			if ( depth > 0 )
			{
				return $"{GetGameObjectHierarchyName( currentGameObject.transform.parent.gameObject, depth-1 )} > \"{currentGameObject.name}\"";
			} else
			{
				return $"\"{currentGameObject.transform.root.gameObject.name}\" > ... > \"{currentGameObject.name}\"";
			}
		} else
		{
			return $"\"{currentGameObject.name}\"";
		}
	}

	/// <summary>
	/// Returns a run of indentChar of the given length, or an empty string for zero or negative
	/// sizes.
	/// </summary>
	private string GetIndent( int indentSize, char indentChar = ' ' )
	{
		if ( indentSize <= 0 )
		{
			return string.Empty;
		}
		return new string( indentChar, indentSize );
	}

	/// <summary>
	/// Tests whether checkAngle lies between two angles going counterclockwise, with each end
	/// inclusive or exclusive as asked; all three inputs are first wrapped into 0 to 360.
	/// </summary>
	public bool WithinDegreeRange( float rangeStart, bool rangeStartInclusive, float rangeEnd, bool rangeEndInclusive, float checkAngle )
    {
		rangeStart = Mathf.Repeat( rangeStart, 360.0f );
		rangeEnd = Mathf.Repeat( rangeEnd, 360.0f );
		checkAngle = Mathf.Repeat( checkAngle, 360.0f );

		// Handles ranges that cross 0. Example: 350 to 10 becomes 350 to 370, and a check of 5
		// becomes 365, so it is inside; a check of 180 becomes 540 and fails.
		if ( rangeEnd < rangeStart )
		{
			rangeEnd = rangeEnd + 360.0f;

			if ( checkAngle < rangeEnd && checkAngle < rangeStart )
            {
				checkAngle = checkAngle + 360.0f;
			}
		}

		// && binds tighter than ||, so each bracket reads as "inclusive and >=, or exclusive and
		// >" for its own end.
		return ( rangeStartInclusive && checkAngle >= rangeStart || !rangeStartInclusive && checkAngle > rangeStart ) && ( rangeEndInclusive && checkAngle <= rangeEnd || !rangeEndInclusive && checkAngle < rangeEnd );
	}

	/// <summary>
	/// Compares the logical position against the stage camera's edges, each shifted by its offset;
	/// positive offsets push that bound up or right.
	/// </summary>
	public bool OnScreen( float topOffset, float bottomOffset, float rightOffset, float leftOffset )
	{
		float top = FPCamera.stageCamera.top;
		float bottom = FPCamera.stageCamera.bottom;
		float right = FPCamera.stageCamera.right;
		float left = FPCamera.stageCamera.left;

		// All bounds are strict, so a position exactly on a shifted edge counts as off screen.
		if ( this.position.y < ( top + topOffset ) && this.position.y > ( bottom + bottomOffset ) && this.position.x < ( right + rightOffset ) && this.position.x > ( left + leftOffset ) )
		{
			return true;
		}

		return false;
	}
}
