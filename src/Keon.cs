/*
 * An enemy that waits buried until a player steps into a rectangle around it, then rises out of
 * the ground, lands, and walks toward the nearest player, hopping whenever it runs into a wall.
 * Each frame, Update calls the current state delegate once FPStage.objectsRegistered is set. The
 * states run Default → Appear → Land → Walk, with Walk and Jump alternating, and damage can switch
 * to Death or Frozen. Walk, Jump and Land return to Default through CheckReset when respawnEnabled
 * is set and both the enemy and its spawn point are outside the camera's widened bounds. The spawn
 * values recorded in Start are what CheckReset restores.
 */
using UnityEngine;

public class Keon : FPBaseEnemy {
    /// <summary>
    /// Stays -1 until Start stores the registration result; ResetStaticVars puts it back to -1.
    /// </summary>
    public static int classID = -1;
	
	#region Variables
	// Start Vars
	private float genericTimer;
	/// <summary>
	/// The spawn position, direction, activation mode and angle saved in Start, which CheckReset
	/// copies back on respawn.
	/// </summary>
	private Vector2 start;
	private FPDirection startDirection;
	private FPActivationMode startActivationMode;
	private float startAngle;
	
    // Extra Vars
    private float flashTime;
    /// <summary>
    /// Tracks which material is applied, so the material is swapped only when the flash starts or
    /// ends.
    /// </summary>
    private bool flashing;
    private bool readyToReset;
	/// <summary>
	/// Flipped by Update as position.y crosses the water surface; while true, the falling code uses
	/// half gravity.
	/// </summary>
	private bool inWater;

    // Components
    [HideInInspector] public Animator animator;
    [HideInInspector] public SpriteRenderer spriteRenderer;
	
	// Settings
	[Header("Keon Settings")]
	public Vector2 detectRange;
	/// <summary>
	/// Optional; when null, Update skips all water handling.
	/// </summary>
	public FPWaterSurface targetWaterSurface;
	/// <summary>
	/// Box that damages players it overlaps, checked in AttackUpdate.
	/// </summary>
	public FPHitBox hbAttack;
	public bool respawnEnabled;
	
	// Sfx
	[Header("Sfx Settings")]
	public AudioClip sfxBurrow;
	public AudioClip sfxWalk;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

    // Sprites
    [Header("Debris Sprites")]
    public Sprite digSprite;
    /// <summary>
    /// Its length sets how many debris pieces spawn and how their horizontal speeds are spread;
    /// State_Death shuffles it in place.
    /// </summary>
    public Sprite[] debrisSprites = new Sprite[4];
	#endregion
	
	#region Script
    /// <summary>
    /// Draws each visible hitbox as four lines offset from the transform position, using dark red
    /// for the weakpoint, orange for the attack box and green for the block box, then the detection
    /// rectangle as a white wire cube.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 lineA = new Vector3();
        Vector3 lineB = new Vector3();
        lineA.z = 0;
        lineB.z = 0;

        // Weakpoint box
        if (hbWeakpoint.visible)
        {
            Gizmos.color = (new Color(0.75f, 0f, 0f, 1f) );
            lineA.x = this.transform.position.x + hbWeakpoint.left;
            lineB.x = this.transform.position.x + hbWeakpoint.right;
            lineA.y = this.transform.position.y + hbWeakpoint.top;
            lineB.y = this.transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbWeakpoint.left;
            lineB.x = this.transform.position.x + hbWeakpoint.right;
            lineA.y = this.transform.position.y + hbWeakpoint.bottom;
            lineB.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = this.transform.position.x + hbWeakpoint.left;
            lineB.x = this.transform.position.x + hbWeakpoint.left;
            lineA.y = this.transform.position.y + hbWeakpoint.top;
            lineB.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbWeakpoint.right;
            lineB.x = this.transform.position.x + hbWeakpoint.right;
            lineA.y = this.transform.position.y + hbWeakpoint.top;
            lineB.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(lineA, lineB);
        }

        // Attack box
        if (hbAttack.visible)
        {
            Gizmos.color = (new Color(1f, 0.5f, 0f, 1f));
            lineA.x = this.transform.position.x + hbAttack.left;
            lineB.x = this.transform.position.x + hbAttack.right;
            lineA.y = this.transform.position.y + hbAttack.top;
            lineB.y = this.transform.position.y + hbAttack.top;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbAttack.left;
            lineB.x = this.transform.position.x + hbAttack.right;
            lineA.y = this.transform.position.y + hbAttack.bottom;
            lineB.y = this.transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = this.transform.position.x + hbAttack.left;
            lineB.x = this.transform.position.x + hbAttack.left;
            lineA.y = this.transform.position.y + hbAttack.top;
            lineB.y = this.transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbAttack.right;
            lineB.x = this.transform.position.x + hbAttack.right;
            lineA.y = this.transform.position.y + hbAttack.top;
            lineB.y = this.transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(lineA, lineB);
        }

