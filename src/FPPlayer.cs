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
		if (IsPowerupActive(FPPowerup.SPEED_UP) && quadrant == 0)
		{
			top += 1;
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
				if (quadrant == 0 && groundVel > skidThreshold)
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
				if (quadrant == 0 && groundVel > -3) groundVel -= acceleration * 8 * FPStage.deltaTime;
			}
		}
		if (input.right && groundVel < top)
		{
			if (groundVel < 0)
			{
				if (quadrant == 0 && groundVel < -skidThreshold)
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
				if (quadrant == 0 && groundVel < 3) groundVel += acceleration * 8 * FPStage.deltaTime;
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
			if (quadrant == 0)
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
		quadrant = 0;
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
		if (quadrant == 0)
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
		else if (input.attackPress)
		{
			Action_Attack();
		}
		else if (input.guardPress)
		{
			Action_Guard();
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

		if (input.attackPress)
		{
			Action_Attack();
		}
		else if (input.guardPress)
		{
			Action_Guard();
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
		if (genericTimer >= 20 && (!input.guardHold || genericTimer >= 40))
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
			if (genericTimer < -1)
			{
				genericTimer += FPStage.deltaTime;
			}
			if (!onGround)
			{
				SetPlayerAnimation("KO_Fall", 1, 0.5f);
			}
			else
			{
				genericTimer = 1;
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

	// The character-specific moves are not entered yet; they fall back to plain movement.
	void State_Fallback()
	{
		state = onGround ? new FPObjectState(State_Ground) : State_InAir;
		state();
	}

	public void State_Lilac_Blink() { State_Fallback(); }
	public void State_Lilac_Cyclone() { State_Fallback(); }
	public void State_Lilac_DivekickPt2() { State_Fallback(); }
	public void State_Lilac_DragonBoostPt1() { State_Fallback(); }
	public void State_Lilac_DragonBoostPt2() { State_Fallback(); }
	public void State_Carol_JumpDiscWarp() { State_Fallback(); }
	public void State_Carol_Roll() { State_Fallback(); }
	public void State_Carol_Wall() { State_Fallback(); }
	public void State_Milla_Attack() { State_Fallback(); }
	public void State_Milla_Dig() { State_Fallback(); }
	public void State_Milla_Shield() { State_Fallback(); }
	public void State_Milla_ShieldRelease() { State_Fallback(); }
	public void State_Neera_AttackForward() { State_Fallback(); }
	public void State_Neera_AttackNeutral() { State_Fallback(); }
	public void State_Neera_AttackNeutralPt2() { State_Fallback(); }
	public void State_Neera_Freeze() { State_Fallback(); }
	#endregion

	#region Actions
	public void Action_Jump()
	{
		float strength = jumpStrength;
		if (IsPowerupActive(FPPowerup.JUMP_UP))
		{
			strength += 1;
		}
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
		genericTimer = 0;
		attackPower = 2;
		attackHitstun = 4;
		attackEnemyInvTime = 5;
		attackKnockback.x = (direction == FPDirection.FACING_LEFT) ? -4.5f : 4.5f;
		attackKnockback.y = 0;
		attackSfx = 5;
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
		if (IsPowerupActive(FPPowerup.NO_GUARDING))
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
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BoostExplosion), BoostExplosion.classID))
		{
			BoostExplosion boostExplosion = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, position.x, position.y);
			boostExplosion.faction = faction;
		}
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

	public void Action_Carol_AddBike()
	{
		// Carol keeps the motorcycle as her special item (shown on the HUD).
		hasSpecialItem = true;
	}

	public void Action_MillaMultiCube()
	{
		millaCubeEnergy = 100f;
	}

	void Action_TakeDamage()
	{
		if (state == State_KO || state == State_CrushKO || state == State_KO_Recover || state == State_Victory || state == State_Defeat || invincibilityTime > 0)
		{
			healthDamage = 0;
		}
		// A guard in its first 15 frames blocks the hit.
		else if (guardTime > 15)
		{
			healthDamage = 0;
			Action_PlaySfx(sfxShieldBlock, CHANNEL_SFX);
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
		// Each attack-up potion adds 10%.
		return 1f + potions[FPSaveManager.POTION_ATTACK_UP] * 0.1f;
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
		// Regeneration potions drain a little life from every hit.
		if (source == null && potions[FPSaveManager.POTION_REGENERATION] > 0)
		{
			health = Mathf.Min(healthMax, health + potions[FPSaveManager.POTION_REGENERATION] * 0.05f);
		}
	}
	#endregion
}
