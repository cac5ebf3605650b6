/*
 * A vapor cloud on the OVERLAY layer has three follow modes, checked in order. With a parent
 * object it copies the parent's angle and sits at its spawn origin plus an offset that grows by
 * velocity. With a Transform it copies that Transform's position and rotation each update. With
 * neither, it moves by velocity. ObjectCreated clears both parents and the velocity, so they must
 * be set after creation. The cloud is destroyed once animationFinished is set.
 */
using UnityEngine;


public class VaporCloud : FPBaseObject {

	public static int classID = -1;

	// Public Instance Variables
	public float xOffset;
	public float yOffset;
	public float zOffset;

	// HideInInspector Public Instance Variables
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished;

	// Private Instance Variables
	private FPBaseObject parentObject;
	private Transform parentTransform;
	[HideInInspector] private Vector3 origin;
	[HideInInspector] private float originAngle;
	[HideInInspector] public Animator animator;

	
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
		animator.Play("VaporCloud", -1, 0f);
		// Unlike TinySplash, origin is never refreshed from the parent, so placement with a parent
		// stays relative to the spawn point.
		origin = position;
		velocity.x = 0;
		velocity.y = 0;
		
		parentObject = null;
		parentTransform = null;
	}

	public FPBaseObject GetParentObject () {
		return this.parentObject;
	}
	
	public void SetParentObject (FPBaseObject parent) {
		parentObject = parent;
		
		if (parentObject != null) {
			// setPos rotates the offset by this angle from when the parent was assigned, while the
			// cloud's own angle copies the parent's current angle on each update.
			originAngle = parentObject.angle;
		}
	}
	
	public void SetParentTransform (Transform t) {
		parentTransform = t;
		// t is used at once to snap the cloud into place, so a null Transform throws here.
		transform.position = parentTransform.position;
		transform.rotation = parentTransform.rotation;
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
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			angle = parentObject.angle;
			// The angle is written straight to transform.rotation as well as to the angle field.
			transform.rotation = Quaternion.Euler(0, 0, angle);
			setPos ();
		}
		else if (parentTransform != null) {
			transform.position = parentTransform.position;
			transform.rotation = parentTransform.rotation;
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
