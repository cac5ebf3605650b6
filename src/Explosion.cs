using UnityEngine;

public class Explosion : FPBaseObject {

	[HideInInspector]
	public bool animationFinished;
	private Animator animator;

	private float particleAngleOffset;
	public FPChildSprite[] childParticles;

	public FPHitBox hbTouch;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;
		// Each prefab in the array is replaced by its own instance, so Start must run only once
		// per Explosion.
		for(int i = 0; i < childParticles.Length; i++){
			childParticles[i] = Instantiate<FPChildSprite>(childParticles[i]);
			childParticles[i].parentObject = this;
		}

		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PRIJECTILE_OBJ_2);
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
		animator.Play("Explosion", -1, 0);
		// A random rotation of the ring of children, up to a quarter turn, so bursts do not all
		// line up.
		particleAngleOffset = Random.Range(0f, 90f);

		for(int i = 0; i < childParticles.Length; i++){
			// Re-enables children, which DisableChildren may have hidden, and recentres them for
			// reuse.
			childParticles[i].childSprite.enabled = true;
			childParticles[i].xOffset = 0;
			childParticles[i].yOffset = 0;
			childParticles[i].GetComponent<Animator>().Play("ExplosionSmall", -1, 0);
		}
	}

	public void DisableChildren(){
		for(int i = 0; i < childParticles.Length; i++){
			childParticles[i].childSprite.enabled = false;
		}
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		if(animationFinished){
			FPStage.DestroyStageObject(this);
		}else{
			for(int i = 0; i < childParticles.Length; i++){
				// Children are spaced evenly around a circle and move outward at 8 units per time
				// unit. Example: with 4 children and a 10 degree offset they head at 10, 100, 190
				// and 280 degrees.
				childParticles[i].xOffset += Mathf.Cos(Mathf.Deg2Rad * ( (360f/childParticles.Length) * i + particleAngleOffset)) * 8f * FPStage.deltaTime;				
				childParticles[i].yOffset += Mathf.Sin(Mathf.Deg2Rad * ( (360f/childParticles.Length) * i + particleAngleOffset)) * 8f * FPStage.deltaTime;
			}
		}

	}

	public static int classID = -1;
}
