using System;
using Rewired;
using UnityEngine;

// The player character. Movement, hurt, KO and victory follow the rival version in PlayerBoss.
public class FPPlayer : FPBaseObject
{
	public static int classID = -1;

	// Timers
	[HideInInspector] public float inputLock;
	[HideInInspector] public float pushTimer;
	[HideInInspector] public float genericTimer;
	[HideInInspector] public float idleTimer;
	[HideInInspector] public float guardTime;
	[HideInInspector] public float barTimer;
	[HideInInspector] public float blueFlashTimer;
	[HideInInspector] public float bonusBarTimer;
	[HideInInspector] public float buttonPromptTimer;
	[HideInInspector] public float powerupTimer;
	[HideInInspector] public float recoveryTimer;
	[HideInInspector] public float superArmorTimer;
	[HideInInspector] public float invincibilityTime;
	[HideInInspector] public float flashTime;
	float skidTimer;
	float bipolarTimer;

	[Header("Player Physics Stats")]
	public float topSpeed = 8f;
	public float acceleration = 0.1875f;
	public float deceleration = 0.1875f;
	public float airAceleration = 0.1875f;
	public float skidDeceleration = 0.5f;
	public float skidThreshold = 3f;
	public float gravityStrength = -0.375f;
	public float jumpStrength = 9f;
	public float jumpRelease = 4f;
	[HideInInspector] public bool jumpReleaseFlag = false;
	[HideInInspector] public bool jumpAbilityFlag = false;
	[HideInInspector] public bool superArmor = false;
	[HideInInspector] public bool hangingLeftEdge = false;
	[HideInInspector] public bool hangingRightEdge = false;
	[HideInInspector] public bool allowLadderXMovement;
	[HideInInspector] public bool noFlutter;
	[HideInInspector] public bool onGrindRail;
	[HideInInspector] public bool fallDamage;
	[HideInInspector] public bool chaseMode;
	[HideInInspector] public bool manualCamera;
	[HideInInspector] public bool canWarp;
	[HideInInspector] public Vector2 lastGround;
	bool inWater = false;
	float speedMultiplier = 1.0f;

	// Interactive Object
	[HideInInspector] public FPBaseObject targetGimmick;
	[HideInInspector] public FPBaseObject targetWaterSurface;
	[HideInInspector] public Vector2 gimmickOffset;
	[HideInInspector] public CarolJumpDisc carolJumpDisc;

	[Header("Player Info Stats")]
	public FPCharacterID characterID;
	public FPChildSprite childSprite;
	public string faction = "Player";
	public float health = 7f;
	public float healthMax = 7f;
	[HideInInspector] public float energy = 100f;
	public float energyRecoverRate = 0.4f;
	[HideInInspector] public float energyRecoverRateCurrent = 0.4f;
	[HideInInspector] public Animator childAnimator;
	[HideInInspector] public byte shieldID;
	[HideInInspector] public int shieldHealth;
	[HideInInspector] public byte lives = 2;
	[HideInInspector] public int crystals = 100;
	[HideInInspector] public int totalCrystals;
	[HideInInspector] public int crystalsToPetalDrop;
	[HideInInspector] public int cores;
	[HideInInspector] public int extraLifeCost = 100;
	[HideInInspector] public FPPowerup[] powerups = new FPPowerup[0];
	[HideInInspector] public byte[] potions = new byte[9];
	[HideInInspector] public bool hasSpecialItem;
	[HideInInspector] public float heatLevel;
	[HideInInspector] public float oxygenLevel = 1f;
	[HideInInspector] public float damageInflicted;
	[HideInInspector] public float damageToBadgeUnlock;

	// Hurting Enemies
	[HideInInspector] public float attackHitstun;
	[HideInInspector] public float attackPower;
	[HideInInspector] public float attackEnemyInvTime;
	[HideInInspector] public Vector2 attackKnockback;
	[HideInInspector] public int attackSfx = 5;
	[HideInInspector] public int damageType = -1;
	[HideInInspector] public int nextAttack;

	// Hurtboxes
	[HideInInspector] public float hitStun;
	[HideInInspector] public float healthDamage;
	[HideInInspector] public float hurtKnockbackX;
	[HideInInspector] public float hurtKnockbackY;

	// Character Stuff
	[HideInInspector] public bool cubeSpawned;
	[HideInInspector] public int bonusTags;
	[HideInInspector] public float millaCubeEnergy;
	[HideInInspector] public int specialAttackDirection;
	[HideInInspector] public int boostCount;
	[HideInInspector] public bool isTalking;

	// Button Prompt / HUD Stuff
	[HideInInspector] public Vector3 buttonPromptLocation;
	[HideInInspector] public string buttonPromptAction = string.Empty;
	[HideInInspector] public string displayMoveJump = "";
	[HideInInspector] public string displayMoveAttack = "";
	[HideInInspector] public string displayMoveSpecial = "";
	[HideInInspector] public string displayMoveGuard = "";

	[Header("Player Hitboxes")]
	public FPHitBox hbAttack;
	public FPHitBox hbHurt;
	public FPHitBox hbTouch = new FPHitBox { left = -12f, top = 24f, right = 12f, bottom = -32f, enabled = true };

	[Header("Player Sound FX")]
	public AudioClip sfxJump;
	public AudioClip sfxSkid;
	public AudioClip sfxHurt;
	public AudioClip sfxKO;
	public AudioClip sfxShieldBlock;
	public AudioClip sfxShieldHit;

	[Header("Voice Sound FX")]
	public AudioClip[] vaHit;
	public AudioClip vaKO;
	public AudioClip[] vaRevive;
	public AudioClip[] vaClear;
	public AudioClip bgmResults;

	// State Values
	[HideInInspector] public FPPlayerInput input;
	public FPObjectState inputMethod;
	public FPObjectState state;

	// Animation Variables
	[HideInInspector] public Animator animator;
	[HideInInspector] public string currentAnimation = "";
	[HideInInspector] public SpriteRenderer spriteRenderer;
	float runThreshold;

	// Audio Emitter Stuff
	const int CHANNEL_VOICE = 0;
	const int CHANNEL_ATTACKSFX = 1;
	const int CHANNEL_SFX = 2;
	const int CHANNEL_LOOP = 3;
	[HideInInspector] public AudioSource[] audioChannel;

	private new void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		// Set Up Child Object, If Applicable
		if (childSprite != null)
		{
			childSprite = Instantiate(childSprite);
			childSprite.parentObject = this;
			childAnimator = childSprite.GetComponent<Animator>();
		}

		// Audio Emitter Setup (channel 3 is the loop channel GrindRail takes over)
		audioChannel = new AudioSource[4];
		for (int i = 0; i < audioChannel.Length; i++)
		{
			var snd = new GameObject("PlayerAudioSource");
			snd.transform.parent = gameObject.transform;
			audioChannel[i] = snd.AddComponent<AudioSource>();
			audioChannel[i].volume = FPSaveManager.volumeSfx;
			snd.AddComponent<AudioCheck>();
		}
		audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;

		// Respawning at a checkpoint
		if (FPStage.checkpointEnabled && FPStage.checkpointPos != Vector2.zero)
		{
			position = FPStage.checkpointPos;
			direction = FPStage.checkpointFaceLeft ? FPDirection.FACING_LEFT : FPDirection.FACING_RIGHT;
		}
		lastGround = position;

		// The player stays active off screen, and the stage camera follows the first player.
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		if (FPCamera.stageCamera.target == null)
		{
			FPCamera.SetCameraTarget(gameObject);
		}

