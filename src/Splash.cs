/*
 * A one-shot splash: ObjectCreated clears the angle and restarts the "Splash" animation, and
 * Update destroys the object once animationFinished is set.
 */
using UnityEngine;


public class Splash : FPBaseObject {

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
		angle = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Playing from normalized time 0 makes a reused instance start the animation from the
		// beginning.
		animator.Play("Splash", -1, 0f);
	}

	private void Update () {
		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
