/*
 * A one-shot smoke effect: ObjectCreated restarts the "SmokeBlast" animation from its first frame
 * and picks a random rotation, and Update destroys the object once animationFinished is set.
 */
using UnityEngine;


public class SmokeBlast : FPBaseObject {

	public static int classID = -1;

	// HideInInspector Public Instance Variables
	[HideInInspector] public bool animationFinished;

	// Private Instance Variables
	private Animator animator;
	
	
	private void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.EFFECTS);
		this.objectID = classID;
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("SmokeBlast", -1, 0f);
		// The integer Random.Range excludes its upper bound, so the angle is 0, 90 or 180, never
		// 270.
		angle = Random.Range(0, 3) * 90;
	}

	private void Update () {
		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