		energyRecoverRateCurrent = energyRecoverRate;
		ApplyStartItems();
		jumpReleaseFlag = false;
		jumpAbilityFlag = false;
		inputMethod = GetInputFromPlayer1;
		state = State_InAir;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		classID = -1;
	}

	// The equipped items and potions that set the stock cost, the life petals and, on a fresh start
	// (a checkpoint restart keeps what StageStart restored), the stocks, crystals and shield.
	void ApplyStartItems()
	{
		extraLifeCost -= potions[FPSaveManager.POTION_CHEAPER_STOCKS] * 15;
		if (IsPowerupActive(FPPowerup.PRICY_STOCKS)) extraLifeCost += 100;
		if (IsPowerupActive(FPPowerup.EXPENSIVE_STOCKS)) extraLifeCost += 250;
		if (IsPowerupActive(FPPowerup.MAX_LIFE_UP)) healthMax += 1;
		if (IsPowerupActive(FPPowerup.MAX_LIFE_DOWN)) healthMax -= 1;
		if (FPStage.checkpointEnabled)
		{
			return;
		}
		health = healthMax;

		// Stocks as MenuContinue grants them on a continue; every 4 potion units give one more, and
		// each unit left over starts the stage 25% of the way to the next.
		int stocks = 2;
		foreach (FPPowerup p in powerups)
		{
			switch (p)
			{
				case FPPowerup.EXTRA_STOCK: stocks++; break;
				case FPPowerup.MINUS_STOCK: stocks--; break;
				case FPPowerup.STOCK_DRAIN: stocks = 0; break;
			}
		}
		int units = potions[FPSaveManager.POTION_EXTRA_STOCK];
		lives = (byte)Mathf.Max(stocks + units / 4, 0);
		crystals = extraLifeCost - extraLifeCost * (units % 4) / 4;

		// A charm starts the stage with its shield, as strong as a shield box gives it.
		FPPowerup[] charms = { FPPowerup.WOOD_CHARM, FPPowerup.EARTH_CHARM, FPPowerup.WATER_CHARM, FPPowerup.FIRE_CHARM, FPPowerup.METAL_CHARM };
		for (int i = 0; i < charms.Length; i++)
		{
			if (IsPowerupActive(charms[i]))
			{
				shieldID = (byte)i;
				shieldHealth = 2 + potions[FPSaveManager.POTION_STRONG_SHIELDS] + (IsPowerupActive(FPPowerup.STRONG_SHIELDS) ? 3 : 0);
			}
		}
	}

	private void Update()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}

		// Run Input Methods
		if (inputMethod != null)
		{
			inputMethod();
		}

		// Do nothing if in hitstun...
		if (hitStun > 0)
		{
			hitStun -= FPStage.deltaTime;
		}
		else if (state != null)
		{
			state();
		}

		// Falling out of the bottom of the view knocks the player out where the stage allows it.
		if (FPCamera.stageCamera != null && FPCamera.stageCamera.enableFallingKO && position.y < FPCamera.stageCamera.bottom - halfHeight)
		{
			Action_Crush();
		}

		// Interpret Damage
		if (healthDamage > 0)
		{
			Action_TakeDamage();
		}

		// Sprite Y Rotation
		scale.x = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
	}

	private new void LateUpdate()
	{
		if (!FPStage.objectsRegistered)
		{
			return;
		}

		// Ticking Timers
		float dt = FPStage.deltaTime;
		if (invincibilityTime > 0) invincibilityTime -= dt;
		if (guardTime > 0) guardTime -= dt;
		if (flashTime > 0) flashTime -= dt;
		if (blueFlashTimer > 0) blueFlashTimer -= dt;
		if (barTimer > 0) barTimer -= dt;
		if (bonusBarTimer > 0) bonusBarTimer = Mathf.Max(0, bonusBarTimer - 0.5f * dt);
		if (idleTimer < 0) idleTimer += dt;
		if (superArmorTimer > 0)
		{
			superArmorTimer -= dt;
			if (superArmorTimer <= 0) superArmor = false;
		}
		if (powerupTimer > 0)
		{
			powerupTimer -= dt;
			if (powerupTimer <= 0) speedMultiplier = 1.0f;
		}

		// Prompts are renewed every frame by the object offering them (timer set to 0).
		buttonPromptTimer += dt;
		if (buttonPromptTimer > 2 && state != State_KO)
		{
			buttonPromptAction = string.Empty;
		}

		// Life Oscillation: every 30 seconds of the stage clock the life meter is drained, then fully restored.
		if (IsPowerupActive(FPPowerup.BIPOLAR_LIFE) && FPStage.timeEnabled && state != State_KO && state != State_CrushKO)
		{
			int period = (int)(bipolarTimer / 1800);
			bipolarTimer += dt;
			if ((int)(bipolarTimer / 1800) != period)
			{
				health = (period % 2 == 0) ? 0 : healthMax;
			}
		}
		// One Hit KO: the life meter is always empty.
		if (IsPowerupActive(FPPowerup.ONE_HIT_KO))
		{
			health = Mathf.Min(health, 0);
		}

		// Energy
		if (energy < 100f)
		{
			energy = Mathf.Min(100f, energy + energyRecoverRateCurrent * dt);
		}

		// Air supply while under water
		if (targetWaterSurface != null && state != State_KO && state != State_CrushKO)
		{
			oxygenLevel -= 0.0006f * dt;
			if (oxygenLevel <= 0)
			{
				oxygenLevel = 0;
				health = -1;
				Action_KO();
			}
		}
		else
		{
			oxygenLevel = 1f;
		}

		// Invulnerability Flash
		if (invincibilityTime > 5 && Mathf.Repeat(invincibilityTime, 4) < 1)
		{
			flashTime = Mathf.Max(flashTime, 2);
		}

		// Carol can warp to her thrown disc while it is in reach and not warped to yet.
		canWarp = carolJumpDisc != null && carolJumpDisc.parentObject == this && !carolJumpDisc.parentIsWarping
			&& !carolJumpDisc.parentHasWarpedSuccessfully && (carolJumpDisc.position - position).magnitude <= carolJumpDisc.maxDistanceFromParent;

		// Neera running faster than 14 leaves ice on the ground.
		if (characterID == FPCharacterID.NEERA && onGround && Mathf.Abs(groundVel) > 14)
		{
			IceFloor iceFloor = Spawn<IceFloor>(IceFloor.classID, position.x + Mathf.Sin(Mathf.Deg2Rad * angle) * 32, position.y - Mathf.Cos(Mathf.Deg2Rad * angle) * 32);
			if (iceFloor != null)
			{
				iceFloor.angle = angle;
				iceFloor.parentSpeed = Mathf.Abs(groundVel);
				iceFloor.genericTimer = 0;
			}
		}

		audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;

		base.LateUpdate();
	}

	#region Input
	public void GetInputFromPlayer1()
	{
		bool up, down, left, right;
		if (FPSaveManager.inputSystem == 0)
		{
			up = InputControl.GetButton(Controls.buttons.up, false);
			down = InputControl.GetButton(Controls.buttons.down, false);
			left = InputControl.GetButton(Controls.buttons.left, false);
			right = InputControl.GetButton(Controls.buttons.right, false);
			input.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump, false);
			input.jumpHold = InputControl.GetButton(Controls.buttons.jump, false);
			input.attackPress = InputControl.GetButtonDown(Controls.buttons.attack, false);
			input.attackHold = InputControl.GetButton(Controls.buttons.attack, false);
			input.specialPress = InputControl.GetButtonDown(Controls.buttons.special, false);
			input.specialHold = InputControl.GetButton(Controls.buttons.special, false);
			input.guardPress = InputControl.GetButtonDown(Controls.buttons.guard, false);
			input.guardHold = InputControl.GetButton(Controls.buttons.guard, false);
			input.confirm = input.jumpPress || InputControl.GetButtonDown(Controls.buttons.pause, false);
		}
		else
		{
			Player rewiredPlayer = FPStage.rewiredMenuInput ?? ReInput.players.GetPlayer(0);
			up = rewiredPlayer.GetButton("Up");
			down = rewiredPlayer.GetButton("Down");
			left = rewiredPlayer.GetButton("Left");
			right = rewiredPlayer.GetButton("Right");
			input.jumpPress = rewiredPlayer.GetButtonDown("Jump");
			input.jumpHold = rewiredPlayer.GetButton("Jump");
			input.attackPress = rewiredPlayer.GetButtonDown("Attack");
			input.attackHold = rewiredPlayer.GetButton("Attack");
			input.specialPress = rewiredPlayer.GetButtonDown("Special");
			input.specialHold = rewiredPlayer.GetButton("Special");
			input.guardPress = rewiredPlayer.GetButtonDown("Guard");
			input.guardHold = rewiredPlayer.GetButton("Guard");
			input.confirm = input.jumpPress || rewiredPlayer.GetButtonDown("Pause");
		}
		input.cancel = input.attackPress;

		// Presses are the frames a direction goes down.
		input.upPress = up && !input.up;
		input.downPress = down && !input.down;
		input.leftPress = left && !input.left;
		input.rightPress = right && !input.right;
		input.up = up;
		input.down = down;
		input.left = left;
		input.right = right;
	}
	#endregion

	#region Animation
	public void SetPlayerAnimation(string aniName, float aniPos = 0f, float aniChildPos = 0f, bool flipX = false)
	{
		// Requesting the animation already playing does nothing. A new animation resets speed to 1
		// and disables the attack hitbox.
		if (currentAnimation == aniName)
		{
			return;
		}
		currentAnimation = aniName;
		hbAttack.enabled = false;
		if (spriteRenderer != null)
		{
			spriteRenderer.flipX = flipX;
		}

		if (animator != null)
		{
			animator.SetSpeed(1);
			if (aniPos == 0)
			{
				animator.Play(aniName);
			}
			else
			{
				animator.Play(aniName, -1, aniPos);
			}
		}

		if (childAnimator != null)
		{
			childAnimator.gameObject.SetActive(true);
			// The child sprite is shown only when its animator has a state with the same name.
			if (childAnimator.HasState(0, Animator.StringToHash(aniName)))
			{
				childAnimator.SetSpeed(1);
				if (aniChildPos == 0)
				{
					childAnimator.Play(aniName);
				}
				else
				{
					childAnimator.Play(aniName, -1, aniChildPos);
				}
			}
			else
			{
				childAnimator.gameObject.SetActive(false);
			}
		}
	}

	void SetAnimatorSpeed(float s)
	{
		if (animator != null)
		{
			animator.SetSpeed(s);
		}
	}

	void ApplyGroundAnimation()
	{
		float speed = Mathf.Abs(groundVel);
		if (speed == 0)
		{
			idleTimer += FPStage.deltaTime;
			// A player seated by a chair stays seated until moving.
			if (currentAnimation != "Sit" && currentAnimation != "Sit_Loop") SetPlayerAnimation("Idle");
		}
		else if (speed > 14)
		{
			SetPlayerAnimation("TopSpeed");
		}
		else if (speed < runThreshold)
		{
			// Walk speed rises with velocity, e.g. ground speed 4 plays at 2x.
			SetPlayerAnimation("Walking");
			if (characterID != FPCharacterID.BIKECAROL) SetAnimatorSpeed(1 + speed * 0.25f);
			runThreshold = topSpeed;
		}
		else
		{
			SetPlayerAnimation("Running");
			if (characterID != FPCharacterID.BIKECAROL) SetAnimatorSpeed(1 + (speed - topSpeed) * 0.125f);
			runThreshold = topSpeed - 1;
		}
		if (speed != 0)
		{
			idleTimer = Mathf.Min(idleTimer, 0);
		}
	}
	#endregion

	#region Physics
	public void ApplyGroundForces()
	{
		float top = topSpeed * speedMultiplier;
		// Each speed potion adds 5% on flat ground.
		if (quadrant == QUADRANT_FLOOR)
		{
			top *= 1 + potions[FPSaveManager.POTION_SPEED_UP] * 0.05f;
		}

		if (inputLock > 0)
		{
			// While input is locked, only slope gravity acts.
			inputLock -= FPStage.deltaTime;
			groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
			return;
		}

		if (input.left && groundVel > -top)
		{
			if (groundVel > 0)
			{
				// Skid only on flat ground, and only above skidThreshold.
				if (quadrant == QUADRANT_FLOOR && groundVel > skidThreshold)
				{
					if (skidTimer < 1) Action_PlaySfx(sfxSkid, CHANNEL_SFX);
					skidTimer = 16;
				}
				if (groundVel < skidDeceleration)
				{
					groundVel = -skidDeceleration;
					skidTimer = 0;
				}
				else
				{
					groundVel -= skidDeceleration * FPStage.deltaTime;
				}
			}
			else
			{
				groundVel -= acceleration * FPStage.deltaTime;
				skidTimer = 0;
				// Starting from a near standstill adds a burst to get moving quickly.
				if (quadrant == QUADRANT_FLOOR && groundVel > -3) groundVel -= acceleration * 8 * FPStage.deltaTime;
			}
		}
		if (input.right && groundVel < top)
		{
			if (groundVel < 0)
			{
				if (quadrant == QUADRANT_FLOOR && groundVel < -skidThreshold)
				{
					if (skidTimer < 1) Action_PlaySfx(sfxSkid, CHANNEL_SFX);
					skidTimer = 16;
				}
				if (groundVel > -skidDeceleration)
				{
					groundVel = skidDeceleration;
					skidTimer = 0;
				}
				else
				{
					groundVel += skidDeceleration * FPStage.deltaTime;
				}
			}
			else
			{
				groundVel += acceleration * FPStage.deltaTime;
				skidTimer = 0;
				if (quadrant == QUADRANT_FLOOR && groundVel < 3) groundVel += acceleration * 8 * FPStage.deltaTime;
			}
		}
		if (skidTimer > 0)
		{
			skidTimer -= FPStage.deltaTime;
		}
		else if (input.left && !input.right)
		{
			direction = FPDirection.FACING_LEFT;
		}
		else if (input.right && !input.left)
		{
			direction = FPDirection.FACING_RIGHT;
		}

		// Slope influence is stronger at or above top speed. Speed is clamped to ±24.
		float slope = (Mathf.Abs(groundVel) >= top) ? 0.234375f : 0.115722f;
		groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -slope * FPStage.deltaTime;
		groundVel = Mathf.Clamp(groundVel, -24f, 24f);

		if (!input.left && !input.right)
		{
			// On steep walls with little speed, input locks so the player slides off.
			if (((groundAngle > 270 && groundAngle < 315) || (groundAngle > 45 && groundAngle < 90)) && Mathf.Abs(groundVel) < 3)
			{
				inputLock = 30;
			}
			// Flat-ground friction is 4x deceleration (6x under 3); elsewhere 1x.
			float friction = deceleration;
			if (quadrant == QUADRANT_FLOOR)
			{
				friction *= (Mathf.Abs(groundVel) <= 3) ? 6 : 4;
			}
			if (groundVel > 0)
			{
				groundVel = Mathf.Max(0, groundVel - friction * FPStage.deltaTime);
			}
			else
			{
				groundVel = Mathf.Min(0, groundVel + friction * FPStage.deltaTime);
			}
		}

		// On ceilings and upside-down walls, falling under 0.75 speed detaches the player.
		if (groundAngle <= 270 && groundAngle >= 90 && Mathf.Abs(groundVel) < 0.75f)
		{
			velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
			velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
			groundAngle = 0;
			onGround = false;
		}
	}

	public void ApplyAirForces()
	{
		float top = topSpeed * speedMultiplier;

		// Lose Horizontal Control near the top of a jump
		if (velocity.y < 6 && velocity.y > 0 && Mathf.Abs(velocity.x) > 3)
		{
			velocity.x -= (velocity.x - (velocity.x * 0.96875f)) * FPStage.deltaTime;
		}

		if (input.left)
		{
			if (velocity.x > -top)
			{
				velocity.x -= airAceleration * FPStage.deltaTime;
				if (velocity.x > -3) velocity.x -= airAceleration * 2 * FPStage.deltaTime;
			}
			direction = FPDirection.FACING_LEFT;
		}
		if (input.right)
		{
			if (velocity.x < top)
			{
				velocity.x += airAceleration * FPStage.deltaTime;
				if (velocity.x < 3) velocity.x += airAceleration * 2 * FPStage.deltaTime;
			}
			direction = FPDirection.FACING_RIGHT;
		}
	}

	public void ApplyGravityForce()
	{
		velocity.y += gravityStrength * FPStage.deltaTime;
		if (velocity.y < -24)
		{
			velocity.y = -24;
		}
		quadrant = QUADRANT_FLOOR;
		RotatePlayerUpright();
	}

	void ApplyWaterForces()
	{
		// Water slows the fall to at most 4.
		if (velocity.y < -4)
		{
			velocity.y = Mathf.Min(-4, velocity.y + 0.5f * FPStage.deltaTime);
		}
		velocity.y -= gravityStrength * 0.5f * FPStage.deltaTime;
	}

	public void RotatePlayerUpright()
	{
		if (angle < 180)
		{
			angle = Mathf.Max(0, angle - 6 * FPStage.deltaTime);
		}
		else
		{
			angle = Mathf.Min(360, angle + 6 * FPStage.deltaTime);
		}
	}

	// Ground movement plus terrain; returns false when the player left the ground.
	bool MoveOnGround()
	{
		ApplyGroundForces();
		Process360Movement();
		angle = groundAngle;
		if (!onGround)
		{
			state = State_InAir;
			return false;
		}
		return true;
	}

	// Air movement plus terrain; returns true when the player landed.
	bool MoveInAir()
	{
		ApplyAirForces();
		ApplyGravityForce();
		if (inWater)
		{
			ApplyWaterForces();
		}
		Process360Movement();
		return onGround;
	}

	void Land()
	{
		jumpAbilityFlag = false;
		jumpReleaseFlag = false;
		boostCount = 0;
		fallDamage = false;
		state = State_Ground;
	}
	#endregion

	#region Player States
	public void State_Ground()
	{
		if (!MoveOnGround())
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			return;
		}
		if (quadrant == QUADRANT_FLOOR)
		{
			lastGround = position;
		}

		// Pushing against a wall
		if (colliderWall != null && ((input.right && direction == FPDirection.FACING_RIGHT) || (input.left && direction == FPDirection.FACING_LEFT)))
		{
			pushTimer += FPStage.deltaTime;
			if (pushTimer >= 2) SetPlayerAnimation("Pushing");
		}
		else
		{
			if (pushTimer > 0) pushTimer = 0;
			ApplyGroundAnimation();
		}

		if (input.jumpPress)
		{
			Action_Jump();
		}
		else if (input.specialPress && Action_Special())
		{
			// The character's special move has begun.
		}
		else if (input.attackPress)
		{
			Action_Attack();
		}
		else if (input.guardPress)
		{
			Action_Guard();
		}
		else if (input.down && !input.up && characterID == FPCharacterID.CAROL && Mathf.Abs(groundVel) >= 1)
		{
			// Carol rolls when ducking on the run.
			genericTimer = 0;
			SetPlayerAnimation("Rolling");
			CarolSpin spin = Spawn<CarolSpin>(CarolSpin.classID, -100, -100);
			if (spin != null)
			{
				spin.parentObject = this;
			}
			state = State_Carol_Roll;
		}
		else if (input.down && !input.up && Mathf.Abs(groundVel) < 1)
		{
			groundVel = 0;
			state = State_Crouching;
			SetPlayerAnimation("Crouching");
		}
		else if (input.up && !input.down && groundVel == 0)
		{
			state = State_LookUp;
			SetPlayerAnimation("LookUp");
		}
	}

	public void State_InAir()
	{
		// Releasing jump while rising caps the upward speed (variable jump height).
		if (!input.jumpHold && jumpReleaseFlag)
		{
			jumpReleaseFlag = false;
			if (velocity.y > jumpRelease)
			{
				velocity.y = jumpRelease;
			}
		}
		if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Idle")
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
		}

		if (MoveInAir())
		{
			Land();
			return;
		}

		if (input.specialPress && Action_Special())
		{
			// The character's special move has begun.
		}
		else if (input.jumpPress && characterID == FPCharacterID.LILAC && !jumpAbilityFlag)
		{
			// Dragon Cyclone: once per jump, starting with at least 5 upward speed.
			velocity.y = Mathf.Max(velocity.y, 5);
			jumpAbilityFlag = true;
			genericTimer = 0;
			state = State_Lilac_Cyclone;
		}
		else if (input.attackPress)
		{
			Action_Attack();
		}
		else if (input.guardPress)
		{
			Action_Guard();
		}
		else if (characterID == FPCharacterID.CAROL && colliderWall != null && velocity.y < jumpRelease
			&& ((input.left && direction == FPDirection.FACING_LEFT) || (input.right && direction == FPDirection.FACING_RIGHT)))
		{
			velocity = Vector2.zero;
			state = State_Carol_Wall;
		}
	}

	public void State_Crouching()
	{
		input.left = false;
		input.right = false;
		if (!MoveOnGround())
		{
			return;
		}
		if (currentAnimation != "Sit" && currentAnimation != "Sit_Loop") SetPlayerAnimation("Crouching");
		if (!input.down)
		{
			state = State_Ground;
		}
		else if (input.jumpPress)
		{
			Action_Jump();
		}
		else if (input.attackPress && characterID == FPCharacterID.MILLA && millaCubeEnergy <= 0)
		{
			genericTimer = 0;
			SetPlayerAnimation("Dig");
			state = State_Milla_Dig;
		}
		else if (input.guardPress)
		{
			Action_Guard();
		}
	}

	public void State_LookUp()
	{
		input.left = false;
		input.right = false;
		if (!MoveOnGround())
		{
			return;
		}
		SetPlayerAnimation("LookUp");
		if (!input.up)
		{
			state = State_Ground;
		}
		else if (input.jumpPress)
		{
			Action_Jump();
		}
		else if (input.attackPress)
		{
			Action_Attack();
		}
	}

	public void State_Guard()
	{
		if (onGround)
		{
			// A standing guard discards horizontal input.
			input.left = false;
			input.right = false;
			MoveOnGround();
		}
		else if (MoveInAir())
		{
			jumpAbilityFlag = false;
		}
		genericTimer += FPStage.deltaTime;
		// Lilac's second Guard press is the Blink Dash.
		if (characterID == FPCharacterID.LILAC && input.guardPress && genericTimer > 1)
		{
			Action_Blink();
		}
		else if (genericTimer >= 20 && (!input.guardHold || genericTimer >= 40))
		{
			if (onGround)
			{
				state = State_Ground;
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
	}

	// Generic physical attack: hbAttack is out in front for 16 frames.
	void State_Attack()
	{
		if (onGround)
		{
			if (!MoveOnGround())
			{
				state = State_Attack;
			}
		}
		else
		{
			MoveInAir();
		}

		genericTimer += FPStage.deltaTime;
		SetAttackBox(genericTimer < 16);
		if (genericTimer >= 20)
		{
			SetAttackBox(false);
			if (onGround)
			{
				Land();
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
	}

	public void State_Hurt()
	{
		genericTimer += FPStage.deltaTime;
		if (onGround)
		{
			if (MoveOnGround() && genericTimer >= 20)
			{
				state = State_Ground;
			}
		}
		else if (MoveInAir())
		{
			Land();
		}
		else if (genericTimer >= 40)
		{
			SetPlayerAnimation("Jumping", 1f, 0.5f);
			state = State_InAir;
		}
	}

	public void State_KO()
	{
		input.left = false;
		input.right = false;
		hbAttack.enabled = false;

		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
		}
		else
		{
			// Gravity is applied twice, so a knocked-out player falls at double strength.
			ApplyAirForces();
			ApplyGravityForce();
			ApplyGravityForce();
		}
		Process360Movement();

		// genericTimer drives the KO: below 0 the fall, 1-10 on the ground, 10 the bounce, 20 and
		// above waiting for revival (recoveryTimer counts; FPHudMaster reloads at 150).
		if (genericTimer <= 0)
		{
			// The KO launch plays in slow motion (quarter speed) until the timer reaches -1.
			if (genericTimer < -1)
			{
				genericTimer += FPStage.deltaTime;
				FPStage.SetGameSpeed(0.25f);
			}
			else
			{
				FPStage.SetGameSpeed(1);
			}
			if (!onGround)
			{
				SetPlayerAnimation("KO_Fall", 1, 0.5f);
			}
			else
			{
				genericTimer = 1;
				FPStage.SetGameSpeed(1);
				SetPlayerAnimation("KO_Ground", 1, 0.5f);
			}
		}
		else if (genericTimer < 10)
		{
			genericTimer += FPStage.deltaTime;
		}
		else if (genericTimer < 20)
		{
			genericTimer = 20;
			onGround = false;
			velocity.y = 6;
			velocity.x = hurtKnockbackX;
			SetPlayerAnimation("KO_Bounce", 1, 0.5f);
		}
		else
		{
			if (onGround)
			{
				SetPlayerAnimation("KO_Ground", 1, 0.5f);
			}
			if (genericTimer < 250)
			{
				genericTimer += FPStage.deltaTime;
				recoveryTimer += FPStage.deltaTime;
			}

			// Revival costs a stock.
			bool canRevive = lives > 0 && !IsPowerupActive(FPPowerup.NO_REVIVALS) && recoveryTimer < 150;
			if (canRevive)
			{
				buttonPromptAction = "Revive";
				buttonPromptTimer = 0;
				if (input.jumpPress)
				{
					Action_Revive();
				}
			}
		}
	}

	public void State_KO_Recover()
	{
		input.left = false;
		input.right = false;
		invincibilityTime = Mathf.Max(invincibilityTime, 60);
		if (onGround)
		{
			MoveOnGround();
		}
		else
		{
			MoveInAir();
		}
		SetPlayerAnimation("KO_Recover");
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= 40)
		{
			if (onGround)
			{
				Land();
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
	}

	public void State_CrushKO()
	{
		input = new FPPlayerInput();
		hbAttack.enabled = false;
		velocity = Vector2.zero;
		groundVel = 0;
		health = Mathf.Min(health, 0);
		SetPlayerAnimation("KO_Ground", 1, 0.5f);
		if (genericTimer < 250)
		{
			genericTimer = Mathf.Max(genericTimer, 0) + FPStage.deltaTime;
			recoveryTimer += FPStage.deltaTime;
		}
	}

	public void State_Victory()
	{
		input.left = false;
		input.right = false;
		hbAttack.enabled = false;
		invincibilityTime = Mathf.Max(invincibilityTime, 30);
		if (onGround)
		{
			angle = 0;
			direction = FPDirection.FACING_RIGHT;
			groundVel = 0;
			SetPlayerAnimation("Victory");
			Process360Movement();
		}
		else
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			MoveInAir();
		}
	}

	public void State_Defeat()
	{
		input = new FPPlayerInput();
		hbAttack.enabled = false;
		if (onGround)
		{
			ApplyGroundForces();
			angle = groundAngle;
			SetPlayerAnimation("KO_Ground", 1, 0.5f);
		}
		else
		{
			ApplyGravityForce();
			SetPlayerAnimation("KO_Fall", 1, 0.5f);
		}
		Process360Movement();
	}

	// Held by a gimmick (doors, exits, NPC talk, wires): the gimmick moves the player.
	public void State_Ball()
	{
		hbAttack.enabled = false;
	}

	public void State_Ball_Inert()
	{
		hbAttack.enabled = false;
	}

	public void State_Ball_Physics()
	{
		ApplyGravityForce();
		Process360Movement();
		if (onGround)
		{
			Land();
		}
	}

	public void State_Ball_Vulnerable()
	{
		State_Ball_Physics();
	}

	public void State_GrindRail()
	{
		// Only slope gravity acts while grinding.
		groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
		Process360Movement();
		angle = groundAngle;
		SetPlayerAnimation("GrindRail");
		if (!onGround || input.jumpPress)
		{
			audioChannel[CHANNEL_LOOP].Stop();
			onGrindRail = false;
			if (input.jumpPress && onGround)
			{
				Action_Jump();
			}
			else
			{
				state = State_InAir;
			}
		}
	}

	public void State_Hanging()
	{
		if (targetGimmick == null)
		{
			state = State_InAir;
			return;
		}
		SetPlayerAnimation("Hanging");
		velocity = Vector2.zero;
		if (input.left && !hangingLeftEdge)
		{
			gimmickOffset.x -= 2 * FPStage.deltaTime;
			direction = FPDirection.FACING_LEFT;
			hangingRightEdge = false;
		}
		else if (input.right && !hangingRightEdge)
		{
			gimmickOffset.x += 2 * FPStage.deltaTime;
			direction = FPDirection.FACING_RIGHT;
			hangingLeftEdge = false;
		}
		position = targetGimmick.position + gimmickOffset;

		if (input.jumpPress)
		{
			targetGimmick = null;
			barTimer = 10;
			if (input.down)
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
			else
			{
				Action_Jump();
			}
		}
	}

	public void State_LadderClimb()
	{
		velocity.y = input.up ? 3 : (input.down ? -3 : 0);
		velocity.x = (allowLadderXMovement && (input.left ^ input.right)) ? (input.left ? -3 : 3) : 0;
		onGround = false;
		Process360Movement();
		if (input.jumpPress)
		{
			targetGimmick = null;
			barTimer = 10;
			Action_Jump();
		}
		else if (onGround)
		{
			targetGimmick = null;
			Land();
		}
	}

	public void State_LadderTop()
	{
		SetPlayerAnimation("ClimbingUp");
		genericTimer += FPStage.deltaTime;
		velocity = new Vector2(0, 2);
		Process360Movement();
		if (genericTimer >= 10 || onGround)
		{
			velocity.y = 0;
			state = onGround ? new FPObjectState(State_Ground) : State_InAir;
		}
	}

	#endregion

	#region Character Moves
	// Each character's own moves, as the rivals do them in PlayerBossLilac/Carol/Milla/Neera: the
	// Special button is the energy move, Attack and Guard have character variants.
	const float CAROL_WARP_TIME = 25f;
	const float CAROL_WARP_MIN_VELOCITY = 4f;
	const float CAROL_WARP_MAX_VELOCITY = 16f;
	float storedVelocity;
	bool warpToBike;

	// Spawns a pooled object when the stage holds its pool, else returns null.
	T Spawn<T>(int id, float x, float y) where T : FPBaseObject
	{
		return FPStage.ConfirmClassWithPoolTypeID(typeof(T), id) ? (T)FPStage.CreateStageObject(id, x, y) : null;
	}

	// Attack box around the whole body (boosts, spins, rolls).
	void SetBodyAttackBox(bool enabled)
	{
		hbAttack.left = -32;
		hbAttack.right = 32;
		hbAttack.top = 32;
		hbAttack.bottom = -32;
		hbAttack.enabled = enabled;
	}

	void SetAttackStats(float power, float hitstun, float enemyInvTime, float knockbackX, float knockbackY, int sfx)
	{
		attackPower = power * GetAttackModifier();
		attackHitstun = hitstun;
		attackEnemyInvTime = enemyInvTime;
		attackKnockback.x = (direction == FPDirection.FACING_LEFT) ? -knockbackX : knockbackX;
		attackKnockback.y = knockbackY;
		attackSfx = sfx;
	}

	// Back to plain movement once a move is over.
	void EndMove()
	{
		hbAttack.enabled = false;
		genericTimer = 0;
		if (onGround)
		{
			state = State_Ground;
		}
		else
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	// The Special button; false when the character has nothing to do with it now.
	bool Action_Special()
	{
		switch (characterID)
		{
			case FPCharacterID.LILAC:
				// In the air one boost until landing (boostCount is cleared by landing and gadgets).
				if (energy < 100f || (!onGround && boostCount > 0))
				{
					return false;
				}
				Action_DragonBoost();
				return true;
			case FPCharacterID.CAROL:
				if (canWarp)
				{
					return Action_Carol_JumpDiscWarp(carolJumpDisc, false);
				}
				if (energy < 100f || carolJumpDisc != null)
				{
					return false;
				}
				Action_Carol_JumpDiscThrow(false);
				return true;
			case FPCharacterID.BIKECAROL:
				if (energy < 100f || carolJumpDisc != null)
				{
					return false;
				}
				Action_Carol_BikeThrow();
				return true;
			case FPCharacterID.MILLA:
				Action_MillaShieldSpawn(false);
				state = State_Milla_Shield;
				return true;
			case FPCharacterID.NEERA:
				if (energy < 100f)
				{
					return false;
				}
				// Down lays the Spike Trap, otherwise the Ice Lasso freeze is thrown ahead.
				specialAttackDirection = input.down ? -90 : 0;
				genericTimer = 0;
				SetPlayerAnimation(onGround ? "Freeze" : "AirFreeze");
				state = State_Neera_Freeze;
				return true;
		}
		return false;
	}

	// Lilac ---------------------------------------------------------------
	void Action_DragonBoost()
	{
		genericTimer = 0;
		specialAttackDirection = 2;
		if (!onGround)
		{
			boostCount++;
		}
		SetPlayerAnimation("Rolling");
		// The flame follows Lilac while she charges (Rolling at full energy) and boosts.
		BoostFlame flame = Spawn<BoostFlame>(BoostFlame.classID, -100, -100);
		if (flame != null)
		{
			flame.parentObject = this;
			flame.spriteRenderer.sprite = flame.defaultSprite;
		}
		state = State_Lilac_DragonBoostPt1;
	}

	public void State_Lilac_DragonBoostPt1()
	{
		invincibilityTime = Mathf.Max(invincibilityTime, 15);
		if (onGround)
		{
			ApplyGroundForces();
			angle = 0;
		}
		else
		{
			// In the air the charge brakes both axes toward zero.
			velocity.x = (velocity.x > 0) ? Mathf.Max(0, velocity.x - 0.125f * FPStage.deltaTime) : Mathf.Min(0, velocity.x + 0.125f * FPStage.deltaTime);
			velocity.y = (velocity.y > 0) ? Mathf.Max(0, velocity.y - 0.125f * FPStage.deltaTime) : Mathf.Min(0, velocity.y + 0.125f * FPStage.deltaTime);
			if (input.left)
			{
				direction = FPDirection.FACING_LEFT;
			}
			else if (input.right)
			{
				direction = FPDirection.FACING_RIGHT;
			}
		}

		// Up picks a diagonal rise (0), down a diagonal dive (1), left or right a flat dash (2).
		if (genericTimer < 30)
		{
			genericTimer += FPStage.deltaTime;
			if (input.up)
			{
				specialAttackDirection = 0;
			}
			else if (input.down)
			{
				specialAttackDirection = 1;
			}
			else if (input.left || input.right)
			{
				specialAttackDirection = 2;
			}
			SetPlayerAnimation("Rolling");
			if (Mathf.Repeat(genericTimer, 4) < 1)
			{
				Spawn<Sparkle>(Sparkle.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
			}
			Process360Movement();
			return;
		}

		float dirX = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		switch (specialAttackDirection)
		{
			case 0:
				velocity = new Vector2(12 * dirX, 12);
				onGround = false;
				break;
			case 1:
				velocity = new Vector2(12 * dirX, -12);
				onGround = false;
				break;
			default:
				if (onGround)
				{
					// A faster ground speed is kept.
					groundVel = (dirX < 0) ? Mathf.Min(-18, groundVel) : Mathf.Max(18, groundVel);
				}
				else
				{
					velocity = new Vector2(18 * dirX, 0);
				}
				break;
		}
		// Two fireballs ride the boost on opposite phases of their wave and fly on once it ends.
		for (int i = 0; i < 2; i++)
		{
			BoostFireball fireball = Spawn<BoostFireball>(BoostFireball.classID, position.x, position.y);
			if (fireball != null)
			{
				fireball.parentObject = this;
				fireball.faction = faction;
				fireball.direction = direction;
				fireball.waveOffset = i * 180;
			}
		}
		genericTimer = 0;
		SetPlayerAnimation("Dragonboost");
		state = State_Lilac_DragonBoostPt2;
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);
		Process360Movement();
	}

	public void State_Lilac_DragonBoostPt2()
	{
		invincibilityTime = Mathf.Max(invincibilityTime, 15);
		// Special again detonates the boost.
		if (input.specialPress)
		{
			Action_BoostBreaker(false);
			return;
		}
		if (genericTimer >= 34)
		{
			angle = 0;
			EndMove();
			SetPlayerAnimation("Jumping", 0.25f, 0.25f);
			return;
		}

		// Only unstunned time advances the boost and drains energy (3.4 a frame empties the bar).
		if (hitStun <= 0)
		{
			SetPlayerAnimation("Dragonboost");
			energy = Mathf.Max(0, energy - 3.4f * FPStage.deltaTime);
			genericTimer += FPStage.deltaTime;
		}
		if (onGround)
		{
			// At least 15 ground speed; a wall turns the boost around.
			if (direction == FPDirection.FACING_LEFT && groundVel > -15)
			{
				groundVel = -15;
			}
			else if (direction == FPDirection.FACING_RIGHT && groundVel < 15)
			{
				groundVel = 15;
			}
			if (colliderWall != null && onGroundLastFrame)
			{
				groundVel = -prevGroundVel;
				direction ^= FPDirection.FACING_RIGHT;
			}
			velocity.y = 0;
			angle = groundAngle;
		}
		else
		{
			// Walls and ceilings bounce the boost; the body turns along the flight.
			if (colliderWall != null)
			{
				velocity.x = -prevVelocity.x;
				direction ^= FPDirection.FACING_RIGHT;
			}
			else if (colliderRoof != null)
			{
				velocity.x = prevVelocity.x;
				velocity.y = -prevVelocity.y;
			}
			if (velocity.x != 0)
			{
				angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + ((direction == FPDirection.FACING_RIGHT) ? 0 : 180);
				angle = Mathf.Repeat(angle + 360, 360);
			}
		}
		if (hitStun <= 0 && Mathf.Repeat(genericTimer, 2) < 1)
		{
			BoostFlameTrail trail = Spawn<BoostFlameTrail>(BoostFlameTrail.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
			if (trail != null)
			{
				float back = (direction == FPDirection.FACING_LEFT) ? 9 : -9;
				trail.velocity.x = velocity.x + Mathf.Cos(Mathf.Deg2Rad * angle) * back;
				trail.velocity.y = velocity.y + Mathf.Sin(Mathf.Deg2Rad * angle) * back;
				trail.angle = angle;
			}
		}
		SetAttackStats(5, 4, 6, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_HEAVY);
		SetBodyAttackBox(true);
		Process360Movement();
	}

	public void State_Lilac_Cyclone()
	{
		ApplyAirForces();
		RotatePlayerUpright();
		// Lighter gravity; holding up glides down at 3 at most.
		velocity.y = Mathf.Max(-24, velocity.y + (gravityStrength + 0.225f) * FPStage.deltaTime);
		quadrant = QUADRANT_FLOOR;
		if (input.up && velocity.y < -3)
		{
			velocity.y = -3;
		}
		if (Mathf.Repeat(genericTimer, 8) < 1)
		{
			Spawn<Sparkle>(Sparkle.classID, position.x + UnityEngine.Random.Range(-32f, 32f), position.y + UnityEngine.Random.Range(-24f, 24f));
		}
		genericTimer += FPStage.deltaTime;
		SetPlayerAnimation("Cyclone");
		SetAttackStats(2, 3, 6, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 1.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_LIGHT);
		SetBodyAttackBox(true);
		Process360Movement();
		if (onGround)
		{
			hbAttack.enabled = false;
			Land();
		}
		else if (genericTimer >= 80)
		{
			EndMove();
		}
	}

	void Action_Divekick()
	{
		// The kick adds 2 sideways speed (at least 3) and 5 downward.
		velocity.x = (direction == FPDirection.FACING_LEFT) ? Mathf.Min(velocity.x - 2, -3) : Mathf.Max(velocity.x + 2, 3);
		velocity.y = Mathf.Min(velocity.y, 0) - 5;
		genericTimer = 0;
		SetPlayerAnimation("Divekick");
		state = State_Lilac_DivekickPt2;
	}

	public void State_Lilac_DivekickPt2()
	{
		SetAttackStats(2, 4, 6, 0, prevVelocity.y, FPAudio.SFX_HIT_MEDIUM);
		attackKnockback.x = prevVelocity.x * 0.5f;
		SetAttackBox(true);
		hbAttack.bottom = -40;
		if (MoveInAir())
		{
			hbAttack.enabled = false;
			Land();
		}
	}

	void Action_Blink()
	{
		genericTimer = 0;
		guardTime = 30;
		float burst = (direction == FPDirection.FACING_LEFT) ? -32 : 32;
		if (onGround)
		{
			groundVel += burst;
		}
		else
		{
			velocity.x += burst;
		}
		superArmor = true;
		SetPlayerAnimation("Blink");
		state = State_Lilac_Blink;
	}

	public void State_Lilac_Blink()
	{
		genericTimer += FPStage.deltaTime;
		superArmor = true;
		// Four frames of flat travel, or until a wall.
		if (genericTimer >= 4 || colliderWall != null)
		{
			Action_StopBlink();
			EndMove();
			return;
		}
		velocity.y = 0;
		SetAttackStats(8, 0, 10, Mathf.Max(Mathf.Abs(prevVelocity.x * 0.375f), 4.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_MEDIUM);
		SetBodyAttackBox(true);
		Process360Movement();
	}

	// Carol ---------------------------------------------------------------
	void Action_Carol_JumpDiscThrow(bool bike)
	{
		CarolJumpDisc disc = Spawn<CarolJumpDisc>(CarolJumpDisc.classID, position.x, position.y);
		if (disc == null)
		{
			return;
		}
		carolJumpDisc = disc;
		disc.parentObject = this;
		disc.faction = faction;
		disc.longSpecials = IsPowerupActive(FPPowerup.LONG_SPECIALS);
		specialAttackDirection = 0;
		// Level throw at travelSpeed plus Carol's own speed; in the air her fall is not added.
		float ownX = onGround ? groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad) : velocity.x;
		float dirX = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		disc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * disc.travelSpeed * dirX + ownX;
		disc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * disc.travelSpeed;
		energy = 0;
		if (bike)
		{
			// Carol goes on foot and keeps the thrown motorcycle as her item.
			disc.animator.Play("Bike");
			Action_Carol_SetRider(FPCharacterID.CAROL, FPResources.ANIMATOR_CAROL);
		}
		SetPlayerAnimation(onGround ? "Throw" : "AirThrow");
	}

	// The Bike Throw sends the motorcycle itself as the disc.
	public void Action_Carol_BikeThrow()
	{
		Action_Carol_JumpDiscThrow(true);
	}

	bool Action_Carol_JumpDiscWarp(CarolJumpDisc disc, bool toBike)
	{
		if (disc == null || disc.parentObject != this || disc.parentIsWarping || disc.parentHasWarpedSuccessfully)
		{
			return false;
		}
		disc.state = disc.State_Hang;
		disc.genericTimer = disc.hangTime;
		disc.parentIsWarping = true;
		warpToBike = toBike;
		SetPlayerAnimation("Rolling");
		CarolSpin spin = Spawn<CarolSpin>(CarolSpin.classID, -100, -100);
		if (spin != null)
		{
			spin.parentObject = this;
		}
		genericTimer = CAROL_WARP_TIME;
		storedVelocity = Mathf.Abs(onGround ? groundVel : velocity.x);
		velocity = Vector2.zero;
		groundVel = 0;
		state = State_Carol_JumpDiscWarp;
		return true;
	}

	public void State_Carol_JumpDiscWarp()
	{
		onGround = false;
		invincibilityTime = Mathf.Max(2, invincibilityTime);
		SetAttackStats(2, 3, 6, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 6), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_DEEP);
		SetBodyAttackBox(true);
		if (genericTimer > 0)
		{
			if (carolJumpDisc == null)
			{
				genericTimer = 0;
			}
			else if (hitStun <= 0)
			{
				Vector2 toDisc = carolJumpDisc.position - position;
				// Moving away from the disc means it was passed: the warp ends.
				if (Vector2.Dot(velocity, toDisc) < -1.0e-3f)
				{
					genericTimer = 0;
				}
				else
				{
					// Speed ramps up to cover the distance in the time left, within 4..16.
					float speed = velocity.magnitude;
					float expected = (toDisc.magnitude / genericTimer) * CAROL_WARP_TIME;
					float decay = 1f - ((carolJumpDisc.maxDistanceFromParent - expected) / carolJumpDisc.maxDistanceFromParent);
					speed = Mathf.Max(speed, Mathf.Clamp(expected / (CAROL_WARP_TIME * decay), CAROL_WARP_MIN_VELOCITY, CAROL_WARP_MAX_VELOCITY));
					velocity = toDisc.normalized * speed;
					if (speed * FPStage.deltaTime >= toDisc.magnitude)
					{
						genericTimer = 0;
					}
					else
					{
						genericTimer -= FPStage.deltaTime;
					}
				}
			}
			Process360Movement();
			return;
		}

		Spawn<WhiteBurst>(WhiteBurst.classID, position.x, position.y)?.SetParentObject(this);
		for (int i = 0; i < 4; i++)
		{
			Spark spark = Spawn<Spark>(Spark.classID, position.x, position.y);
			if (spark != null)
			{
				spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
				spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
				spark.SetAngle();
			}
		}
		// Out of the warp at least 10 along the flight, with a hop.
		float warpDirection = (velocity != Vector2.zero) ? Mathf.Atan2(velocity.y, velocity.x) : ((direction == FPDirection.FACING_LEFT) ? Mathf.PI : 0);
		velocity.x = Mathf.Cos(warpDirection) * Mathf.Max(storedVelocity, 10);
		velocity.y = Mathf.Sin(warpDirection) * 2 + 5;
		storedVelocity = 0;
		if (carolJumpDisc != null)
		{
			carolJumpDisc.parentHasWarpedSuccessfully = true;
			carolJumpDisc.parentIsWarping = false;
			JumpDiscWarpImpact impact = Spawn<JumpDiscWarpImpact>(JumpDiscWarpImpact.classID, position.x, position.y);
			if (impact != null)
			{
				impact.parentPlayer = this;
				impact.faction = faction;
				impact.attackKnockback = velocity * 0.5f;
			}
			hitStun = 10;
			invincibilityTime = Mathf.Max(invincibilityTime, 50);
			flashTime = Mathf.Max(flashTime, 50);
			// A target still standing pops Carol up into the air.
			FPBaseEnemy target = carolJumpDisc.targetEnemy as FPBaseEnemy;
			if (target != null && target.health > 0)
			{
				velocity.y = 8;
			}
			if (warpToBike)
			{
				// Warping to the thrown motorcycle puts Carol back on it, still spinning in the air.
				carolJumpDisc.parentObject = null;
				FPStage.DestroyStageObject(carolJumpDisc);
				carolJumpDisc = null;
				Action_Carol_AddBike();
			}
		}
		hbAttack.enabled = false;
		SetPlayerAnimation(warpToBike ? "Rolling" : "Jumping", 0, 0);
		warpToBike = false;
		canWarp = false;
		state = State_InAir;
	}

	public void State_Carol_Roll()
	{
		// The roll keeps its momentum: only slope and friction act on it.
		input.left = false;
		input.right = false;
		if (!MoveOnGround())
		{
			return;
		}
		SetPlayerAnimation("Rolling");
		SetAnimatorSpeed(Mathf.Abs(groundVel) * 0.15f);
		SetAttackStats(2, 3, 6, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 6), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_DEEP);
		SetBodyAttackBox(true);
		if (input.jumpPress)
		{
			Action_Jump();
		}
		else if (input.attackPress)
		{
			Action_Attack();
		}
		else if (Mathf.Abs(groundVel) < 1)
		{
			EndMove();
		}
	}

	public void State_Carol_Wall()
	{
		// Carol clings to the wall she jumped at and slides down it slowly.
		SetPlayerAnimation("WallCling");
		velocity.x = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		velocity.y = Mathf.Max(-2, velocity.y + gravityStrength * FPStage.deltaTime);
		Process360Movement();
		if (onGround)
		{
			Land();
		}
		else if (input.jumpPress)
		{
			// Wall jump away from the wall.
			direction ^= FPDirection.FACING_RIGHT;
			velocity.x = (direction == FPDirection.FACING_LEFT) ? -6 : 6;
			velocity.y = jumpStrength;
			jumpReleaseFlag = true;
			jumpAbilityFlag = false;
			SetPlayerAnimation("Jumping");
			Action_PlaySfx(sfxJump, CHANNEL_SFX);
			state = State_InAir;
		}
		else if (colliderWall == null)
		{
			state = State_InAir;
		}
	}

	// Who rides: BIKECAROL plays with the motorcycle's animations, CAROL with her own.
	void Action_Carol_SetRider(FPCharacterID id, int animatorID)
	{
		characterID = id;
		if (animator != null && FPResources.animator[animatorID] != null)
		{
			animator.runtimeAnimatorController = FPResources.animator[animatorID];
		}
		currentAnimation = string.Empty;
	}

	public void Action_Carol_AddBike()
	{
		// The fuel puts Carol on the motorcycle, which she keeps as her special item.
		hasSpecialItem = true;
		Action_Carol_SetRider(FPCharacterID.BIKECAROL, FPResources.ANIMATOR_BIKECAROL);
		if (onGround)
		{
			state = State_Ground;
		}
		else
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	// Milla ---------------------------------------------------------------
	void Action_MillaShieldSpawn(bool super)
	{
		Action_MillaAim();
		genericTimer = 0;
		MillaShield shield = Spawn<MillaShield>(MillaShield.classID, -100, -100);
		if (shield == null)
		{
			return;
		}
		shield.parentObject = this;
		shield.faction = faction;
		shield.superShield = super;
		shield.attackPower = super ? 10 : 2;
		shield.attackEnemyInvTime = super ? 20 : 5;
		shield.animator.Play(super ? "SuperShield" : "Spawn", -1, 0);
	}

	// The shield's aim (degrees from forward) follows the held directions.
	void Action_MillaAim()
	{
		bool sideways = input.left || input.right;
		if (input.up && !input.down)
		{
			specialAttackDirection = sideways ? 45 : 90;
		}
		else if (input.down && !input.up)
		{
			specialAttackDirection = (sideways || onGround) ? -45 : -90;
		}
		else
		{
			specialAttackDirection = 0;
		}
		if (input.left)
		{
			direction = FPDirection.FACING_LEFT;
		}
		else if (input.right)
		{
			direction = FPDirection.FACING_RIGHT;
		}
	}

	public void State_Milla_Shield()
	{
		Action_MillaAim();
		MoveDuringMove(State_Milla_Shield);
		SetPlayerAnimation(onGround ? "Shield" : "AirShield");
		// Letting go of Special fires the shield.
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= 2 && !input.specialHold)
		{
			genericTimer = 0;
			state = State_Milla_ShieldRelease;
		}
	}

	public void State_Milla_ShieldRelease()
	{
		MoveDuringMove(State_Milla_ShieldRelease);
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 15)
		{
			EndMove();
		}
	}

	public void State_Milla_Attack()
	{
		MoveDuringMove(State_Milla_Attack, false);
		genericTimer += FPStage.deltaTime;
		if (onGround)
		{
			SetAttackStats(4, 4, 5, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_MEDIUM);
			SetAttackBox(genericTimer < 16);
		}
		else
		{
			SetAttackStats(2, 2, 2, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_DEEP);
			SetBodyAttackBox(genericTimer < 16);
		}
		if (genericTimer >= 20)
		{
			EndMove();
		}
	}

	public void State_Milla_Dig()
	{
		// Digging from a crouch: the box sweeps the ground just ahead.
		input.left = false;
		input.right = false;
		if (!MoveOnGround())
		{
			hbAttack.enabled = false;
			return;
		}
		genericTimer += FPStage.deltaTime;
		SetAttackStats(4, 4, 5, 4.5f, 0, FPAudio.SFX_HIT_MEDIUM);
		SetAttackBox(genericTimer < 16);
		hbAttack.top = -8;
		hbAttack.bottom = -40;
		if (genericTimer >= 20)
		{
			hbAttack.enabled = false;
			genericTimer = 0;
			state = input.down ? new FPObjectState(State_Crouching) : State_Ground;
		}
	}

	// A guarded hit gives Milla a cube and full cube energy.
	void Action_MillaCubeSpawn()
	{
		millaCubeEnergy = 100f;
		if (!cubeSpawned)
		{
			MillaMasterCube cube = Spawn<MillaMasterCube>(MillaMasterCube.classID, position.x, position.y);
			if (cube != null)
			{
				cube.parentObject = this;
				cubeSpawned = true;
			}
		}
	}

	// Neera ---------------------------------------------------------------
	public void State_Neera_AttackNeutral()
	{
		bool left = input.left;
		bool right = input.right;
		MoveDuringMove(state);
		genericTimer += FPStage.deltaTime;
		SetAttackStats(4, 4, 5, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_MEDIUM);
		SetAttackBox(genericTimer < 12);
		// Attack again chains: with a direction the Spear Drive, without the Sniper Drive.
		if (genericTimer >= 6 && input.attackPress)
		{
			genericTimer = 0;
			if (left || right)
			{
				direction = left ? FPDirection.FACING_LEFT : FPDirection.FACING_RIGHT;
				Action_ForwardDash(6);
				SetPlayerAnimation(onGround ? "AttackForward" : "AirAttackForward");
				state = State_Neera_AttackForward;
			}
			else
			{
				SetPlayerAnimation(onGround ? "AttackNeutral2" : "AirAttackNeutral_Loop");
				Action_NeeraProjectile();
				state = State_Neera_AttackNeutralPt2;
			}
		}
		else if (genericTimer >= 20)
		{
			EndMove();
		}
	}

	public void State_Neera_AttackForward()
	{
		MoveDuringMove(state);
		genericTimer += FPStage.deltaTime;
		SetAttackStats(6, 4, 5, Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 7), prevVelocity.y * 0.5f, FPAudio.SFX_HIT_MEDIUM);
		SetAttackBox(genericTimer < 16);
		if (genericTimer >= 24)
		{
			EndMove();
		}
	}

	public void State_Neera_AttackNeutralPt2()
	{
		MoveDuringMove(state);
		genericTimer += FPStage.deltaTime;
		if (genericTimer >= 20)
		{
			EndMove();
		}
	}

	public void State_Neera_Freeze()
	{
		MoveDuringMove(state);
		genericTimer += FPStage.deltaTime;
		// The throw leaves at frame 8 of the move.
		if (genericTimer >= 8 && energy >= 100f)
		{
			if (specialAttackDirection < 0)
			{
				Action_NeeraSlam();
			}
			else
			{
				Action_NeeraFreeze();
			}
		}
		if (genericTimer >= 30)
		{
			EndMove();
		}
	}

	// Moving during a move: still on the ground (unless free), drifting in the air; the move's state stays.
	void MoveDuringMove(FPObjectState move, bool standStill = true)
	{
		if (onGround)
		{
			if (standStill)
			{
				input.left = false;
				input.right = false;
			}
			MoveOnGround();
		}
		else if (MoveInAir())
		{
			Land();
		}
		state = move;
	}

	void Action_ForwardDash(float dashSpeed)
	{
		float dash = (direction == FPDirection.FACING_LEFT) ? -dashSpeed : dashSpeed;
		if (onGround)
		{
			groundVel += dash;
		}
		else
		{
			velocity.x += dash;
		}
	}

	void Action_NeeraProjectile()
	{
		float dirX = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		ProjectileBasic projectile = Spawn<ProjectileBasic>(ProjectileBasic.classID, position.x + dirX * Mathf.Cos(Mathf.Deg2Rad * angle) * 32, position.y + dirX * Mathf.Sin(Mathf.Deg2Rad * angle) * 32 + 8);
		if (projectile == null)
		{
			return;
		}
		projectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 20 * dirX;
		projectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 20 * dirX;
		projectile.direction = direction;
		projectile.angle = angle;
		projectile.explodeType = FPExplodeType.WHITEBURST;
		projectile.sfxExplode = null;
		projectile.parentObject = this;
		projectile.faction = faction;
	}

	void Action_NeeraFreeze()
	{
		float dirX = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		float cos = Mathf.Cos(Mathf.Deg2Rad * angle);
		float sin = Mathf.Sin(Mathf.Deg2Rad * angle);
		NeeraFreeze freeze = Spawn<NeeraFreeze>(NeeraFreeze.classID, position.x + dirX * cos * 32 + sin * 8, position.y + cos * 8 + dirX * sin * 32);
		if (freeze != null)
		{
			// The orb flies at 8 ahead plus half of Neera's forward speed.
			freeze.velocity.x = cos * 8 * dirX + ((dirX < 0) ? Mathf.Min(0, velocity.x * 0.5f) : Mathf.Max(0, velocity.x * 0.5f));
			freeze.velocity.y = sin * 8 * dirX;
			freeze.direction = direction;
			freeze.angle = angle;
			freeze.gravityStrength = 0;
			freeze.explodeTimer = IsPowerupActive(FPPowerup.LONG_SPECIALS) ? 240 : 120;
			freeze.parentObject = this;
			freeze.faction = faction;
		}
		energy = 0;
	}

	void Action_NeeraSlam()
	{
		// Four ice shards fan out ahead; each leaves an ice wall where it breaks.
		float dirX = (direction == FPDirection.FACING_LEFT) ? -1 : 1;
		for (int i = 0; i < 4; i++)
		{
			ProjectileBasic shard = Spawn<ProjectileBasic>(ProjectileBasic.classID, position.x + dirX * 40, position.y - 12);
			if (shard == null)
			{
				break;
			}
			shard.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 15 + 25)) * (8 - i * 2) * dirX;
			shard.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 15 + 25)) * (9 + i % 2 * 3) - (onGround ? 0 : 3);
			shard.direction = direction;
			shard.explodeType = FPExplodeType.ICEWALL;
			shard.parentObject = this;
			shard.faction = faction;
			shard.longSpecials = IsPowerupActive(FPPowerup.LONG_SPECIALS);
			shard.timeBeforeCollisions = 8;
		}
		energy = 0;
	}
	#endregion

	#region Actions
	public void Action_Jump()
	{
		// Each jump potion adds 4%.
		float strength = jumpStrength * (1 + potions[FPSaveManager.POTION_JUMP_UP] * 0.04f);
		// From the ground the jump leaves along the ground normal; off rails, ladders and bars it
		// only sets the upward speed.
		if (onGround)
		{
			velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad) - strength * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
			velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad) + strength * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		}
		else
		{
			velocity.y = Mathf.Max(velocity.y, strength);
		}
		onGround = false;
		groundAngle = 0;
		jumpReleaseFlag = true;
		jumpAbilityFlag = false;
		genericTimer = 0;
		SetPlayerAnimation("Jumping");
		Action_PlaySfx(sfxJump, CHANNEL_SFX);
		state = State_InAir;
	}

	public void Action_SoftJump()
	{
		// A small hop off soft terrain that keeps horizontal speed.
		velocity.y = Mathf.Max(velocity.y, jumpStrength * 0.5f);
		onGround = false;
		jumpReleaseFlag = true;
		SetPlayerAnimation("Jumping");
		state = State_InAir;
	}

	void Action_Attack()
	{
		switch (characterID)
		{
			case FPCharacterID.LILAC:
				if (!onGround && input.down && !input.up)
				{
					Action_Divekick();
					return;
				}
				break;
			case FPCharacterID.MILLA:
				genericTimer = 0;
				SetPlayerAnimation(onGround ? "Attack" : "AirAttack");
				// With cube energy the attack is the Super Burst of the shield.
				if (millaCubeEnergy > 0)
				{
					Action_MillaShieldSpawn(true);
				}
				state = State_Milla_Attack;
				return;
			case FPCharacterID.NEERA:
				genericTimer = 0;
				SetPlayerAnimation(onGround ? "AttackNeutral" : "AirAttackNeutral");
				state = State_Neera_AttackNeutral;
				return;
		}
		genericTimer = 0;
		attackPower = 2 * GetAttackModifier();
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = (direction == FPDirection.FACING_LEFT) ? -4.5f : 4.5f;
		attackKnockback.y = 0;
		attackSfx = FPAudio.SFX_HIT_MEDIUM;
		SetPlayerAnimation(onGround ? "AttackNeutral" : "AirAttack");
		SetAttackBox(true);
		state = State_Attack;
	}

	void SetAttackBox(bool enabled)
	{
		hbAttack.left = (direction == FPDirection.FACING_RIGHT) ? 0 : -40;
		hbAttack.right = (direction == FPDirection.FACING_RIGHT) ? 40 : 0;
		hbAttack.top = 16;
		hbAttack.bottom = -24;
		hbAttack.enabled = enabled;
	}

	void Action_Guard()
	{
		// Carol calls back the thrown motorcycle: she warps to it and rides on.
		if (characterID == FPCharacterID.CAROL && canWarp && hasSpecialItem && Action_Carol_JumpDiscWarp(carolJumpDisc, true))
		{
			return;
		}
		genericTimer = 0;
		guardTime = 30;
		state = State_Guard;
		SetPlayerAnimation(onGround ? "Guard" : "GuardAir");
		FPSaveManager.guardlessRun = false;
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(GuardFlash), GuardFlash.classID))
		{
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
		}
		// Shadow Guard: a shadow clone slides out beside the player and copies its attacks.
		if (IsPowerupActive(FPPowerup.SHADOW_GUARD))
		{
			PlayerShadow shadow = Spawn<PlayerShadow>(PlayerShadow.classID, position.x, position.y);
			if (shadow != null)
			{
				shadow.parentObject = this;
				shadow.faction = faction;
			}
		}
	}

	public void Action_Crush()
	{
		if (state == State_CrushKO || state == State_KO || state == State_Victory)
		{
			return;
		}
		health = Mathf.Min(health, -1);
		Action_StopSound();
		Action_PlayVoice(vaKO);
		Action_PlaySfx(sfxKO, CHANNEL_SFX);
		FPSaveManager.perfectRun = false;
		FPSaveManager.KOs++;
		targetGimmick = null;
		genericTimer = 0;
		recoveryTimer = 0;
		healthDamage = 0;
		state = State_CrushKO;
	}

	public void Action_HitSpark(FPBaseObject source)
	{
		if (source == null || !FPStage.ConfirmClassWithPoolTypeID(typeof(HitSpark), HitSpark.classID))
		{
			return;
		}
		// The spark appears between the player and what hit it.
		FPStage.CreateStageObject(HitSpark.classID, (position.x + source.position.x) * 0.5f, (position.y + source.position.y) * 0.5f);
	}

	void Action_PlaySfx(AudioClip clip, int channel)
	{
		if (clip == null || audioChannel == null)
		{
			return;
		}
		audioChannel[channel].pitch = 1;
		audioChannel[channel].PlayOneShot(clip);
	}

	public void Action_PlayVoice(AudioClip clip)
	{
		// Voices are suppressed while a dialog line plays.
		if (isTalking || clip == null || audioChannel == null)
		{
			return;
		}
		audioChannel[CHANNEL_VOICE].Stop();
		audioChannel[CHANNEL_VOICE].PlayOneShot(clip);
	}

	void Action_PlayVoiceArray(AudioClip[] clips)
	{
		if (clips != null && clips.Length > 0)
		{
			Action_PlayVoice(clips[UnityEngine.Random.Range(0, clips.Length)]);
		}
	}

	public void Action_StopSound()
	{
		if (audioChannel != null)
		{
			audioChannel[CHANNEL_ATTACKSFX].Stop();
		}
	}

	public void Action_SetWaterFlag(FPBaseObject water, bool value)
	{
		bool wasInWater = inWater;
		targetWaterSurface = water;
		inWater = water != null;
		if (inWater && !wasInWater)
		{
			// Entering water halves the speed.
			velocity *= 0.5f;
			groundVel *= 0.5f;
		}
		else if (!inWater && wasInWater)
		{
			oxygenLevel = 1f;
			// Leaving with jump held pops the player out.
			if (value && input.jumpHold && !onGround && velocity.y > 0)
			{
				velocity.y = Mathf.Max(velocity.y, jumpStrength);
			}
		}
	}

	public void Action_ShieldHurt()
	{
		shieldHealth = Mathf.Max(0, shieldHealth - 1);
		healthDamage = 0;
		hurtKnockbackX = 0;
		hurtKnockbackY = 0;
		invincibilityTime = Mathf.Max(invincibilityTime, 60);
		flashTime = Mathf.Max(flashTime, 10);
		Action_PlaySfx(sfxShieldHit, CHANNEL_SFX);
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ShieldHit), ShieldHit.classID))
		{
			ShieldHit shieldHit = (ShieldHit)FPStage.CreateStageObject(ShieldHit.classID, position.x, position.y);
			shieldHit.SetParentObject(this);
			shieldHit.remainingDuration = 15;
		}
	}

	public void Action_SpeedShoes(float multiplier)
	{
		// Lasts as long as powerupTimer, which the caller sets.
		speedMultiplier = multiplier;
	}

	public void Action_BoostBreaker(bool a)
	{
		// The boost bursts: half the energy is kept, the flight slows and pops upward.
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BoostExplosion), BoostExplosion.classID))
		{
			BoostExplosion boostExplosion = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, position.x, position.y);
			boostExplosion.attackKnockback = attackKnockback * 0.5f;
			boostExplosion.attackEnemyInvTime = attackEnemyInvTime;
			boostExplosion.parentObject = this;
			boostExplosion.faction = faction;
		}
		for (int i = 0; i < 4; i++)
		{
			Spark spark = Spawn<Spark>(Spark.classID, position.x, position.y);
			if (spark != null)
			{
				spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (90 * i + 45)) * 20;
				spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (90 * i + 45)) * 20;
				spark.SetAngle();
			}
		}
		if (onGround)
		{
			velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
			velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		}
		genericTimer = 0;
		onGround = false;
		angle = 0;
		energy *= 0.5f;
		hbAttack.enabled = false;
		velocity.x *= 0.5f;
		velocity.y = (velocity.y <= 0) ? velocity.y * 0.25f + 8 : velocity.y - 4;
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);
		SetPlayerAnimation("Jumping", 0.5f, 0.5f);
		state = State_InAir;
	}

	public void Action_StopBlink()
	{
		// Removes the blink burst of 32 while speed is still above 8, then scales by 0.75.
		if (onGround)
		{
			if (direction == FPDirection.FACING_LEFT && groundVel < -8) groundVel += 32;
			else if (direction == FPDirection.FACING_RIGHT && groundVel > 8) groundVel -= 32;
			groundVel *= 0.75f;
		}
		else
		{
			if (direction == FPDirection.FACING_LEFT && velocity.x < -8) velocity.x += 32;
			else if (direction == FPDirection.FACING_RIGHT && velocity.x > 8) velocity.x -= 32;
			velocity.x *= 0.75f;
		}
		superArmor = false;
	}

	public void Action_MillaMultiCube()
	{
		// Each fuel adds a cube stacked above the ones Milla has; the bottom one holds the energy.
		int cubes = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(MillaMasterCube.classID, ref obj))
		{
			if (((MillaMasterCube)obj).parentObject == this)
			{
				cubes++;
			}
		}
		MillaMasterCube cube = Spawn<MillaMasterCube>(MillaMasterCube.classID, position.x, position.y);
		if (cube != null)
		{
			cube.parentObject = this;
			cube.cubeSpawnID = cubes;
			cubeSpawned = true;
		}
		if (cubes == 0)
		{
			millaCubeEnergy = 100f;
		}
	}

	void Action_TakeDamage()
	{
		if (state == State_KO || state == State_CrushKO || state == State_KO_Recover || state == State_Victory || state == State_Defeat || invincibilityTime > 0)
		{
			healthDamage = 0;
		}
		// A guard in its first 15 frames blocks the hit, unless No Guarding is equipped.
		else if (guardTime > 15 && !IsPowerupActive(FPPowerup.NO_GUARDING))
		{
			healthDamage = 0;
			Action_PlaySfx(sfxShieldBlock, CHANNEL_SFX);
			if (characterID == FPCharacterID.MILLA)
			{
				Action_MillaCubeSpawn();
			}
		}
		else if (shieldHealth > 0)
		{
			Action_ShieldHurt();
		}
		else
		{
			Action_Hurt();
		}
		healthDamage = 0;
		damageType = -1;
	}

	void Action_Hurt()
	{
		float damage = healthDamage;
		if (IsPowerupActive(FPPowerup.DOUBLE_DAMAGE))
		{
			damage *= 2;
		}
		health -= damage;
		if (IsPowerupActive(FPPowerup.ONE_HIT_KO))
		{
			health = -1;
		}
		FPSaveManager.perfectRun = false;
		targetGimmick = null;

		if (health < 0)
		{
			Action_KO();
			return;
		}

		invincibilityTime = 60;
		genericTimer = 0;
		if (!superArmor)
		{
			// Knockback pointing the way the player faces plays Hit1; otherwise Hit2.
			if ((direction == FPDirection.FACING_LEFT && hurtKnockbackX < 0) || (direction == FPDirection.FACING_RIGHT && hurtKnockbackX > 0))
			{
				SetPlayerAnimation("Hit1");
			}
			else
			{
				SetPlayerAnimation("Hit2");
			}
			float knockX = (hurtKnockbackX != 0) ? hurtKnockbackX : ((direction == FPDirection.FACING_LEFT) ? 3f : -3f);
			velocity.x = knockX;
			velocity.y = Mathf.Max(hurtKnockbackY, 4.5f);
			onGround = false;
			state = State_Hurt;
		}
		hurtKnockbackY = 0;
		Action_PlaySfx(sfxHurt, CHANNEL_SFX);
		Action_PlayVoiceArray(vaHit);
	}

	void Action_KO()
	{
		if (state == State_KO || state == State_CrushKO)
		{
			return;
		}
		health = 0;
		Action_StopSound();
		Action_PlaySfx(sfxKO, CHANNEL_SFX);
		Action_PlayVoice(vaKO);
		FPSaveManager.KOs++;
		audioChannel[CHANNEL_LOOP].Stop();

		// The KO launch keeps 75% of the horizontal speed plus the knockback, at least 3.
		velocity.x = (velocity.x * 0.75f) + hurtKnockbackX;
		if (velocity.x < 3 && velocity.x > -3)
		{
			velocity.x = (hurtKnockbackX > 0) ? 3 : -3;
		}
		velocity.y = 8;
		onGround = false;
		genericTimer = -20;
		recoveryTimer = 0;
		invincibilityTime = 200;
		hitStun = 0;
		targetGimmick = null;
		hbAttack.enabled = false;
		state = State_KO;
	}

	void Action_Revive()
	{
		lives--;
		// Revive health as FPHudMaster shows it: half a petal, more with the potion or assist.
		float heartAmount = 0.5f;
		if (potions[FPSaveManager.POTION_STRONG_REVIVALS] > 0)
		{
			heartAmount = 0.5f + potions[FPSaveManager.POTION_STRONG_REVIVALS] * 0.5f;
		}
		else if (IsPowerupActive(FPPowerup.STRONG_REVIVALS) || FPSaveManager.assistRevive == 1)
		{
			heartAmount = 4f;
		}
		health = Mathf.Min(heartAmount, healthMax);
		buttonPromptAction = string.Empty;
		recoveryTimer = 0;
		genericTimer = 0;
		Action_PlayVoiceArray(vaRevive);
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(GuardFlash), GuardFlash.classID))
		{
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
		}
		state = State_KO_Recover;
	}
	#endregion

	#region Queries
	public float GetAttackModifier()
	{
		// Each attack-up potion adds 4%; the Payback Ring doubles the power once no stocks are left,
		// as Double Damage doubles the damage taken.
		float modifier = 1f + potions[FPSaveManager.POTION_ATTACK_UP] * 0.04f;
		if (IsPowerupActive(FPPowerup.PAYBACK_RING) && lives == 0)
		{
			modifier *= 2;
		}
		return modifier;
	}

	public bool IsPowerupActive(FPPowerup p)
	{
		return powerups != null && Array.IndexOf(powerups, p) >= 0;
	}

	public void ReceiveHitEnemyFeedback(FPBaseEnemy enemy, FPBaseObject source = null)
	{
		// A physical air attack bounces the player a little off the enemy.
		if (source == null && !onGround && state == State_Attack)
		{
			velocity.y = Mathf.Max(velocity.y, 4f);
		}
		// Each regeneration potion absorbs 10% of the damage a physical attack inflicted.
		if (source == null && potions[FPSaveManager.POTION_REGENERATION] > 0)
		{
			health = Mathf.Min(healthMax, health + damageInflicted * potions[FPSaveManager.POTION_REGENERATION] * 0.1f);
		}
		damageInflicted = 0;
	}
	#endregion
}
