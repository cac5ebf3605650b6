/*
 * A teleport effect on the PLAYER layer stays at a fixed offset from the point where it was
 * created. ObjectCreated records that origin and the parent's angle at that moment. While
 * parentObject is set, setPos places the effect at origin plus the offset, rotated by that
 * recorded angle when the parent uses rotation and is currently tilted. Once animationFinished is
 * set, the object is destroyed.
 */
using UnityEngine;


public class SyntaxTeleport : FPBaseObject {

	public static int classID = -1;

	// Public Instance Variables
	public float xOffset;
	public float yOffset;
	public float zOffset;

	// HideInInspector Public Instance Variables
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished;
	[HideInInspector] public FPPlayer parentObject;

	// Private Instance Variables 
	private Vector3 origin;
	private float originAngle;
	private Animator animator;

	
	private void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.PLAYER);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Teleport", -1, 0f);
		origin = position;
		scale = new Vector3(1, 1, 1);
		allowFloatPositions = false;
		
		// The effect is detached from any Transform parent, so only setPos moves it.
		transform.parent = null;
		
		if (parentObject != null) {
			originAngle = parentObject.angle;
		}
	}
	
	private void setPos () {
		Vector3 pos;
		
		// The test uses the parent's current angle, but the rotation applies the angle recorded at
		// creation. For example, originAngle 90 turns offset (10, 0) into (0, 10).
		if (parentObject.useRotation && parentObject.angle != 0) {
			Quaternion q = Quaternion.Euler(0, 0, originAngle);
			Vector2 p = new Vector2(xOffset, yOffset);
			p = q * p;
			
			// Flooring fits allowFloatPositions being false; it rounds down, so -0.5 becomes -1.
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
			setPos ();
		}	
		
		if (animationFinished) {
			transform.parent = null;
			FPStage.DestroyStageObject(this);
		}
	}

}
