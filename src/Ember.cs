using UnityEngine;

public class Ember : FPBaseObject {

	[HideInInspector]
	public bool animationFinished;

	Vector2 start;
	Animator animator;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		start.x = transform.position.x;
		start.y = transform.position.y;

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PARTICLE1);
		objectID = classID;

		// The template instance stays inactive; embers on the stage come from CreateStageObject.
		gameObject.SetActive(false);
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
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Ember");
		animationFinished = false;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		// Rises by exactly one unit per unit of stage time, with no horizontal drift.
		position += new Vector2(0, FPStage.deltaTime);

		if(animationFinished){
			FPStage.DestroyStageObject(this);
		}
	}

	public static int classID = -1;
}
