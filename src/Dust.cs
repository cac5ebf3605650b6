using UnityEngine;

public class Dust : FPBaseObject {

	public float xOffset;
	public float yOffset;
	public float zOffset;

	[HideInInspector] public float relativeX;

	private FPBaseObject parentObject;

	[HideInInspector]
	Vector3 origin;
	[HideInInspector]
	float originAngle;

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public bool animationFinished;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PARTICLE1);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables if the object is no longer on the stage.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// Set default values to newly reinstantiated objects. Called after Start.
	/// </summary>
	public override void ObjectCreated(){
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Dust", -1, 0f);

		// A random rotation in quarter turns, so each puff looks different without changing its
		// pixel alignment.
		transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90);

		// Later movement is measured from this spawn point through xOffset and yOffset.
		origin = position;

		velocity.x = 0;
		velocity.y = 0;

		parentObject = null;
	}

	public FPBaseObject GetParentObject(){
		return parentObject;
	}

	/// <summary>
	/// Stores the parent's angle at attach time; later rotation of the parent does not move the
	/// offset.
	/// </summary>
	public void SetParentObject(FPBaseObject parent){
		parentObject = parent;
		if(parentObject != null){
			originAngle = parentObject.angle;
		}
	}

	/// <summary>
	/// Needs a parent object. Positions are floored to whole units to keep the sprite pixel
	/// aligned.
	/// </summary>
	void setPos(){
		Vector3 pos = new Vector3();


		if(parentObject.useRotation && parentObject.angle != 0){
			Quaternion rot = Quaternion.Euler(0, 0, originAngle);
			Vector2 vec = new Vector2(xOffset, yOffset);
			vec = rot * vec;
			pos.x = Mathf.Floor(origin.x + vec.x);
			pos.y = Mathf.Floor(origin.y + vec.y);
		}else{
			pos.x = Mathf.Floor(origin.x + xOffset);
			pos.y = Mathf.Floor(origin.y + yOffset);
		}
		pos.z = origin.z + zOffset;

		position = pos;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {

		// With a parent, velocity moves the offsets, which are rotated by the stored angle;
		// otherwise it moves the position directly.
		if(parentObject != null){
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			setPos();
		}else{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		// animationFinished is expected to be set from outside, such as an animation event, and
		// ends the puff.
		if(animationFinished){
			FPStage.DestroyStageObject(this);
		}
	}

	public static int classID = -1;
}
