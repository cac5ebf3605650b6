/*
 * Falling debris particle. Each update it applies gravity to its velocity and moves. It is removed
 * with a smoke blast either when it touches terrain while not rising or when its countdown runs
 * out. The countdown starts once the piece leaves the foreground plane's bounds, and the break
 * sound plays only if an emitter flagged it.
 */
using UnityEngine;

public class Debris : FPBaseObject {

	[Header("Sfx Settings")]
	public AudioClip[] sfxDebris;

	public float gravityStrength;

	[Header("Debris Settings")]
	public float explodeTimer = -1;

	public FPHitBox hbTouch;
	public Sprite debrisSprite;
	[HideInInspector] public SpriteRenderer spriteRenderer;
	public bool playSound;

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.CL_PARTICLE1);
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
		spriteRenderer.sprite = null;
		angle = 0;
		playSound = false;
		explodeTimer = -1;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		if(!FPStage.objectsRegistered){
			return;
		}

		// ObjectCreated clears the renderer's sprite, so the assigned debrisSprite is applied
		// again on every update.
		if(debrisSprite != null){
			spriteRenderer.sprite = debrisSprite;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// A value above -1 means the countdown is running; -1 means no countdown yet, so the
		// bounds check below runs instead.
		if(explodeTimer > -1){
			explodeTimer -= FPStage.deltaTime;
			if(explodeTimer <= 0){
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				if(playSound && sfxDebris.Length > 0){
					FPAudio.PlaySfx(sfxDebris[Random.Range(0, sfxDebris.Length)]);
				}
				return;
			}
		}else{
			// Stays true unless a FG_PLANE layer contains the position, with x in 0..xSize and y
			// in ySize..0. With no parallax layers, or none on that plane, the piece counts as
			// outside at once.
			bool outside = true;
			if(FPCamera.stageCamera.parallaxLayers != null && FPCamera.stageCamera.parallaxLayers.Length > 0){
				for(int i = 0; outside && i < FPCamera.stageCamera.parallaxLayers.Length; i++){
					if(FPCamera.stageCamera.parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE){
						outside &= !(
							0 <= position.x && position.x <= FPCamera.stageCamera.parallaxLayers[i].xSize &&
							FPCamera.stageCamera.parallaxLayers[i].ySize <= position.y && position.y <= 0
						);
					}
				}
			}

			if(outside){
				// Leaving the plane allows 120 units of time before removal and mutes the eventual
				// break sound.
				explodeTimer = 120;
				playSound = false;
			}
		}

		// Only pieces moving down or at rest test terrain, so debris thrown upward passes through
		// it.
		if(velocity.y <= 0 && FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f, false)){
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			if(playSound && sfxDebris.Length > 0){
				FPAudio.PlaySfx(sfxDebris[Random.Range(0, sfxDebris.Length)]);
			}
		}
	}

	public static int classID = -1;
}
