using UnityEngine;

public class LineCutter : FPBaseEnemy {

	#region Variable Declarations (Public)
	//The object's player detection zone
	[Header("LineCutter Settings")]
	public Vector2 detectionRange;
	public Vector2 detectionOffset;

	//Classic-style sprites
	//0 - Normal
	//1 - Attack
	public Sprite[] bladeSprites;

	//LineCutter's Path Movement Settings
	[Header("Path Movement")]
	public float[] targetAngle;
	public float timeBeforeAngleChange;
	public float duration;
	private int currentTargetAngle;
	private float angleChangeTimer;
	private float startRotation;

	//References to each of this object's child sprites
	[Header("Child Objects")]
	public FPChildSprite faceSprite;
	public FPChildSprite[] tailSprites;

	//Origin of this object's position when the path began, along with their respective axial offset from the origin.
	private Vector2 origin;
	private Vector2 offset;
	//Container of positions of each tail sprite
	private Vector2[] tailSpritePos;
	//Container of angles of each tail sprite
	private float[] tailSpriteAngle;
	//Which tail sprite should begin moving first
	private int currentTailSprite;
	//Timer for each tail sprite to begin moving in a trail
	private float tailSpriteTimer;

	//SFX
	[Header("Sfx Settings")]
	public AudioClip sfxAppear;
	public AudioClip sfxSpin;
	public AudioClip sfxBlock;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	//Debris Sprites
	[Header("Debris Sprites")]
	public Sprite digSprite;
	public Sprite[] debrisSprites = new Sprite[4];
	#endregion

	#region Variable Declarations (Private)
	//Timer that counts down while the white flash overlay is shown.
	private float flashTime;
	private bool flashing;
	private float genericTimer;
	private float digTimer;
	#endregion

	#region Variable Declarations (Hidden)
	//Indexing variables, determined by FPStage.RegisterObjectType()
	public static int classID = -1;

	//The hitbox used for attacking
	[HideInInspector]
	public FPHitBox hbAttack;

	//Renderer used to swap the blade sprites
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	#endregion


	#region Preview Methods
	//Displays the object's detection range relative to its position, visible only through the editor
	private void OnDrawGizmosSelected() {
		//Set the defualt starting point and ending point for each of the drawn rays comprising the gizmo
		Vector3 _start;
		_start.z = 0;
		Vector3 _end;
		_end.z = 0;

		//Draw the weakpoint's outline if it is visible.
		if (hbWeakpoint.visible == true) {
			//Set the color of the hitbox's outline
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1);

			//Draw the hitbox's outlines
			_start.x = transform.position.x + hbWeakpoint.left;
			_end.x = transform.position.x + hbWeakpoint.right;
			_start.y = transform.position.y + hbWeakpoint.top;
			_end.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(_start, _end);

			_start.x = transform.position.x + hbWeakpoint.left;
			_end.x = transform.position.x + hbWeakpoint.right;
			_start.y = transform.position.y + hbWeakpoint.bottom;
			_end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(_start, _end);

			_start.x = transform.position.x + hbWeakpoint.left;
			_end.x = transform.position.x + hbWeakpoint.left;
			_start.y = transform.position.y + hbWeakpoint.top;
			_end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(_start, _end);

			_start.x = transform.position.x + hbWeakpoint.right;
			_end.x = transform.position.x + hbWeakpoint.right;
			_start.y = transform.position.y + hbWeakpoint.top;
			_end.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(_start, _end);
		}

		//Set the color of the detection zone
		Gizmos.color = new Color(1, 1, 1, 1);
		
		//Create a Vector3 to represent a square
		Vector3 boxCenter;
		boxCenter.z = 0;
		Vector3 boxSize;
		boxSize.z = 1;

		//Set the square's size to be twice as big as the detection range to make it so that the square is centered around the object
		//Set the square's position to the Y and X axis of this object's position, with its specified offset
		boxSize.y = detectionRange.y * 2;
		boxSize.x = detectionRange.x * 2;
		boxCenter.y = transform.position.y + detectionOffset.y;
		boxCenter.x = transform.position.x + detectionOffset.x;

