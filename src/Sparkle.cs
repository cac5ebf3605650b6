/*
 * A sparkle effect on the FOREGROUND layer is placed at followParent's transform position plus
 * xOffset/yOffset while followParent is set. Otherwise it moves by velocity, slowing toward zero
 * by decel per unit of deltaTime when decel is nonzero. It is destroyed once sparkleFinished is
 * true.
 */
using UnityEngine;


public class Sparkle : FPBaseObject {

	public static int classID = -1;

	// HideInInspector Public Instance Variables
	[HideInInspector] public bool sparkleFinished;

	// Public Instance Variables
	public GameObject followParent;
	public float xOffset;
	public float yOffset;
	public float decel;
	public Animator animator;
	public SpriteRenderer spriteRenderer;
	
	
	private void Start () {
		animator = GetComponent<Animator>();
		sparkleFinished = false;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.FOREGROUND);
		this.objectID = classID;
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	/// <summary>
	/// Velocity and decel are zeroed on every reuse, so a sparkle stays still unless they are set
	/// after creation. followParent is not reset here.
	/// </summary>
	public override void ObjectCreated () {
		sparkleFinished = false;
		velocity.x = 0;
		velocity.y = 0;
		decel = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Sparkle", -1, 0f);
	}

	private void Update () {
		if (followParent != null) {
			position.x = followParent.transform.position.x + xOffset;
			position.y = followParent.transform.position.y + yOffset;
		}
		else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			
			if (decel != 0) {
				// Each axis reaches zero on its own. For example, velocity (3, 1) with decel 1 and
				// deltaTime 1 gives (2, 0), then (1, 0).
				velocity.x = Mathf.MoveTowards(velocity.x, 0, decel * FPStage.deltaTime);
				velocity.y = Mathf.MoveTowards(velocity.y, 0, decel * FPStage.deltaTime);
			}
			
		}
		
		if (sparkleFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
