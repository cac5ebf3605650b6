/*
 * Stage object that spawns other particle objects of the kind chosen by type. Update waits until a
 * player's touch box overlaps hbActivate, or skips the wait if that box is disabled. It then
 * optionally follows a parent object and calls Emit every spawnFrequency units of time,
 * particlesPerSpawn times each, until duration expires. Emit picks a spawn point inside
 * spawnRange, derives a velocity from that point, and creates and configures one particle. It then
 * steps the sprite and color indexes, plays a random sound and raises screen shake.
 */
using UnityEngine;

public class FPParticleEmitter : FPBaseObject {

	public FPParticleEmitterType type;

	public FPBaseObject parentObject;
	public FPBaseObject targetObject;
	[Header("Activation Settings")]
	public FPHitBox hbActivate;

	[Header("Sprite Settings")]
	public Sprite[] sprites;
	public Color[] colors;
	public AudioClip[] sounds;

	[Header("Position and Velocity")]
	public Vector2 spawnRange;
	public Vector2 spawnOffset;
	public Vector2 velocityRange;
	public Vector2 velocityOffset;
	public float gravityStrength;
	public bool radialEmission;

	[Header("Timing")]
	public float screenShake;

	public float spawnFrequency;
	public int particlesPerSpawn = 1;
	public float duration;

	float genericTimer;
	float spawnTimer;
	int currentSprite;
	int currentColor;
	bool genericFlag;

	int particleCount;

	bool activated;

	/// <summary>
	/// Draws the activation box outline in the editor, as four edges offset from the transform
	/// position.
	/// </summary>
	void OnDrawGizmosSelected() {
		Vector3 start = new Vector3();
		Vector3 end = new Vector3();
		start.z = 0;
		end.z = 0;

		if(hbActivate.visible){
			Gizmos.color = new Color(1, 1, 1, 1);

			start.x = transform.position.x + hbActivate.left;
			end.x = transform.position.x + hbActivate.right;
			start.y = transform.position.y + hbActivate.top;
			end.y = transform.position.y + hbActivate.top;
			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbActivate.left;
			end.x = transform.position.x + hbActivate.right;
			start.y = transform.position.y + hbActivate.bottom;
			end.y = transform.position.y + hbActivate.bottom;
			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbActivate.left;
			end.x = transform.position.x + hbActivate.left;
			start.y = transform.position.y + hbActivate.top;
			end.y = transform.position.y + hbActivate.bottom;
			Gizmos.DrawLine(start, end);

			start.x = transform.position.x + hbActivate.right;
			end.x = transform.position.x + hbActivate.right;
			start.y = transform.position.y + hbActivate.top;
			end.y = transform.position.y + hbActivate.bottom;
			Gizmos.DrawLine(start, end);
		}
	}

