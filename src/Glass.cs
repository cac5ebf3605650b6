using UnityEngine;

public class Glass : FPBaseObject {

	public float gravityStrength;

	[Header("Glass Settings")]
	public float explodeTimer = -1;

	float collisionDelay = 0;

	public FPHitBox hbTouch;
	public Sprite debrisSprite;
	SpriteRenderer spriteRenderer;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PARTICLE2);
		objectID = classID;
		spriteRenderer = GetComponent<SpriteRenderer>();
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
		// For 10 units of time after spawning the shard ignores terrain, so it is not destroyed
		// where it appears.
		collisionDelay = 10;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		if(!FPStage.objectsRegistered){
			return;
		}

		if(debrisSprite != null){
			spriteRenderer.sprite = debrisSprite;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;




		// Unlike Debris, this countdown only runs if explodeTimer is set above -1 from elsewhere;
		// no bounds check starts it.
		if(explodeTimer > -1){
			explodeTimer -= FPStage.deltaTime;
			if(explodeTimer < 0){
				FPStage.CreateStageObject(Dust.classID, position.x, position.y);

				// Clears the sprite so it does not carry over when the object is reused.
				debrisSprite = null;
				FPStage.DestroyStageObject(this);
				return;
			}
		}


		if(collisionDelay > 0){
			collisionDelay -= FPStage.deltaTime;
		}else if(velocity.y <= 0 && FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f, false)){
			FPStage.CreateStageObject(Dust.classID, position.x, position.y);

			debrisSprite = null;
			FPStage.DestroyStageObject(this);
		}

	}

	public static int classID = -1;
}
