using UnityEngine;

public class CrystalBonus : FPBaseObject {

	public float duration = 20f;
	float genericTimer;

	[HideInInspector]
	public Animator animator;
	SpriteRenderer spriteRenderer;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		genericTimer = 0;

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_OBJECT_1);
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
		genericTimer = 0;
		spriteRenderer.color = new Color(1, 1, 1, 1);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("CrystalBonus", -1, 0f);

	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		// After duration the crystal rises one unit per frame and fades over 20 time units (alpha
		// drops by 0.05 per unit), then is destroyed at duration + 20.
		genericTimer += FPStage.deltaTime;

		if (genericTimer > duration + 20) {
			FPStage.DestroyStageObject(this);
		}else if(genericTimer > duration){
			position.y += 1;
			// Example: with duration 20 and the timer at 30, alpha is 1 - 10 * 0.05 = 0.5.
			spriteRenderer.color = new Color(1, 1, 1, 1 - (genericTimer-duration) * 0.05f);
		}
	}

	public static int classID = -1;
}
