/*
 * Runs a stationary boss that waits until a player comes within 200 units horizontally, then
 * starts the fight, takes hits through a separate weakpoint object and hurts players who touch its
 * block hitbox. Update drives a state delegate through default, intro and death states, and only
 * the intro state runs the damage and contact checks. The flinch threshold, flash timer and death
 * timers are fields shared between these states. After the knockout, a timed sequence of
 * explosions plays before the boss is taken apart, a star card and a Shade are spawned, and the
 * object is removed.
 */
using UnityEngine;
using System;

public class BlankBoss : FPBaseEnemy
{
	public static int classID = -1;
	
	[Header("Boss Settings")]
	public float desperationAttackHealth;
	public RuntimeAnimatorController projectileAnimator;
	
	[Header("Child Settings")]
	public Renderer[] parts;
	public BossWeakpoint childWeakpoint;
	public GameObject deathExplosion;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	[Header("Theme Song")]
	public AudioClip bgmBoss;

	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxBigExplode;
	public AudioClip sfxBossExplode;
	
	//Private Vars
	private bool bossActivated;
	private float startHealth;
	private Animator animator;
	private float genericTimer;
	private FPPlayer targetPlayer;
	private float flashTime;
	private bool flashing = false;
	private float healthToFlinch;
	private float explodeTimer;
	private Vector2 start;
	private bool genericFlag = false;

	private void OnDrawGizmosSelected()
	{
		// Outlines hbBlock as a rectangle offset from the transform, as four lines: top edge,
		// bottom edge, left edge, right edge.
		Vector3 gizmopos;
		gizmopos.z = 0;
		
		Vector3 targetpos;
		targetpos.z = 0;
		
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0, 1, 1, 1);
			
			gizmopos.x = this.transform.position.x + hbBlock.left;
			targetpos.x = this.transform.position.x + hbBlock.right;
			
			gizmopos.y = this.transform.position.y + hbBlock.top;
			targetpos.y = this.transform.position.y + hbBlock.top;
			Gizmos.DrawLine(gizmopos, targetpos);
			
			gizmopos.x = this.transform.position.x + hbBlock.left;
			targetpos.x = this.transform.position.x + hbBlock.right;
			
			gizmopos.y = this.transform.position.y + hbBlock.bottom;
			targetpos.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(gizmopos, targetpos);
			
			gizmopos.x = this.transform.position.x + hbBlock.left;
			targetpos.x = this.transform.position.x + hbBlock.left;
			
			gizmopos.y = this.transform.position.y + hbBlock.top;
			targetpos.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(gizmopos, targetpos);
			
			gizmopos.x = this.transform.position.x + hbBlock.right;
			targetpos.x = this.transform.position.x + hbBlock.right;
			