		//Draw the detection zone
		Gizmos.DrawWireCube(boxCenter, boxSize);
	}
	#endregion


	#region Dynamic Methods
	private void Start() {
		//Set the object's attacking hitbox to its default hitbox
		hbAttack = hbBlock;

		//Remember the object's starting rotation so it can be restored later
		startRotation = angle;

		//Containers for various sprites in its tail
		tailSpritePos = new Vector2[tailSprites.Length];
		tailSpriteAngle = new float[tailSprites.Length];

		//Instantiate our Classic sprites and key the FPChildSprite to the object
		faceSprite = Instantiate(faceSprite);
		faceSprite.parentObject = this;

		//Get each tail sprite individually, Z offset them also
		for (int i = 0; i < tailSprites.Length; ++i) {
			tailSprites[i] = Instantiate(tailSprites[i]);
			tailSprites[i].parentObject = this;
			// Each segment sits 0.01 deeper than the one before it, so the segments layer in a
			// fixed order.
			tailSprites[i].zOffset = i * 0.01f;
		}

		//Set the object start state to its default state
		state = State_Default;

		//Get the object's sprite renderer
		spriteRenderer = GetComponent<SpriteRenderer>();

		//Object as well as Enemy's default Start() method
		base.Start();
		// Registration comes after base.Start(). classID is static and shared by every LineCutter.
		classID = FPStage.RegisterObjectType(this, GetType(), 0);
		objectID = classID;
	}

	//Resets the static variables in the object in order to avoid errors upon closing our game.
	public override void ResetStaticVars() {
		//Object as well as Enemy's default ResetStaticVars() method.
		base.ResetStaticVars();
		classID = -1;
	}

	private void Update() {
		//If the object is invincible, tick down the timer.
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}

		//Update any active State method outlined in the object
		if (FPStage.objectsRegistered == true && state != null) {
			state();
		}

		//Flip the x-scale to match the direction the object faces.
		if (direction == FPDirection.FACING_LEFT) {
			scale.x = -1;
		} else {
			scale.x = 1;
		}
	}

	//Handles the interactions between the object and colliding hitboxes.
	private void InteractWithObjects() {

		/*
		 * Handle hits that are blocked or ignored, getting hit, or our object getting frozen.
		 */
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
				break;
			case BLOCKED:
				FPAudio.PlaySfx(sfxBlock);
				break;
			case KILLED:
				//Switch the blade to show it being grey (in case it wasn't already)
				spriteRenderer.sprite = bladeSprites[0];

				//Detach the tail sprites from the object, giving them a slight bounce
				for (int i = 0; i < tailSprites.Length; ++i) {
					if (tailSprites[i] != null) {
						// Each segment's world position is rebuilt from its parent plus its stored
						// offsets before it is unparented, so it stays where it was drawn.
						Vector3 spritePosition = tailSprites[i].transform.parent.position;
						tailSprites[i].detachFromParent = true;
						tailSprites[i].parentObject = null;
						tailSprites[i].transform.parent = null;
						tailSprites[i].transform.position = spritePosition + new Vector3(tailSprites[i].xOffset, tailSprites[i].yOffset, tailSprites[i].zOffset);
						tailSprites[i].transform.rotation = Quaternion.Euler(0, 0, tailSprites[i].angle);
						tailSprites[i].velocity.x = velocity.x * 0.5f + Random.Range(-2f, 2f);
						tailSprites[i].velocity.y = velocity.y * 0.5f + Random.Range(-2f, 2f);
						// Nulling the slot stops any later hit from detaching the same segment
						// twice. Any code that runs after this point indexing tailSprites would
						// see null.
						tailSprites[i] = null;
					}
				}

				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				// This keeps the enemy updating while it falls off-screen, so the death state can
				// reach the ground and explode.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;
			case FROZEN:
				// Health is forced to 1 so that the next hit on the ice block counts as a kill
				// through DamageCheck.
				health = 1;
				hbBlock.enabled = false;
				hbAttack.enabled = false;
				state = State_Frozen;
				break;
		}
	}

	//Updates the white flash overlay for the object. Each object has their own.
	private void ShaderUpdate() {
		//Only update the flashing while the object still exists.
		if (this != null) {

			//If the timer is above 0, start flashing the object, else, stop flashing it
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null) {
				flashTime -= FPStage.deltaTime;

				//Begin overlaying the object with our flash material if flashing hasn't been triggered
				if (flashing == false) {
					// material[1] is treated as the flash overlay and material[0] as the default.
					// Both the body and the face are swapped together.
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					faceSprite.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			} else if (flashing == true && GetComponentInParent<Renderer>() != null) {
				//If the flash timer ended (or got interrupted), set the overlay back to the default material
				GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				faceSprite.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}

		}
	}
	#endregion


	#region State Methods
	//
	//Default State
	//
	private void State_Default() {
		//Check if there is any cooldown timer before checking for any nearest player-type objects.
		if (genericTimer > 0) {
			genericTimer -= FPStage.deltaTime;
		} else {
			// The 10000 search limit is wide. The real gate is the detection box below.
			FPPlayer _target = FPStage.FindNearestPlayer(this, 10000);

			//Check if there are any player-type objects within this object's detection range and its offset for options.
			if (_target != null && _target.position.x > position.x + detectionOffset.x - detectionRange.x && _target.position.x < position.x + detectionOffset.x + detectionRange.x && _target.position.y > position.y + detectionOffset.y - detectionRange.y && _target.position.y < position.y + detectionOffset.y + detectionRange.y) {
				//Reset the generic timer
				genericTimer = 0;

				//Set its origin for path settings
				origin = position;

				//Set the target angle to start at the first target angle
				currentTargetAngle = 1;

				//Set current tail sprite to 0, for indexing
				currentTailSprite = 0;

				//Set the object to be always active (this overrides its activation mode) while it attacks in a pattern.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;

				//Set the object's state to emerge
				state = State_Appear;

				//Play the emerge SFX
				FPAudio.PlaySfx(sfxAppear);
			}
		}

		//Update this object's shader
		ShaderUpdate();
	}


	//
	//Appear
	//
	//The object rises from the ground in an initially criss-crossed pattern, or an emergence pattern
	//
	private void State_Appear() {
		//The rate at which the object travels along its path and its timers advance
		float _moveSpeed = 6.0f;

		//The rate at which the object turns toward its target angle
		const float _rotationSpeed = 5.0f;

		//Turn the current angle toward the target angle
		if (angle > targetAngle[currentTargetAngle]) {
			// Max/Min clamp the turn so it never overshoots the target. At 5 per time unit, a 90
			// degree change takes 18 units.
			angle = Mathf.Max(angle - _rotationSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		} else if (angle < targetAngle[currentTargetAngle]) {
			angle = Mathf.Min(angle + _rotationSpeed * FPStage.deltaTime, targetAngle[currentTargetAngle]);
		}

		//Change our angles if the time has passed and the currentTargetAngle is lower than our max angles in our target angle index.
		angleChangeTimer += FPStage.deltaTime * _moveSpeed;
		// The index stops at the last entry, so the object keeps turning toward the final angle
		// once the list runs out. targetAngle needs at least 2 entries, because the path starts at
		// index 1.
		if (angleChangeTimer >= timeBeforeAngleChange && currentTargetAngle < targetAngle.Length - 1) {
			angleChangeTimer -= timeBeforeAngleChange;
			++currentTargetAngle;
		}
		
		//Set the object's position to our base position and our newly set offset position.
		position = new Vector2(origin.x + offset.x, origin.y + offset.y);
		offset += new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * _moveSpeed * FPStage.deltaTime, Mathf.Sin(angle * Mathf.Deg2Rad) * _moveSpeed * FPStage.deltaTime);

		//Progress the tail sprite trails if the tail sprite timer goes above our distance set, and the current tail array size is lower than its max array size.
		tailSpriteTimer += FPStage.deltaTime * _moveSpeed;
		// Every 26 units of path travel, one more tail segment records the head's current position
		// and angle. The last segment is never filled on the way out, so with 4 tail sprites only
		// indices 0 to 2 get a stored position.
		if (tailSpriteTimer >= 26 && currentTailSprite < tailSprites.Length - 1) {
			tailSpriteTimer -= 26;
			tailSpritePos[currentTailSprite] = position;
			tailSpriteAngle[currentTailSprite] = angle;
			++currentTailSprite;
		}

		//Go through each tail sprite and position their offsets relative to the parent object. Tail sprites without a stored position are skipped.
		for (int i = 0; i < tailSprites.Length; ++i) {
			// A stored x of 0 means that slot has not been filled yet. A genuine path point at x
			// <= 0 would also be skipped, so this relies on the enemy sitting at positive x.
			if (tailSpritePos[i].x > 0) {
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].angle = tailSpriteAngle[i];
			}
		}

		//Spawn dig debris near its tip early in the emergence, whenever the dig timer exceeds its limit.
		digTimer += FPStage.deltaTime * _moveSpeed;
		// genericTimer grows by 6 each time unit here, so debris only spawns during roughly the
		// first 6.7 time units of emergence. digTimer > 5 gives about one piece per 0.83 time
		// units.
		if (genericTimer < 40 && digTimer > 5) {
			
			float _digAngle = targetAngle[0] + Random.Range(-30f, 30f);
			// Dig debris spawns 16 units out from the centre, along the first path angle plus or
			// minus 30 degrees. The cast requires Glass to be registered.
			Glass _debris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(_digAngle * Mathf.Deg2Rad) * 16, position.y + Mathf.Sin(_digAngle * Mathf.Deg2Rad) * 16);
			_debris.velocity.x = Mathf.Cos(_digAngle * Mathf.Deg2Rad) * Random.Range(4f, 8f);
			_debris.velocity.y = Mathf.Sin(_digAngle * Mathf.Deg2Rad) * Random.Range(4f, 8f);
			_debris.gravityStrength = -0.7f;
			_debris.debrisSprite = digSprite;
			digTimer = 0;

		}

		//Count up the generic timer, end the emerge state if it exceeds the duration
		genericTimer += FPStage.deltaTime * _moveSpeed;
		if (genericTimer >= duration) {
			//Reset the generic timer
			genericTimer = 0;

			//Start the spinning state and play its SFX
			state = State_Spin;
			FPAudio.PlaySfx(sfxSpin);
		}

		//Rotate the object to the angle necessary
		transform.rotation = Quaternion.Euler(0, 0, angle);

		//LineCutter interacts with its environment accordingly
		InteractWithObjects();

		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Spin
	//
	//The object rotates in a circle, and deals damage to the player if within this object's direct path so long as the player is not invincible
	//
	private void State_Spin() {
		//Count up the generic timer
		genericTimer += FPStage.deltaTime;

		//If the generic timer exceeds the time range
		if (genericTimer > 60) {

			//Switch the blade back to grey
			spriteRenderer.sprite = bladeSprites[0];

			//Rotate the object to the angle necessary
			transform.rotation = Quaternion.Euler(0, 0, angle);

			//Switch the blade to show it being grey
			spriteRenderer.sprite = bladeSprites[0];

			//Disable all hitboxes in case player is going through state. Stops the player from taking damage while retreating.
			hbBlock.enabled = false;
			hbAttack.enabled = false;

			//Finally, set its final state
			state = State_Delay;

			//Reset the timer back to 0
			genericTimer = 0;

			//Go back a target angle
			--currentTargetAngle;

		} else if (state == State_Spin && genericTimer > 5) {

			//Switch the blade to show it being red (in case it wasn't already)
			spriteRenderer.sprite = bladeSprites[1];
			hbAttack.enabled = true;

			//Rotate the object, spinning further as the timer counts up
			transform.rotation = Quaternion.Euler(0, 0, angle + genericTimer * -45);

		}

		//Damage any player touching the attacking hitbox
		FPBaseObject _object = null;
		// Damage is applied every frame of contact, not once per touch. This is why the per-frame
		// damage values are small.
		while (FPStage.ForEach(FPPlayer.classID, ref _object)) {
			FPPlayer player = (FPPlayer)_object;
			if (FPCollision.CheckOOBB(this, hbAttack, _object, player.hbTouch)) {
				if (player.invincibilityTime <= 0) {
					// A guarding player (guardTime above 15) still takes damage and knockback but
					// is spared the hit stun.
					if (player.guardTime <= 15) {
						player.hitStun = 4;
					}
					// Vector2.Angle returns an unsigned 0 to 180 angle. The vertical knockback
					// therefore does not depend on whether the player is above or below; it is
					// always the sine term times -5, plus 3.
					player.hurtKnockbackX = Mathf.Cos(Vector2.Angle(Vector2.right, player.position - position) * Mathf.Deg2Rad) * -5;
					player.hurtKnockbackY = Mathf.Sin(Vector2.Angle(Vector2.right, player.position - position) * Mathf.Deg2Rad) * -5 + 3;
					player.healthDamage += 0.2f;
					player.Action_HitSpark(this);
				} else {
					// A player who is already hurt can be hit again once their invincibility falls
					// to 54 or below. This resets the invincibility to 0 so the blade keeps
					// grinding at half damage.
					if (player.state == player.State_Hurt && player.invincibilityTime <= 54 && player.health > 0) {
						if (player.guardTime <= 15) {
							player.hitStun = 4;
						}
						player.hurtKnockbackX = Mathf.Cos(Vector2.Angle(Vector2.right, player.position - position) * Mathf.Deg2Rad) * -5;
						player.hurtKnockbackY = Mathf.Sin(Vector2.Angle(Vector2.right, player.position - position) * Mathf.Deg2Rad) * -5 + 3;
						player.healthDamage += 0.1f;
						player.invincibilityTime = 0;
						player.Action_HitSpark(this);
					}
				}
			}
		}

		//LineCutter interacts with its environment accordingly
		InteractWithObjects();

		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Delay
	//
	//Generic cooldown state for the player to catch the breath
	//
	private void State_Delay() {
		//Count up the generic timer
		genericTimer += FPStage.deltaTime;

		//If the generic timer exceeds the time range
		if (genericTimer > 20) {
			genericTimer = 0;
			state = State_Retreat;
		}

		//LineCutter interacts with its environment accordingly
		InteractWithObjects();

		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Retreat
	//
	//Move the object back to its original position, basically in reverse from State_Appear
	//
	private void State_Retreat() {
		//The rate at which the object travels back along its path and its timers advance
		float _moveSpeed = 12.0f;

		//The rate at which the object turns toward its target angle
		float _rotationSpeed = 10.0f;

		
		//Set the tail sprite stuff backwards back to (0, 0) with an initial sprite check, set the current sprite parameters.
		if (tailSpriteTimer <= 0 && currentTailSprite > 0) {
			// On the way back, the head snaps to the position of the most recently placed segment
			// and then clears that slot. This hides segments in reverse order of placement.
			--currentTailSprite;
			offset = new Vector2(tailSprites[currentTailSprite].transform.position.x - origin.x, tailSprites[currentTailSprite].transform.position.y - origin.y);
			tailSpriteTimer += 26;
			tailSpritePos[currentTailSprite] = new Vector2(0, 0);
			tailSpriteAngle[currentTailSprite] = 0;
			tailSprites[currentTailSprite].transform.rotation = Quaternion.Euler(0, 0, 0);
			tailSprites[currentTailSprite].xOffset = 0;
			tailSprites[currentTailSprite].yOffset = 0;
		}


		//Decrement the sprite timer.
		tailSpriteTimer -= FPStage.deltaTime * _moveSpeed;

		//Move the offset back along the path, visually placing the object along its path.
		offset -= new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * _moveSpeed, Mathf.Sin(angle * Mathf.Deg2Rad) * _moveSpeed);
		position = new Vector2(origin.x + offset.x, origin.y + offset.y);

		//Decrease the angle change timer, simulating the object moving backwards, seeking the previous direction in the array.
		if (angleChangeTimer <= 0 && currentTargetAngle > 0) {
			angleChangeTimer += timeBeforeAngleChange;
			--currentTargetAngle;
		}
		angleChangeTimer -= FPStage.deltaTime * _moveSpeed;

		//Turn the current angle toward the target angle
		if (angle > targetAngle[currentTargetAngle]) {
			angle = Mathf.Max(angle - _rotationSpeed, targetAngle[currentTargetAngle]);
		} else if (angle < targetAngle[currentTargetAngle]) {
			angle = Mathf.Min(angle + _rotationSpeed, targetAngle[currentTargetAngle]);
		}

		
		//Set tail sprite position and rotation parameters.
		for (int i = 0; i < tailSprites.Length; ++i) {
			if (tailSpritePos[i].x > 0) {
				tailSprites[i].xOffset = tailSpritePos[i].x - position.x;
				tailSprites[i].yOffset = tailSpritePos[i].y - position.y;
				tailSprites[i].angle = tailSpriteAngle[i];
			}
		}

		//Rotate the object to the angle necessary
		transform.rotation = Quaternion.Euler(0, 0, angle);

		//Count up the generic timer, end the retreat state if it exceeds the duration
		genericTimer += FPStage.deltaTime * _moveSpeed;
		// Both the path out and the path back end when genericTimer reaches the same duration.
		// Because the retreat advances at double rate (12 against 6), it uses half the frames.
		if (genericTimer >= duration) {
			//Reset all adjusting settings
			transform.rotation = Quaternion.Euler(0, 0, startRotation);
			angle = startRotation;
			// Starting the cooldown at 50 makes State_Default count down about 50 time units
			// before it looks for a player again. This stops an immediate re-trigger.
			genericTimer = 50;
			tailSpriteTimer = 0;
			angleChangeTimer = 0;
			position = origin;
			offset = new Vector2(0, 0);
			// This restores range-based activation, which was overridden to ALWAYS_ACTIVE for the
			// whole attack.
			activationMode = FPActivationMode.XY_RANGE;
			state = State_Default;
		}

		//LineCutter interacts with its environment accordingly
		InteractWithObjects();

		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Frozen
	//
	//The object is encased in ice
	//
	private void State_Frozen() {
		//If frozen is false and the freeze timer is above 0, freeze the object.
		if (frozen == false && freezeTimer > 0) {
			//Assign the back of the ice block to be behind all objects
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -3;

			//Assign the ice block itself in front of all objects
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			frozen = true;
		}

		//LineCutter interacts with its environment accordingly
		InteractWithObjects();
		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Death state
	//
	//Handles the death transitioning for the enemy
	//
	private void State_Death() {
		//Move the object accordingly, to make it seem as though the wheel is detached.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		//Spin the object in the air
		angle -= deathSpinSpeed * FPStage.deltaTime;
		transform.rotation = Quaternion.Euler(0, 0, angle);

		/*
		 * Handle getting hit again or our object getting frozen.
		 */
		switch (DamageCheck()) {
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			case FROZEN:
				health = 1;
				state = State_Frozen;
				break;
		}

		//Check its terrain collision below a radius value
		if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 24)) {

			//Scramble the array to randomize the debris positions
			for (int i = 0; i < debrisSprites.Length; ++i) {
				Sprite _tempSprite = debrisSprites[i];
				int _randomIndex = Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[_randomIndex];
				debrisSprites[_randomIndex] = _tempSprite;
			}

			//Create the debris via repeated method calls
			for (int i = 0; i < debrisSprites.Length; ++i) {
				Action_Debris(i);
			}

			//Destroy the face sprite
			Destroy(faceSprite.gameObject);

			//Create object debris and cleanup visuals, play the explode SFX
			FPStage.CreateStageObject(Shade.classID, position.x, position.y);
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			// DestroyStageObject runs before the explode sound plays. The sound is played through
			// FPAudio, so it does not depend on this object.
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}

		//Update ShaderUpdate
		ShaderUpdate();
	}


	//
	//Actions
	//
	//Generate and configure debris based on argument sent to the method
	//
	private void Action_Debris(int sprite) {
		Debris _debris;

		//Spawn a debris object and spread it out according to its index.
		_debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// The spread divides 16 evenly across the debris count, and each index gets the centre of
		// its slice. With 4 pieces, the base x is -6, -2, 2, 6 before random jitter.
		_debris.velocity.x = Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length);
		// Faster sideways pieces get less lift, which keeps the burst roughly rounded.
		_debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(_debris.velocity.x) * 0.75f;
		_debris.gravityStrength = -0.7f;
		_debris.debrisSprite = debrisSprites[sprite];
		_debris.playSound = true;
	}
	#endregion
}