        // Block box
        if (hbBlock.visible)
        {
            Gizmos.color = (new Color(0f, 0.75f, 0f, 1f));
            lineA.x = this.transform.position.x + hbBlock.left;
            lineB.x = this.transform.position.x + hbBlock.right;
            lineA.y = this.transform.position.y + hbBlock.top;
            lineB.y = this.transform.position.y + hbBlock.top;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbBlock.left;
            lineB.x = this.transform.position.x + hbBlock.right;
            lineA.y = this.transform.position.y + hbBlock.bottom;
            lineB.y = this.transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineA, lineB);

            lineA.x = this.transform.position.x + hbBlock.left;
            lineB.x = this.transform.position.x + hbBlock.left;
            lineA.y = this.transform.position.y + hbBlock.top;
            lineB.y = this.transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineA, lineB);
            lineA.x = this.transform.position.x + hbBlock.right;
            lineB.x = this.transform.position.x + hbBlock.right;
            lineA.y = this.transform.position.y + hbBlock.top;
            lineB.y = this.transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(lineA, lineB);
        }

        // Detection range
        Gizmos.color = (new Color (1f, 1f, 1f, 1f));
        Vector3 A = new Vector3();
        Vector3 B = new Vector3();
        A.z = 0f;
        B.z = 1f;
        // Doubled because detectRange holds half-extents.
        B.y = detectRange.y * 2;
        B.x = detectRange.x * 2;

        A.y = this.transform.position.y;
        A.x = this.transform.position.x;

        Gizmos.DrawWireCube(A, B);
    }
	
    // Use this for initialization
    void Start () {
        //Set up start
        this.start.x = this.transform.position.x;
        this.start.y = this.transform.position.y;
        this.startDirection = this.direction;
        this.startActivationMode = this.activationMode;
		this.startAngle = this.angle;
		
		// The ground angle starts equal to the placed angle, so terrain movement and the emergence
		// burst use the enemy's own orientation.
		this.groundAngle = this.angle;

        this.state = State_Default;
		
		this.animator = this.GetComponent<Animator>();
		this.spriteRenderer = this.GetComponent<SpriteRenderer>();

        // Called after the Animator and SpriteRenderer are fetched.
        base.Start();

        // Initialize (or reinitialize)class stuff
        Keon.classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
        this.objectID = Keon.classID;

        this.gameObject.SetActive(false);
    }
	
	public override void ResetStaticVars() {
    	base.ResetStaticVars();
    	
		Keon.classID = -1;
	}
	
	// Update is called once per frame
	void Update () {
		// Handle Invincibility
		if (this.invincibility > 0f) {
			this.invincibility -= FPStage.deltaTime;
		}
		
		if (FPStage.objectsRegistered) {
			if (this.state != null) {
				this.state();
			}
		}

        // Mirrors the sprite through scale.x, so facing left gives -1 and facing right gives 1.
        if (this.direction == FPDirection.FACING_LEFT) {
			this.scale.x = -1f;
		} else {
			this.scale.x = 1f;
		}
		
		// Water
		if (this.targetWaterSurface != null && this.state != State_Default) {
			if (this.inWater) {
				if (this.position.y > this.targetWaterSurface.transform.position.y) {
					this.inWater = false;
					this.targetWaterSurface.CreateSplash (this.position.x, -24f);
					FPAudio.PlaySfx(this.targetWaterSurface.sfxSplash);
				}
			} else {
				if (this.position.y < this.targetWaterSurface.transform.position.y) {
					this.inWater = true;
					this.targetWaterSurface.CreateSplash (this.position.x, 24f);
					FPAudio.PlaySfx(this.targetWaterSurface.sfxSplash);
					// Entering the water cancels vertical speed, so the sink restarts from rest
					// under halved gravity.
					this.velocity.y = 0f;
				}
			}
		}
	}
        
    /// <summary>
    /// A buried or still-rising enemy cannot be targeted.
    /// </summary>
    public override bool CanBeTargeted()    {
        return (this.state != this.State_Default && this.state != this.State_Appear);
    }
	
	// Interact with player and attack objects
	private void InteractWithObjects() {
		int damageResult = DamageCheck ();
		
		// DamageCheck results handled here: DAMAGED flashes, KILLED knocks out, FROZEN freezes;
		// any other result is ignored.
		if (damageResult == DAMAGED) {
			this.flashTime = 2f;
			
		} else if (damageResult == KILLED) {
			// The knockout resets the animation, and Update keeps counting down the 20 units of
			// invincibility.
			this.flashTime = 2f;
			this.animator.Play ("Default");
			FPAudio.PlaySfx (this.sfxKO);
			this.state = this.State_Death;
			this.ResetSensorsDebugCollision ();
			this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
			this.invincibility = 20f;
		} else if (damageResult == FROZEN) {
			// Health is set to 1 and the animation is paused; State_Frozen then builds the ice
			// block on its next frame.
			this.health = 1f;
			this.state = this.State_Frozen;
			this.ResetSensorsDebugCollision ();
			this.animator.SetSpeed (0f);
		}
	}
	
	/// <summary>
	/// Swaps the first child renderer's material to the flash material while flashTime is positive
	/// and back to the default once it runs out. For example, flashTime 2 with a deltaTime of 1
	/// flashes for two frames.
	/// </summary>
	private void ShaderUpdate() {
		if (this != null) {
			if (this.flashTime > 0f) {
				this.flashTime -= FPStage.deltaTime;
				if (!this.flashing) {
					this.GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					this.flashing = true;
				}
			} else {
				if (this.flashing) {
					this.GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					this.flashing = false;
				}
			}
		}
	}

	// Attack Update
	private void AttackUpdate() {
		// While the enemy's own invincibility is above 0, including after a knockout, it deals no
		// damage.
		if (this.invincibility <= 0f) {
			FPBaseObject obj = null;
			while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
				FPPlayer player = (FPPlayer)obj;
				// Every player whose invincibilityTime has run out and whose hbTouch overlaps
				// hbAttack takes 0.5 healthDamage and a hit spark. This is checked every frame for
				// each player.
				if (player.invincibilityTime <= 0f && FPCollision.CheckOOBB(this, this.hbAttack, player, player.hbTouch, false, false, false)) {
					player.healthDamage += 0.5f;
					player.Action_HitSpark(this);
				}
			}
		}
	}

    // Face the nearest player
    private void Pursue() {
        // A frozen enemy keeps its current facing. A player at exactly the same x makes it face
        // right.
        if (!this.frozen) {
            FPPlayer followTarget = FPStage.FindNearestPlayer(this, 10000f);
            if (followTarget != null) {
                if (followTarget.position.x < this.position.x) {
                    this.direction = FPDirection.FACING_LEFT;
                } else {
                    this.direction = FPDirection.FACING_RIGHT;
                }
            }
        }
    }

    private void State_Default() {
		// Holds the burrow animation paused on its first frame, so the enemy looks buried.
		this.animator.Play("Burrow", -1, 0f);
		this.animator.SetSpeed(0f);

        // While buried it only blocks: the block box is on and the weakpoint is off.
        this.hbBlock.enabled = true;
        this.hbWeakpoint.enabled = false;
		
		// Attack
		AttackUpdate();

        // Wait for player
        FPBaseObject obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
            // The bounds are strict. With detectRange (100, 50) at (0, 0), a player at (99, -49)
            // triggers it, but one at (100, 0) does not.
            if (obj.position.x < this.position.x + this.detectRange.x && obj.position.x > this.position.x - this.detectRange.x && obj.position.y < this.position.y + this.detectRange.y && obj.position.y > this.position.y - this.detectRange.y) {
                this.position.x = this.start.x;
                this.position.y = this.start.y;
                this.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				
				// The burst appears 32 units out along the ground normal: at groundAngle 0 it is
				// at (x, y+32), and at 90 it is at (x-32, y).
				WhiteBurst whiteBurstObject = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, this.position.x - (32f * Mathf.Sin(this.groundAngle * Mathf.Deg2Rad)), this.position.y + (32f * Mathf.Cos(this.groundAngle * Mathf.Deg2Rad)));
				whiteBurstObject.scale.x = 1f;
				whiteBurstObject.scale.y = 1f;

                this.hbWeakpoint.enabled = true;
                this.genericTimer = 0f;
				FPAudio.PlaySfx(this.sfxBurrow);
				
                this.state = State_Appear;
            }
        }
    }

    private void State_Appear() {
		// Attack
		AttackUpdate();
		
        // Each frame moves the enemy dist units from the start along angle + 90; at angle 0 that
        // is straight up. The timer grows by 3 per deltaTime unit, so rising the full 64 units
        // takes about 21.3 units. dist is read before the increment, so the offset never exceeds
        // 64.
        if (this.genericTimer < 64f) {
            this.animator.Play ("Burrow");
            this.animator.SetSpeed(1f);

            float angle = this.angle + 90f;
            float dist = Mathf.Min(this.genericTimer, 64f);

            this.genericTimer += 3 * FPStage.deltaTime;
            this.position.x = this.start.x + Mathf.Cos (angle * Mathf.Deg2Rad) * dist;
            this.position.y = this.start.y + Mathf.Sin (angle * Mathf.Deg2Rad) * dist;
        } else {
            this.state = this.State_Land;
			// Restarts Land at frame 0 so that State_Land's normalizedTime check times this
			// landing.
			this.animator.Play("Land", -1, 0f);
        }
    }

    private void State_Land() {
        this.hbBlock.enabled = false;
        this.hbWeakpoint.enabled = true;
        InteractWithObjects ();
		ShaderUpdate();
		
        // Moves on to walking only once the Land animation has played through once.
        if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
            this.state = this.State_Walk;
        }

        if (this.respawnEnabled) {
            CheckReset ();
        }
    }
	
	private void State_Walk() {		
		// Play the correct animation
        this.animator.Play("Walk");
        // The walk animation plays at 0.35 times |groundVel|, with a minimum of 0.5; at the cap of
        // 5 it runs at 1.75.
        this.animator.SetSpeed(Mathf.Max (0.5f, Mathf.Abs(this.groundVel) * 0.35f));

        this.hbBlock.enabled = false;
        this.hbWeakpoint.enabled = true;
		
		InteractWithObjects ();
		ShaderUpdate();
		
		AttackUpdate();
		
		// Walking
        if (this.invincibility <= 1f) {
		    Process360Movement();
        }
		this.angle = this.groundAngle;

        Pursue();

        if (this.direction == FPDirection.FACING_LEFT) {
            // Accelerates 0.25 per deltaTime unit toward the facing side, capped at ±5, so going
            // from 5 to -5 takes 40 units.
            this.groundVel = Mathf.Max(this.groundVel - 0.25f * FPStage.deltaTime, -5f);
        } else {
            this.groundVel = Mathf.Min(this.groundVel + 0.25f * FPStage.deltaTime, 5f);
        }
		

        // Hitting a wall reverses the previous ground speed and launches a jump at 9 upward.
        // onGround is cleared here, so the airborne branch below already applies this frame.
        if (this.colliderWall != null) {
            this.groundVel = -this.prevGroundVel;
            this.state = State_Jump;
			this.animator.Play("Jump");
            this.animator.SetSpeed(1f);

            this.velocity.y = 9f;
            this.onGround = false;
        }
        if (this.onGround) {
            this.velocity.y = 0f;
        } else {
            // Falling like a rock
            this.position.y += this.velocity.y * FPStage.deltaTime;
			if (this.inWater) {
				// Gravity is 0.375 per deltaTime unit, or 0.1875 while in water.
				this.velocity.y -= 0.375f * 0.5f * FPStage.deltaTime;
			} else {
				this.velocity.y -= 0.375f * FPStage.deltaTime;
			}
        }

        if (this.respawnEnabled) {
            CheckReset ();
        }
    }

    private void State_Jump() {
        this.hbBlock.enabled = false;
        this.hbWeakpoint.enabled = true;
		
		InteractWithObjects ();
		ShaderUpdate();
		
		// Attack
		AttackUpdate();
		
        // Wait for the animation to finish
        if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
            // Do 360 movement
		    Process360Movement();
			
			// Accelerate in the facing direction
            if (this.direction == FPDirection.FACING_LEFT) {
                this.velocity.x = Mathf.Max(this.velocity.x - 0.25f * FPStage.deltaTime, -5f);
            } else {
                this.velocity.x = Mathf.Min(this.velocity.x + 0.25f * FPStage.deltaTime, 5f);
            }
            // In the air, horizontal motion comes from velocity.x, so groundVel is zeroed.
            this.groundVel = 0f;
            if (this.onGround) {
                this.velocity.y = 0f;
	            this.animator.Play("Land", -1, 0f);
                this.state = State_Land;
            } else {
                // Falling like a rock
                this.position.y += this.velocity.y * FPStage.deltaTime;
				if (this.inWater) {
					this.velocity.y -= 0.375f * 0.5f * FPStage.deltaTime;
				} else {
					this.velocity.y -= 0.375f * FPStage.deltaTime;
				}
            }
        }

        if (this.respawnEnabled) {
            CheckReset ();
        }
    }
	
	private void CheckReset() {
		//Check if not within zone to reset
        float screenLeft = FPCamera.stageCamera.left;
        float screenRight = FPCamera.stageCamera.right;
        float screenTop = FPCamera.stageCamera.top;
        float screenBottom = FPCamera.stageCamera.bottom;

        // Each camera edge is widened by activationRange less 40. A reset happens only when both
        // the current position and the start point lie outside that zone, so the enemy never
        // reappears at a spawn point inside it.
        if (this.position.x < screenLeft - this.activationRange.x + 40f || this.position.x > screenRight + this.activationRange.x - 40f || this.position.y > screenTop + this.activationRange.y - 40f || this.position.y < screenBottom - this.activationRange.y + 40f) {
            if (this.start.x < screenLeft - this.activationRange.x + 40f || this.start.x > screenRight + this.activationRange.x - 40f || this.start.y > screenTop + this.activationRange.y - 40f || this.start.y < screenBottom - this.activationRange.y + 40f) {
                this.readyToReset = true;
            }
        }

        if (readyToReset) {
            readyToReset = false;
            this.position.x = this.start.x;
            this.position.y = this.start.y;
            this.velocity.x = 0f;
            this.velocity.y = 0f;
            this.groundVel = 0f;
            // Besides the position, velocities, direction, activation mode and both angles are
            // restored before the enemy goes back to the buried state.
            this.direction = this.startDirection;
            this.activationMode = this.startActivationMode;
			this.angle = this.startAngle;
			this.groundAngle = this.startAngle;
            this.state = this.State_Default;
        }
	}
	
	private void State_Frozen() {
		// The two ice sprites are created once, on the first frame with freezeTimer positive;
		// setting frozen stops them being created again. Both sit 6 units up, and the back piece
		// is drawn at sorting order -2.
		if (!this.frozen && this.freezeTimer > 0f) {
            this.iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            this.iceBlockBack.parentObject = this;
            this.iceBlockBack.yOffset = 6f;
            this.iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;

            this.iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            this.iceBlock.parentObject = this;
            this.iceBlock.yOffset = 6f;

			this.frozen = true;
		}
		
		InteractWithObjects ();
		ShaderUpdate();
	}
	
	private void State_Death() {
		// Falls at 0.3 per deltaTime unit while spinning at deathSpinSpeed.
		this.velocity.y -= 0.3f * FPStage.deltaTime;
		this.position.x += this.velocity.x * FPStage.deltaTime;
		this.position.y += this.velocity.y * FPStage.deltaTime;
		this.angle -= this.deathSpinSpeed * FPStage.deltaTime;
		
		int damageResult = DamageCheck ();
		
		// Damage still registers mid-fall: another knockout refreshes the flash and the KO sound
		// and clears frozen, and a freeze sends it back to State_Frozen.
		if (damageResult == KILLED) {
			this.flashTime = 2f;
			FPAudio.PlaySfx (this.sfxKO);
			
			this.frozen = false;
		} else if (damageResult == FROZEN) {
			this.health = 1f;
			this.state = this.State_Frozen;
			this.animator.SetSpeed (0f);
		}
		
		// It explodes once a 24-unit circle touches terrain, including platforms.
		if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 24f)) {
			// Shuffle the debris array
            for (int i = 0; i < this.debrisSprites.Length; i++) {
                Sprite tempSprite = this.debrisSprites[i];
                int randomIndex = UnityEngine.Random.Range(i, this.debrisSprites.Length);
                this.debrisSprites[i] = this.debrisSprites[randomIndex];
                this.debrisSprites[randomIndex] = tempSprite;
            }
			
			// Create the debris depending on the shuffled debrisSprites
			for (int i = 0; i < this.debrisSprites.Length; ++i) {
				Action_Debris(i);
			}
			
			FPStage.CreateStageObject(Shade.classID, this.position.x, this.position.y);
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
			
            FPStage.DestroyStageObject(this);

            FPAudio.PlaySfx(sfxExplode);
        }
		
        ShaderUpdate();
	}

	private void Action_Debris(int sprite) {
		// Screen shake is raised to at least 10 and never lowered.
		FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10);

		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
		// The base speeds are evenly spaced across -8 to 8 by index, then offset randomly by -8 to
		// 8. With 4 sprites the bases are -6, -2, 2 and 6, so piece 0 gets a horizontal speed from
		// -14 to 2.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + ((sprite + 0.5f) * (16f / this.debrisSprites.Length));
		// Faster sideways pieces rise less: a horizontal speed of -14 gives an upward speed from
		// -2.5 to 9.5.
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = this.debrisSprites[sprite];
		debris.playSound = true;
	}
	#endregion
}
