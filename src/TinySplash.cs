/*
 * A small splash on the OVERLAY layer can ride along with a parentObject. With a parent, velocity
 * accumulates into xOffset/yOffset and origin is re-read from the parent every update, so the
 * splash drifts relative to a moving parent. setPos rotates the offset by the parent's angle at
 * creation when the parent uses rotation and is tilted, and floors x and y. Without a parent, the
 * splash moves freely by velocity. It is destroyed once animationFinished is set.
 */
using UnityEngine;


public class TinySplash : FPBaseObject {

	public static int classID = -1;

	// Public Instance Variables
	public float xOffset;
	public float yOffset;
	public float zOffset;

	// HideInInspector Public Instance Variables
	[HideInInspector] public bool animationFinished;
	[HideInInspector] public FPBaseObject parentObject;
	[HideInInspector] public float relativeX;

	// HideInInspector Private Instance Variables
	[HideInInspector] private Vector3 origin;
	[HideInInspector] private float originAngle;
	
	private Animator animator;


	private void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.OVERLAY);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		
		// The animator is checked for null here, so creation still works on an object that has no
		// Animator.
		if (animator != null) {
			animator.Play("TinySplash", -1, 0f);
		}
		
		// The rotation is a random quarter turn, from 0 to 40 times 90 degrees.
		transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0.0f, 40)) * 90);
		
		origin = position;
		
		// originAngle is only set here, so a parent assigned later is paired with whatever angle
		// was recorded before.
		if (parentObject != null) {
			originAngle = parentObject.angle;
		}
	}
	
	private void setPos () {
		Vector3 pos;
		
		if (parentObject.useRotation && parentObject.angle != 0) {
			Quaternion q = Quaternion.Euler(0, 0, originAngle);
			Vector2 p = new Vector2(xOffset, yOffset);
			p = q * p;
			
			pos.x = Mathf.Floor(origin.x + p.x);
			pos.y = Mathf.Floor(origin.y + p.y);
		}
		else {
			pos.x = Mathf.Floor(origin.x + xOffset);
			pos.y = Mathf.Floor(origin.y + yOffset);
		}
		
		pos.z = origin.z + zOffset;
		
		position = pos;
	}
	
	private void Update () {
		if (parentObject != null) {
			// Velocity moves the offset rather than the position; for example, velocity.x 2 at
			// deltaTime 1 adds 6 to xOffset over three updates.
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			
			// origin.z keeps its value from creation, so zOffset stays relative to the starting
			// depth.
			origin = new Vector3(parentObject.position.x, parentObject.position.y, origin.z);

			setPos ();
		}
		else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		
		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