	/// <summary>
	/// Initialization for when the object is first created in a stage.
	/// </summary>
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), CollisionLayers.NONE);
		objectID = classID;
		// Registers the type and then deactivates this instance.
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
	/// Called once per frame.
	/// </summary>
	void Update () {
		if(FPStage.state == FPStageState.STATE_PAUSED){
			return;
		}

		// A disabled activation box means the emitter starts spawning without any player contact.
		if(!hbActivate.enabled){
			activated = true;
		}

		// Checks every player's hbTouch against hbActivate. Once set, activated is only ever
		// assigned true in this code, so the emitter keeps spawning after the player leaves.
		if(!activated){
			FPBaseObject checkPlayer = null;
			while(FPStage.ForEach(FPPlayer.classID, ref checkPlayer)){
				FPPlayer player = (FPPlayer)checkPlayer;
				if(FPCollision.CheckOOBB(this, hbActivate, checkPlayer, player.hbTouch, false)){
					activated = true;
				}
			}
		}

		if(!activated){
			return;
		}

		// Following a parent copies its position, facing and angle, which the BOOSTFLAME case uses
		// to aim its trail.
		if(parentObject != null){
			position = parentObject.position;
			direction = parentObject.direction;
			angle = parentObject.angle;
		}

		spawnTimer += FPStage.deltaTime;

		if(spawnTimer >= spawnFrequency){
			// A negative frequency fires on the first active update, because spawnTimer is at
			// least 0. It then flips to positive without subtracting from the timer. Example: -30
			// emits at once, and the next emission comes when spawnTimer reaches 30.
			if(spawnFrequency < 0){
				spawnFrequency *= -1;
			}else{
				spawnTimer -= spawnFrequency;
			}
			// A count of 0 or below still emits once.
			if(particlesPerSpawn <= 1){
				Emit();
			}else{
				for(int i = 0; i < particlesPerSpawn; i++){
					Emit();
				}
			}
		}

		// A duration of zero or less skips the timeout, so this emitter removes itself only when a
		// positive duration has elapsed.
		if(duration > 0){
			genericTimer += FPStage.deltaTime;
			if(genericTimer >= duration){
				FPStage.DestroyStageObject(this);
			}
		}
	}

	void Emit(){
		// Random point in a spawnRange-sized rectangle centred on spawnOffset.
		Vector2 toPos = spawnOffset + new Vector2(Random.Range(-spawnRange.x * 0.5f, spawnRange.x * 0.5f), Random.Range(-spawnRange.y * 0.5f, spawnRange.y * 0.5f));
		// Radial mode places points on an ellipse with radii of half spawnRange. Each particle's
		// angle is particleCount*175 degrees, give or take 10, so consecutive particles land near
		// 0, 175 and 350 degrees and alternate sides.
		if(radialEmission){
			toPos = spawnOffset + new Vector2(
				Mathf.Cos(Mathf.Deg2Rad * (particleCount * 175 + Random.Range(-10f, 10f))) * spawnRange.x * 0.5f,
				Mathf.Sin(Mathf.Deg2Rad * (particleCount * 175 + Random.Range(-10f, 10f))) * spawnRange.y * 0.5f
			);
		}

		// Horizontal position as a fraction of the range, used to fan velocities outward. Example:
		// toPos.x 10 with spawnRange.x 40 gives 0.25, so velocityRange.x 8 adds 2. A zero range
		// leaves the fraction at 1.
		float spawnFractionX = 1;
		if(spawnRange.x > 0){
			spawnFractionX = toPos.x / spawnRange.x;
		}

		BoostFlame boostFlame;

		BoostFlameTrail boostFlameTrail;

		Debris debris;
		DebrisSolid debrisSolid;

		FallingLeaf leaf;
		ChargeParticle chargeParticle;


		switch(type){
			case FPParticleEmitterType.BOOSTFLAME:
				// genericFlag ensures only one BoostFlame is created per emitter. It starts
				// off-screen and is linked back through parentEmitter.
				if(!genericFlag){
					genericFlag = true;
					boostFlame = (BoostFlame)FPStage.CreateStageObject(BoostFlame.classID, -100, -100);
					boostFlame.parentEmitter = this;
					boostFlame.spriteRenderer.sprite = boostFlame.defaultSprite;
				}

				boostFlameTrail = (BoostFlameTrail)FPStage.CreateStageObject(BoostFlameTrail.classID, position.x + toPos.x, position.y + toPos.y);
				boostFlameTrail.parentObject = null;

				// The trail moves at speed 9 along the emitter's angle, reversed when facing left,
				// and this is added to the emitter's own velocity.
				if(direction == FPDirection.FACING_RIGHT){
					boostFlameTrail.velocity.x = velocity.x + Mathf.Cos((Mathf.Deg2Rad * angle)) * 9;
					boostFlameTrail.velocity.y = velocity.y + Mathf.Sin((Mathf.Deg2Rad * angle)) * 9;
				}else{
					boostFlameTrail.velocity.x = velocity.x - Mathf.Cos((Mathf.Deg2Rad * angle)) * 9;
					boostFlameTrail.velocity.y = velocity.y - Mathf.Sin((Mathf.Deg2Rad * angle)) * 9;
				}
				boostFlameTrail.angle = angle;
				break;
			case FPParticleEmitterType.DEBRIS:
				debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x + toPos.x, position.y + toPos.y);
				debris.velocity.x = spawnFractionX * velocityRange.x + velocityOffset.x;
				// Integer Random.Range bounds yield a whole-number vertical speed from 0 up to
				// velocityRange.y exclusive, plus the offset.
				debris.velocity.y = Random.Range(0, velocityRange.y) + velocityOffset.y;
				if(gravityStrength != 0){
					debris.gravityStrength = gravityStrength;
				}else{
					// A gravity of zero on the emitter means a default of -0.7 for the debris.
					debris.gravityStrength = -0.7f;
				}
				// This case and the other cases below that read sprites need at least one sprite.
				debris.debrisSprite = sprites[currentSprite];
				debris.playSound = true;
				break;
			case FPParticleEmitterType.DEBRIS_SOLID:
				debrisSolid = (DebrisSolid)FPStage.CreateStageObject(DebrisSolid.classID, position.x + toPos.x, position.y + toPos.y);
				debrisSolid.velocity.x = spawnFractionX * velocityRange.x + velocityOffset.x;
				debrisSolid.velocity.y = Random.Range(0, velocityRange.y) + velocityOffset.y;
				if(gravityStrength != 0){
					debrisSolid.gravityStrength = gravityStrength;
				}else{
					debrisSolid.gravityStrength = -0.7f;
				}
				debrisSolid.debrisSpriteAir = sprites[currentSprite];
				debrisSolid.debrisSpriteGround = sprites[currentSprite];
				debrisSolid.playSound = true;
				break;
			case FPParticleEmitterType.EMBER:
				FPStage.CreateStageObject(Ember.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.EXPLOSION:
				FPStage.CreateStageObject(Explosion.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.FALLINGLEAF:
				leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + toPos.x, position.y + toPos.y);
				leaf.leafSprite = sprites[currentSprite];
				leaf.GetComponent<SpriteRenderer>().sprite = sprites[currentSprite];
				leaf.floatingSpeed.x = spawnFractionX * velocityRange.x + velocityOffset.x;
				leaf.floatingSpeed.y = Random.Range(0, velocityRange.y) + velocityOffset.y;
				// Leaf life is 50 to 100 units. The color case needs a non-empty colors array, and
				// its alpha is forced to 1.
				leaf.duration = Random.Range(50f, 100f);
				Color color = colors[currentColor];
				leaf.leafColor = new Color(color.r, color.g, color.b, 1);
				break;
			case FPParticleEmitterType.GLASS:
				Glass glass = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + toPos.x, position.y + toPos.y);
				glass.velocity.x = spawnFractionX * velocityRange.x + velocityOffset.x;
				glass.velocity.y = Random.Range(0, velocityRange.y) + velocityOffset.y;
				// Glass takes the emitter's gravity as is, with no default.
				glass.gravityStrength = gravityStrength;
				glass.debrisSprite = sprites[currentSprite];
				break;
			case FPParticleEmitterType.GUARDFLASH:
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x + toPos.x, position.y + toPos.y);
				guardFlash.parentObject = null;
				break;
			case FPParticleEmitterType.SMOKEBLAST:
				FPStage.CreateStageObject(SmokeBlast.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.SPARK:
				// Four sparks fly out diagonally at 45, 135, 225 and 315 degrees with speed 20.
				for(int i = 0; i < 4; i++){
					Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x + toPos.x, position.y + toPos.y);
					spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
					spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
					spark.SetAngle();
				}
				break;
			case FPParticleEmitterType.SPARKLE:
				Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.SPARKLESMALL:
				Sparkle sparkleSmall = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + toPos.x, position.y + toPos.y);
				// Clears the sprite and plays the small sparkle animation instead of the default
				// one.
				sparkleSmall.spriteRenderer.sprite = null;
				sparkleSmall.animator.Play("SparkleSmall");
				break;
			case FPParticleEmitterType.WHITEBURST:
				FPStage.CreateStageObject(WhiteBurst.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.SPLASH:
				FPStage.CreateStageObject(Splash.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.BUBBLE:
				Bubble bubble = (Bubble)FPStage.CreateStageObject(Bubble.classID, position.x + toPos.x, position.y + toPos.y);
				bubble.splashBubble = true;
				bubble.xSpeed = Random.Range(2f, 4f);
				// width receives the same fanned x value that other cases use for velocity. The
				// surface height is the emitter's own y.
				bubble.width = spawnFractionX * velocityRange.x + velocityOffset.x;
				bubble.ySpeed = Random.Range(0, velocityRange.y) + velocityOffset.y;
				bubble.waterSurfaceY = position.y;
				break;
			case FPParticleEmitterType.DUST:
				Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + toPos.x, position.y + toPos.y);
				// Dust velocity is random and symmetric within velocityRange around
				// velocityOffset, not fanned by position.
				dust.velocity.x = Random.Range(-velocityRange.x * 0.5f, velocityRange.x * 0.5f) + velocityOffset.x;
				dust.velocity.y = Random.Range(-velocityRange.y * 0.5f, velocityRange.y * 0.5f) + velocityOffset.y;
				dust.scale = new Vector3(1, 1, 1);
				dust.xOffset = 0;
				dust.yOffset = 0;
				break;
			case FPParticleEmitterType.BIGEXPLOSION:
				FPStage.CreateStageObject(BigExplosion.classID, position.x + toPos.x, position.y + toPos.y);
				break;
			case FPParticleEmitterType.CHARGE:
				// Reuses a falling leaf that drifts back toward the emitter. Over its 30 units of
				// life, -toPos/30 per unit moves it by -toPos, with no easing, while the leaf's
				// sideways sway still applies to x.
				leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + toPos.x, position.y + toPos.y);
				leaf.leafSprite = sprites[currentSprite];
				leaf.GetComponent<SpriteRenderer>().sprite = sprites[currentSprite];
				leaf.floatingSpeed.x = -toPos.x / 30;
				leaf.floatingSpeed.y = -toPos.y / 30;
				leaf.duration = 30;
				leaf.inertia = false;
				color = colors[currentColor];
				leaf.leafColor = new Color(color.r, color.g, color.b, 1);
				break;
			case FPParticleEmitterType.CHARGEPARTICLE:
				// Integer overload, so the angle is a whole degree from 0 to 359. The particle
				// starts 150 away from its target on that angle and moves to position + toPos at
				// speed 320.
				float randAngle = Random.Range(0, 360);
				randAngle *= Mathf.Deg2Rad;
				float dist = 150;
				float xPos = dist * Mathf.Cos(randAngle) + position.x + toPos.x;
				float yPos = dist * Mathf.Sin(randAngle) + position.y + toPos.y;
				chargeParticle = (ChargeParticle)FPStage.CreateStageObject(ChargeParticle.classID, xPos, yPos);
				chargeParticle.toPos = position + toPos;
				chargeParticle.fromPos = new Vector2(xPos, yPos);
				chargeParticle.speed = 320f;
				break;

		}
		// The sprite index wraps after each emission; an empty array just keeps it at 0.
		currentSprite++;
		if(currentSprite >= sprites.Length){
			currentSprite = 0;
		}
		if(colors.Length > 0){
			currentColor++;
			if(currentColor >= colors.Length){
				currentColor = 0;
			}
		}
		if(sounds.Length > 0){
			FPAudio.PlaySfx(sounds[Random.Range(0, sounds.Length)]);
		}
		if(screenShake > 0){
			// Only raises the camera's shake, never lowers a stronger one already set.
			FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, screenShake);
		}
		// particleCount feeds the radial angle in the next Emit.
		particleCount++;
	}

	public static int classID = -1;
}
