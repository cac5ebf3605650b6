/*
 * A tag object bound to a player later turns into a crystal, driven by the state delegate that
 * Update calls. State_Default waits while the player's bonus bar runs, then waits until
 * returnDelay reaches twice the player's bonusTags, then slides to the player. Arriving there, or
 * the player's tag count passing the limit early, calls AddCrystal. AddCrystal credits a crystal
 * through FPSaveManager, drains player energy and switches to State_Collected, a spinning flight
 * that ends in a Sparkle.
 */
using UnityEngine;


public class SpeedGateTag : FPBaseObject {

	public static int classID = -1;
	
	private FPObjectState state;
	private float spinAngle;
	private float spinVelocity;
	private float spinTimer;
	private Animator animator;
	
	// Public Instance Variables
	public AudioClip sfxTag;
	public AudioClip sfxCrystalGet;
	public int tagLimitPerPlayer = 100;
	
	// HideInInspector Public Instance Variables
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public SpriteRenderer spriteRenderer;
	[HideInInspector] public float returnDelay;
	
	// Private Instance Variables
	private float returnThreshold;
	private Vector2 start;
	private float genericTimer;
	private bool isReturning;


	private void Start () {
		state = new FPObjectState(State_Default);
		animator = GetComponent<Animator>();
		
		// *** Required ***
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), FPObjectLayer.OVERLAY);
		this.objectID = classID;
		
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public override void ResetStaticVars () {
		base.ResetStaticVars();
		classID = -1;
	}
	
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// RoundToInt of a value in 0 to 40, times 90, always gives a quarter-turn rotation.
		transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(Random.Range(0.0f, 40)) * 90);
		
		isReturning = false;
		state = new FPObjectState(State_Default);
		
		FPAudio.PlaySfx(sfxTag);
	}

	private void Update () {
		if (state != null) {
			state();
		}
	}
	
	private void State_Default () {
		if (parentObject == null) {
			FPStage.DestroyStageObject(this);
		}
		else {
			if (!isReturning) {
				start.x = transform.position.x;
				start.y = transform.position.y;
				// start and returnThreshold are re-sampled on every update until isReturning is
				// set, so they keep the values from the moment the bonus bar ran out; for example,
				// 5 bonusTags gives a threshold of 10.
				returnThreshold = parentObject.bonusTags * 2;
				
				if (parentObject.bonusBarTimer <= 0) {
					isReturning = true;
				}
				
				// A tag converts early once the player's tags exceed returnDelay / 2 +
				// tagLimitPerPlayer; with returnDelay 0 and the default limit, that is at 101
				// tags.
				if ((parentObject.bonusTags) > (returnDelay * 0.5f + tagLimitPerPlayer)) {
					AddCrystal();
					parentObject.energy -= parentObject.energyRecoverRate * 5;
				}
			}
			else {
				if (returnDelay < returnThreshold) {
					returnDelay += FPStage.deltaTime;
				}
				else {
					// genericTimer rises 0.1 per unit of deltaTime, so the linear slide from start
					// to the player takes about 10 units. The player's position is read on every
					// update, so the tag tracks a moving player.
					genericTimer += FPStage.deltaTime * 0.1f;
					position.x = (start.x * (1f - genericTimer)) + (parentObject.position.x * genericTimer);
					position.y = (start.y * (1f - genericTimer)) + (parentObject.position.y * genericTimer);
					
					if (genericTimer >= 1) {
						// AddCrystal replaces the state, so this arrival block runs only once.
						parentObject.bonusTags -= 1;
						AddCrystal();
						parentObject.energy -= parentObject.energyRecoverRate * 5;
					}
				}
			}
		}
	}
	
	private void State_Collected () {
		// The flight direction turns with spinAngle, which gains 24 degrees per unit. Speed starts
		// at 8 and falls by 0.075 per unit while positive, and the object is removed after 15
		// units.
		velocity.x = Mathf.Sin(spinAngle * Mathf.Deg2Rad) * spinVelocity;
		velocity.y = Mathf.Cos(spinAngle * Mathf.Deg2Rad) * -spinVelocity;
		
		if (spinVelocity > 0) {
			spinVelocity -= 0.075f * FPStage.deltaTime;
		}
		
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		spinAngle += 24 * FPStage.deltaTime;
		
		spinTimer -= FPStage.deltaTime;
		if (spinTimer <= 0) {
			FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}
	
	private void AddCrystal () {
		position.x = parentObject.position.x + Random.Range(-16f, 16f);
		position.y = parentObject.position.y + Random.Range(-16f, 16f);
		
		FPSaveManager.AddCrystal(parentObject);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spinTimer = 15;
		spinAngle = Random.Range(0f, 180f);
		spinVelocity = 8;
		
		animator.Play("CrystalBit");
		FPAudio.PlaySfx(sfxCrystalGet);
		state = new FPObjectState(State_Collected);
	}
}
