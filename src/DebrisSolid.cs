using UnityEngine;

public class DebrisSolid : FPBaseObject {

	[Header("Sfx Settings")]
	public AudioClip[] sfxDebris;

	public float gravityStrength;

	[Header("Debris Settings")]
	public float explodeTimer = -1;

	public Sprite debrisSpriteAir;
	public Sprite debrisSpriteGround;
	[HideInInspector] public SpriteRenderer spriteRenderer;
	public bool playSound;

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
		spriteRenderer.sprite = null;
		angle = 0;
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	void Update () {
		velocity.y += gravityStrength * FPStage.deltaTime;

		// Moves along the terrain, which sets onGround and groundVel.
		Process360Movement();

		if(onGround){
			// Stops sliding once the piece lands.
			groundVel = 0;
			if(debrisSpriteGround != null){
				spriteRenderer.sprite = debrisSpriteGround;
			}
		}else{
			if(debrisSpriteAir != null){
				spriteRenderer.sprite = debrisSpriteAir;
			}
		}

		if(explodeTimer > -1){
			explodeTimer -= FPStage.deltaTime;
			if(explodeTimer < 0){
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
				// Picks any clip in sfxDebris when sound is enabled; the integer Random.Range
				// excludes the upper bound, so every index can be chosen.
				if(playSound && sfxDebris.Length > 0){
					FPAudio.PlaySfx(sfxDebris[Random.Range(0, sfxDebris.Length)]);
				}
				return;
			}
		}
	}

	public static int classID = -1;
}