			gizmopos.y = this.transform.position.y + hbBlock.top;
			targetpos.y = this.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(gizmopos, targetpos);
		}
	}
	
	private void Start()
	{
		// Stored so that activation can restore full health when the fight begins.
		startHealth = health;
		
		// Each 50 points of damage crosses a threshold that makes the weakpoint flinch; for
		// example, 300 health gives a first flinch at 250.
		healthToFlinch = health - 50f;
		
		// The state is set before base.Start() runs.
		state = State_Default;
		
		// Kept as the point the star card flies to when the boss is defeated.
		start.x = base.transform.position.x;
		start.y = base.transform.position.y;
		
		animator = GetComponent<Animator>();


		base.Start();
		
		//Register Object
		classID = FPStage.RegisterObjectType(this, base.GetType(), 0);
		objectID = classID;
	}
	
	/// <summary>
	/// Clears the registered class ID so that registration can happen again on a new stage.
	/// </summary>
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}
	
	private void Update()
	{
		if (FPStage.objectsRegistered == false) return;
		
		if (invincibility > 0)
		{
			invincibility = invincibility - FPStage.deltaTime;
		}
		
		// The state delegate is what runs the combat logic; Update itself only handles timers,
		// facing and finding a target.
		if (state != null) state();
		
		// The sprite faces left by default, so facing right mirrors it through a negative x scale.
		if (direction == FPDirection.FACING_LEFT)
		{
			scale = new Vector3(1, 1, 1);
		}
		else
		{
			scale = new Vector3(-1, 1, 1);
		}
		
		//try to find player to target during boss battle
		if (targetPlayer == null)
		{
			// The search retries every frame until a player is found, and the large radius
			// effectively covers the whole stage.
			targetPlayer = FPStage.FindNearestPlayer(this, 100000f);
		}
	}
	
	private void InteractWithObjects()
	{
		if (bossActivated)
		{
			// The threshold only drops by 50 per call, so a single hit worth 120 damage sets off
			// flinches on the following frames as it catches up.
			if (health <= healthToFlinch)
			{
				healthToFlinch = healthToFlinch - 50f;
				
				childWeakpoint.invincibility = 60;//1 second

				FPAudio.PlaySfx(FPAudio.SFX_HIT_BOSS);
			}
		}
		
		if (childWeakpoint.invincibility > 5f)
		{
			// Flicker: while the weakpoint's invincibility is above 5, flashTime is refreshed for
			// one frame in every four, for example when invincibility is between 56 and 57.
			if (Mathf.Repeat(childWeakpoint.invincibility, 4f) < 1f)
			{
				flashTime = 2f;
			}
		}
		
		if (bossActivated)
		{
			if (state != State_Death)
			{
				if (health <= 0)
				{
					FPAudio.PlaySfx(sfxKO);
					
					// Starts the death clock at 35, so the slow-motion phase that ends at 70 lasts
					// 35 ticks.
					genericTimer = 35;

					if (bgmBoss != null)	FPAudio.StopMusic();
					FPStage.SetGameSpeed(0.25f);
					
					angle = 0;
					
					state = State_Death;
					
					if (FPSaveManager.previousBoss == "BlankBoss"){
						FPSaveManager.previousBoss = string.Empty;
					}
				}
			}
		}
		
		//Player Interactions
		FPBaseObject entity = null;
		while (FPStage.ForEach(FPPlayer.classID, ref entity) == true)
		{
			FPPlayer player = (FPPlayer)entity;
			if (player.invincibilityTime <= 0f)
			{
				if (FPCollision.CheckOOBB(this, hbBlock, player, player.hbTouch) == true)
				{	
					// Damage goes through healthDamage, and knockback copies 60% of the boss's own
					// velocity.
					player.healthDamage = player.healthDamage + 1;
					
					player.hurtKnockbackX = velocity.x * 0.6f;
					player.hurtKnockbackY = velocity.y * 0.6f;
					
					player.Action_HitSpark(this);
					
					FPSaveManager.previousBoss = "BlankBoss";
				}
			}
		}
	}
	
	private void ShaderUpdate()
	{
		if (this != null)
		{	
			// The flashing flag makes the material swap happen only once when a flash starts and
			// once when it ends, not on every frame.
			if (flashTime > 0 && parts.Length > 0)
			{	
				if (flashTime > 0) flashTime = flashTime - FPStage.deltaTime;
				
				if (flashing == false)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i].material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
					}
					
					flashing = true;
				}
			}
			else
			{
				if (flashing == true && parts.Length > 0)
				{
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					}
					
					flashing = false;
				}
			}
		}
	}
	
	private void State_Default()
	{
		if (targetPlayer != null)
		{
			// Activation window: the player's x must lie strictly within 200 units of the boss on
			// either side.
			if (targetPlayer.position.x > position.x - 200f)
			{
				if (targetPlayer.position.x < position.x + 200f)
				{
					bossActivated = true;

					FPBossHud bossHud = GetComponent<FPBossHud>();
					if (bossHud != null)	bossHud.MoveIn();
					
					if (bgmBoss != null)FPAudio.PlayMusic(bgmBoss, 0);
					
					//start boss encounter
					health = startHealth;
					
					state = State_Intro;
					
					// Keeps the boss updating even when the camera leaves it during the fight.
					activationMode = FPActivationMode.ALWAYS_ACTIVE;
				}
			}	
		}
	}
	
	private void State_Intro()
	{
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		animator.Play("KO");
		// The death timeline uses genericTimer: before 70, small explosions in slow motion; from
		// 70 to 220, big explosions at normal speed; from 220, dismantling; at 270, drops and
		// removal.
		genericTimer = genericTimer + FPStage.deltaTime;

		if (genericTimer < 70){
			genericFlag = false;
			groundVel = 0f;
			
			// Triggers roughly once every 2 ticks, in the first quarter tick of each cycle.
			if (Mathf.Repeat(genericTimer, 2f) < 0.25f){
				flashTime = 2f;
				
				FPStage.CreateStageObject(Explosion.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
				
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 5);
			}
			if (Mathf.Repeat(genericTimer, 4f) < 0.25f){
				FPAudio.PlaySfx(FPAudio.SFX_EXPLODESMALL[UnityEngine.Random.Range(0, 2)]);
			}
		}
		else if (genericTimer >= 70 && genericTimer < 220){

			// genericFlag makes the speed restore happen once, and it also arms the one-time
			// dismantle step below.
			if(!genericFlag){
				FPStage.SetGameSpeed(1f);
				genericFlag = true;
			}

			explodeTimer += FPStage.deltaTime;
			
			if (explodeTimer > 8){
				// The random reset from -2 to 1 means the next big explosion comes 7 to 10 ticks
				// later.
				explodeTimer = UnityEngine.Random.Range(-2f, 1f);
				flashTime = 4f;
				Vector2 pos = new Vector2(this.transform.position.x + UnityEngine.Random.Range(-80f, 80f), this.transform.position.y + UnityEngine.Random.Range(-80f, 80f));
				FPStage.CreateStageObject(Explosion.classID, pos.x, pos.y);
				FPAudio.PlayStaticSfx(sfxBigExplode);
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);
			}

		}
		else if (genericTimer >= 220){

			if(genericFlag){
				FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 40);
				genericFlag = false;

				deathExplosion = GameObject.Instantiate(deathExplosion);
				deathExplosion.transform.position = this.transform.position;
				
				FPStage.DismantleBoss(gameObject, animator, new Type[]{GetType()});

				FPAudio.PlaySfx(sfxBossExplode);

				velocity = new Vector2(0f, 0f);

				// Starts the final 50-tick wait at exactly 220, so the drops appear at 270.
				genericTimer = 220;
			}

			if(genericTimer >= 270){

				// The star card is spawned only if its type is registered in the stage pool; the
				// Shade below is spawned either way.
				if (FPStage.ConfirmClassWithPoolTypeID(typeof(ItemStarCard), ItemStarCard.classID) == true)
				{
					ItemStarCard item = (ItemStarCard)FPStage.CreateStageObject(ItemStarCard.classID, position.x, position.y);
					
					item.targetPosition = new Vector2(start.x, start.y);
				}
				
				FPStage.CreateStageObject(Shade.classID, position.x, position.y);
				
				FPStage.DestroyStageObject(this);

			}
			
		}
		
		Process360Movement();
		// The same gravity step as UpdatePhysics, except that ground contact also stops groundVel.
		if (onGround){
			velocity.y = 0;
			groundVel = 0;
		}
		else{
			position.y = position.y + velocity.y * FPStage.deltaTime;
			// Gravity pulls down 0.5 per tick, applied after the position update.
			velocity.y = velocity.y - 0.5f * FPStage.deltaTime;
		}
		
		ShaderUpdate();
	}
	
	private void UpdatePhysics()
	{
		Process360Movement();
		if (onGround){
			velocity.y = 0f;
		}
		else{
			position.y = position.y + velocity.y * FPStage.deltaTime;
			velocity.y = velocity.y - 0.5f * FPStage.deltaTime;
		}
	}
	
	private void ScreenShake(float m){
		// Max keeps any stronger shake already running instead of lowering it.
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, m);
	}
	
	private void PlaySound(AudioClip clip){
		FPAudio.PlaySfx(clip);	
	}
	
	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)(FPStage.CreateStageObject(Debris.classID, position.x, position.y));
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);

		//angle
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) -8 + (sprite + 0.5f) * (16f/debrisSprites.Length);
		// Pieces thrown more sideways get less upward speed, so they travel flatter.
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
