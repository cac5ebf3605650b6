/*
 * Runs a Lilac-styled boss as a state machine. The state field holds one of the State_ methods,
 * and each state moves on by comparing genericTimer, energy, nextAttack and comboState against
 * thresholds, resetting genericTimer as it hands off. Update and LateUpdate do the shared
 * per-frame work once FPStage has registered objects: base updates, target lookup, contact damage,
 * thawing and energy refill. Most states call InteractWithObjects for flinches, KO and damage
 * results, and Process360Movement for motion. CheckBoundaries turns the chosen facing into left or
 * right input and keeps the boss inside walkRange measured from start.
 */
using UnityEngine;

public class PlayerBossLilac : PlayerBoss
{
    //Boss Settings
    [Header("Boss Settings")]
    public FPHitBox walkRange;      //Boss will only go down this path
    /// <summary>
    /// Horizontal band used in two ways. In State_Running, CheckBoundaries turns toward the target
    /// only once it is farther than this. A Player-faction boss drains energy while no enemy is
    /// within this distance.
    /// </summary>
    public float pursuitRange;   //Boss will automatically enter 'running mode' when the player gets this close
    /// <summary>
    /// Steering target that CheckBoundaries uses in place of the nearest player when the boss's
    /// faction is "Player".
    /// </summary>
    public FPBaseObject targetToPursue;

    //Sounds
    public AudioClip sfxLilacBlink;
    public AudioClip sfxUppercut;
    public AudioClip sfxBoostCharge;
    public AudioClip sfxBoostLaunch;
    public AudioClip sfxBigBoostLaunch;
    public AudioClip sfxBoostRebound;
    public AudioClip sfxBoostExplosion;
    public AudioClip sfxCyclone;
    public AudioClip sfxDivekick1;
    public AudioClip sfxDivekick2;
    public AudioClip sfxCling;
    public AudioClip sfxRoll;
    public AudioClip sfxHomingStrike;
    public AudioClip sfxDashCharge;
    public AudioClip sfxDash;

    //BossFlags
    private int nextMotion;
    /// <summary>
    /// Hair whip combo step. It is 0 on entry from State_Jumping, 2 and 3 pick the next numbered
    /// animation, and 4 stops further chaining so the state can end.
    /// </summary>
    private int comboState;

    /// <summary>
    /// Pool type id returned by FPStage.RegisterObjectType in Start; -1 means not yet registered.
    /// </summary>
    public static int classID = -1;

	/// <summary>
	/// Draws the four edges of walkRange as a white box when the boss is selected and
	/// walkRange.visible is set. The box is offset from the transform's current position, not from
	/// start.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
        // z is written once because each DrawLine below only reassigns x and y. These locals hide
        // the start member that CheckBoundaries uses.
        Vector3 start;
        start.z = 0f;
        Vector3 end;
        end.z = 0f;

        //Draw walk range
        if (walkRange.visible)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            start.x = transform.position.x + walkRange.left;
            end.x = transform.position.x + walkRange.right;
            start.y = transform.position.y + walkRange.top;
            end.y = transform.position.y + walkRange.top;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + walkRange.left;
            end.x = transform.position.x + walkRange.right;
            start.y = transform.position.y + walkRange.bottom;
            end.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + walkRange.left;
            end.x = transform.position.x + walkRange.left;
            start.y = transform.position.y + walkRange.top;
            end.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
            start.x = transform.position.x + walkRange.right;
            end.x = transform.position.x + walkRange.right;
            start.y = transform.position.y + walkRange.top;
            end.y = transform.position.y + walkRange.bottom;
            Gizmos.DrawLine(start, end);
        }
    }

	// Use this for initialization
	private new void Start()
    {
        // Sets the first flinch threshold 25 below the health value at this point.
        // InteractWithObjects lowers it by 25 per flinch, so with health 100 the flinches come at
        // 75, 50, 25 and 0.
        healthToFlinch = health - 25f;
        base.Start();
        // The returned id goes into both the shared static and this instance's objectID.
        classID = FPStage.RegisterObjectType(this, this.GetType());
        objectID = classID;

        //Activate Outline
        if (FPSaveManager.character == FPCharacterID.LILAC)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = new Color(0f, 1f, 1f);
            }
            SpriteOutline outline = GetComponent<SpriteOutline>();
            if (outline != null)
            {
                outline.enabled = true;
            }
            if (tail != null)
            {
                SpriteRenderer spriteRendererTail = tail.GetComponent<SpriteRenderer>();
                if (spriteRendererTail != null)
                {
                    if (spriteRenderer != null)
                    {
                        // The tail takes the body's material so both renderers draw with it. This
                        // happens only when the body has a SpriteRenderer.
                        spriteRendererTail.material = spriteRenderer.material;
                    }
                    spriteRendererTail.color = new Color(0f, 1f, 1f);
                }
                SpriteOutline tailOutline = tail.GetComponent<SpriteOutline>();
                if (tailOutline != null)
                {
                    tailOutline.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns classID to the unregistered value after the base reset, so the next Start registers
    /// the type again.
    /// </summary>
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// Per-frame damage handling shared by most states. It checks the flinch threshold first, then
    /// the KO condition, then the DamageCheck result. A hit that both crosses a threshold and
    /// empties health therefore runs Action_Hurt and the KO setup in the same call.
    /// </summary>
    private void InteractWithObjects()
    {
        //Check for phase health
        if (health <= healthToFlinch)
        {
            healthToFlinch -= 25;
            invincibility = 60;
            Action_Hurt();
        }

        //Check for KO
        if (state != State_KO && health <= 0)
        {
            if (frozen)
            {
                defrostTimer = 0;
                DestroyIceBlock();
                animator.SetSpeed(1f);
                frozen = false;
            }
            Action_PlaySound(sfxKO);
            Action_PlayVoice(vaKO);
            genericTimer = 35;
            if (bgmBoss != null)
            {
                FPAudio.StopMusic();
            }
            // Slows the whole stage to a quarter speed for the knockout.
            FPStage.SetGameSpeed(.25f);
            // Launch speed keeps 75% of the current horizontal speed plus the hurt knockback,
            // rises at 8, and is pushed to at least 3 sideways. Example: velocity.x 2 with
            // hurtKnockbackX 0 gives 1.5, which is under 3. Because the knockback is not positive,
            // it becomes -3.
            velocity.x = (velocity.x * 0.75f) + hurtKnockbackX;
            velocity.y = 8;
            onGround = false;
            if (velocity.x < 3 && velocity.x > -3)
            {
                if (hurtKnockbackX > 0)
                {
                    velocity.x = 3;
                }
                else
                {
                    velocity.x = -3;
                }
            }
            genericTimer = -20;
            invincibility = 200;
            hitStun = 0;
            state = State_KO;
        }

        //Interact with objects
        switch (DamageCheck())
        {
            // DAMAGED only flashes the sprite. KILLED pops the boss upward and keeps it always
            // active. FROZEN switches to the frozen state.
            case DAMAGED:
                this.flashTime = 2f;
                break;
            case KILLED:
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                velocity.y = 4.5f;
                break;
            case FROZEN:
                state = State_Frozen;
                break;
        }

        // Cleared after every damage check, whatever the result.
        cannotBeFrozen = false;
    }

    //Unique Boss Functions
    private void Update()
    {
        if (!FPStage.objectsRegistered)
        {
            return;
        }
        //Run Base Update
        PlayerBossUpdate();

        //Search for targetPlayer if null
        if (targetPlayer == null)
        {
            // The very large radius makes this pick the nearest player almost regardless of
            // distance.
            targetPlayer = FPStage.FindNearestPlayer(this, 100000);
        }

        //Generic Behavior
        if (state == State_Init)
        {
            // State_Init is resolved here rather than by a state method. The boss returns to
            // State_Default until activated, otherwise to State_Running. State_Frozen sends the
            // boss here after thawing.
            SetPlayerAnimation("Jumping", .5f, .5f);
            if (!bossActivated)
            {
                state = State_Default;
            }
            else
            {
                state = State_Running;
            }
        }
        else if (state == State_Guard)
        {
            // There is no State_Guard method here; while in that state the boss still steers and
            // moves through this branch.
            CheckBoundaries();
            Process360Movement();
        }
        if (state != State_Frozen && state != State_KO)
        {
            // Contact knockback is half the boss's current speed, using groundVel on the ground.
            // For example, groundVel 10 gives attackKnockback.x 5, and velocity.y -4 gives
            // attackKnockback.y -2.
            if (onGround)
            {
                attackKnockback.x = groundVel * 0.5f;
            }
            else
            {
                attackKnockback.x = velocity.x * 0.5f;
            }
            attackKnockback.y = velocity.y * 0.5f;

            if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
            {
                // Walks every object in the FPPlayer pool; nextObject is the cursor that ForEach
                // advances.
                FPBaseObject nextObject = null;
                while (FPStage.ForEach(FPPlayer.classID, ref nextObject))
                {
                    FPPlayer nextPlayer = (FPPlayer)nextObject;
                    // Players with invincibility time left, or on the boss's own faction, are
                    // skipped.
                    if (nextPlayer.invincibilityTime <= 0 && faction != nextPlayer.faction)
                    {
                        // Tests the boss's attack hitbox against the player's touch hitbox.
                        if (FPCollision.CheckOOBB(this, hbAttack, nextObject, nextPlayer.hbTouch, false, false, false))
                        {
                            // Hit stun goes to the player only when their guardTime is 15 or less.
                            // Knockback, 0.5 damage and the hit spark always apply, and the boss
                            // itself gets 4 hit stun.
                            if (nextPlayer.guardTime <= 15f)
                            {
                                nextPlayer.hitStun = 4;
                            }
                            nextPlayer.hurtKnockbackX = attackKnockback.x;
                            nextPlayer.hurtKnockbackY = attackKnockback.y;
                            nextPlayer.healthDamage += .5f;
                            nextPlayer.Action_HitSpark(this);
                            hitStun = 4;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the base late update, thaws a boss whose frozen flag outlived State_Frozen and refills
    /// energy.
    /// </summary>
    private void LateUpdate()
    {
        if (!FPStage.objectsRegistered)
        {
            return;
        }
        //Run Base LateUpdate
        PlayerBossLateUpdate();

        // Covers any change of state away from State_Frozen that did not thaw the boss itself.
        if (frozen && state != State_Frozen)
        {
            defrostTimer = 0;
            DestroyIceBlock();
            animator.SetSpeed(1f);
            frozen = false;
        };

        //Replenish Energy
        if (energy < 100f)
        {
            energy += 0.4f * FPStage.deltaTime;
        }
    }

    /// <summary>
    /// Entered when DamageCheck reports FROZEN. The first call with freezeTimer positive spawns the
    /// back and front ice sprites 6 units up. The animator holds at speed 0 until defrostTimer
    /// reaches 60, then everything is undone and the state returns to State_Init. Damage is still
    /// processed while frozen.
    /// </summary>
    public void State_Frozen()
    {
        if (!frozen && freezeTimer > 0)
        {
            iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;
            iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            frozen = true;
        }
        if (defrostTimer < 60f)
        {
            defrostTimer += FPStage.deltaTime;
            animator.SetSpeed(0f);
        }
        else
        {
            defrostTimer = 0;
            DestroyIceBlock();
            animator.SetSpeed(1f);
            frozen = false;
            state = State_Init;
        }
        InteractWithObjects();
    }

    /// <summary>
    /// Turns toward targetPlayer by x position. Equal x or no target leaves the facing unchanged.
    /// </summary>
    public void Action_FacePlayer()
    {
        if (targetPlayer != null)
        {
            if (position.x > targetPlayer.position.x)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else if (position.x < targetPlayer.position.x)
            {
                direction = FPDirection.FACING_RIGHT;
            }
        }
    }

    /// <summary>
    /// Decides the facing for this call and writes it into input.left and input.right for the
    /// movement code. Target steering comes first, then walkRange, then wall bounces, so later
    /// rules override earlier ones.
    /// </summary>
    private void CheckBoundaries()
    {
        // A boss outside the "Player" faction steers toward the nearest player within 640. A
        // Player-faction boss steers toward targetToPursue instead.
        if (faction != "Player")
        {
            FPPlayer foundPlayer;
            foundPlayer = FPStage.FindNearestPlayer(this, 640f);
            if (foundPlayer != null)
            {
                // While invincible, the boss turns toward the target once it is more than 10 units
                // away; inside that band it keeps its facing.
                if (invincibility > 0)
                {
                    if (position.x > foundPlayer.position.x + 10)
                    {
                        direction = FPDirection.FACING_LEFT;
                    }
                    else if (position.x < foundPlayer.position.x - 10)
                    {
                        direction = FPDirection.FACING_RIGHT;
                    }
                }
                else if (state == State_Running)
                {
                    if (position.x > foundPlayer.position.x + pursuitRange)
                    {
                        direction = FPDirection.FACING_LEFT;
                    }
                    else if (position.x < foundPlayer.position.x - pursuitRange)
                    {
                        direction = FPDirection.FACING_RIGHT;
                    }
                }
            }
        }
        else
        {
            if (targetToPursue != null)
            {
                if (invincibility > 0)
                {
                    if (position.x > targetToPursue.position.x + 10)
                    {
                        direction = FPDirection.FACING_LEFT;
                    }
                    else if (position.x < targetToPursue.position.x - 10)
                    {
                        direction = FPDirection.FACING_RIGHT;
                    }
                }
                else if (state == State_Running)
                {
                    if (position.x > targetToPursue.position.x + pursuitRange)
                    {
                        direction = FPDirection.FACING_LEFT;
                    }
                    else if (position.x < targetToPursue.position.x - pursuitRange)
                    {
                        direction = FPDirection.FACING_RIGHT;
                    }
                }
            }
        }
        
        //Stay within walk range
        if (walkRange.enabled && position.x > start.x + walkRange.right)
        {
            direction = FPDirection.FACING_LEFT;
        }
        else if (walkRange.enabled && position.x < start.x + walkRange.left)
        {
            direction = FPDirection.FACING_RIGHT;
        }

        //Conditional direction check
        if (colliderWall != null)
        {
            if (onGround)
            {
                groundVel = -groundVel;
            }
            else
            {
                velocity.x = -prevVelocity.x;
            }
            direction ^= FPDirection.FACING_RIGHT;
        }

        // One of left or right is true after every call. So State_BlinkDashPt1, which clears both
        // at its start, still passes horizontal input to Process360Movement.
        if (direction == FPDirection.FACING_RIGHT)
        {
            input.right = true;
            input.left = false;
        }
        else
        {
            input.left = true;
            input.right = false;
        }
    }

    /// <summary>
    /// Pre-fight state. It shows the fight stance with the player sprite cleared and waits for the
    /// target to enter the activation box. Then it starts the music, an opening voice line, the
    /// boss HUD and State_Running.
    /// </summary>
    private void State_Default()
    {
        //Play Initial Animation
        SetPlayerAnimation("FightStance");

        //Make sure sprite doesn't overlap cutscene sprite
        spriteRenderer.sprite = null;

        //Begin Battle
        if (!bossActivated)
        {
            if (FPStage.timeEnabled)
            {
                if (targetPlayer != null)
                {
                    // The bounds are strict: the target must be inside position plus or minus
                    // bossActivation on both axes, so a target exactly on an edge does not
                    // trigger.
                    if (targetPlayer.position.x > position.x - bossActivation.x
                        && targetPlayer.position.x < position.x + bossActivation.x
                        && targetPlayer.position.y > position.y - bossActivation.y
                        && targetPlayer.position.y < position.y + bossActivation.y)
                    {
                        //Start Boss Music
                        if (bgmBoss != null)
                        {
                            FPAudio.PlayMusic(bgmBoss);
                        }

                        //Give First Prompt
                        Action_PlayVoice(vaStart[UnityEngine.Random.Range(0, vaStart.Length - 1)]);
                        isTalking = true;
                        // State_Jumping plays the Cyclone voice line only while voiceTimer is 0 or
                        // less, so this value also delays that line.
                        voiceTimer = 240f;

                        bossActivated = true;
                        FPBossHud bossHud = GetComponent<FPBossHud>();
                        if (bossHud != null)
                        {
                            bossHud.MoveIn();
                        }
                        state = State_Running;
                    }
                }
            }
        }

        //Debug Battle
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID) == false)
        {
            bossActivated = true;
            FPBossHud bossHud = GetComponent<FPBossHud>();
            if (bossHud != null)
            {
                bossHud.MoveIn();
            }
            state = State_Running;
        }
    }

    /// <summary>
    /// Waiting state. Horizontal input is cleared, so the boss only coasts. From here either a
    /// blink dash starts or, after 40 timer units on the ground, the boss resumes running.
    /// </summary>
    private void State_Idle()
    {
        //Interact with objects
        InteractWithObjects();

        Process360Movement();

        input.left = false;
        input.right = false;

        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
            ApplyGroundAnimation();

            // A nextAttack of 4 or less starts the blink dash wind-up: on the ground only while
            // time runs, in the air at any time. It sets the guard animation, 30 guardTime, at
            // least 20 invincibility, and a GuardFlash attached to the boss.
            if (nextAttack <= 4 && FPStage.timeEnabled)
            {
                SetPlayerAnimation("GuardRun");
                state = State_BlinkDashPt1;
                genericTimer = 0;
                guardTime = 30;
                invincibility = Mathf.Max(invincibility, 20);
                GuardFlash newGuardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                newGuardFlash.parentObject = this;
                return;
            }
            //Resume Fight
            else if (genericTimer > 40)
            {
                state = State_Running;
                // With time stopped, the timer is set to -30, so State_Running takes 70 units to
                // pass its 40 threshold and come back here.
                if (!FPStage.timeEnabled)
                {
                    genericTimer = -30;
                }
                return;
            }
        }
        else
        {
            if (nextAttack <= 4)
            {
                SetPlayerAnimation("GuardAir");
                state = State_BlinkDashPt1;
                genericTimer = 0;
                guardTime = 30;
                invincibility = Mathf.Max(invincibility, 20);
                GuardFlash newGuardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                newGuardFlash.parentObject = this;
                return;
            }
            else
            {
                ApplyAirForces();
                ApplyGravityForce();
                // When airborne with a ground animation still playing, switches to the jump
                // animation at normal speed.
                if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
                {
                    SetPlayerAnimation("Jumping", .5f, .5f);
                    animator.SetSpeed(1f);
                }
            }
        }
        ApplyGroundAnimation();
        genericTimer += FPStage.deltaTime;
    }

    /// <summary>
    /// Main movement state. On the ground it either launches a Dragon Boost once energy is full, or
    /// jumps after 40 timer units, or returns to State_Idle when time is stopped. Energy is forced
    /// to 0 while time is stopped, so the boost cannot start then.
    /// </summary>
    private void State_Running()
    {
        //Interact with objects
        InteractWithObjects();

        Process360Movement();

        if (FPStage.timeEnabled == false)
        {
            energy = 0;
        }

        //Run Code
        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
            ApplyGroundAnimation();

            // genericTimer must be at least 0, so the -20 left by the blink dash delays the boost
            // by 20 units. The boss faces start: one at or right of start.x faces left. The launch
            // direction is preset to horizontal.
            if ((energy >= 100f) && genericTimer >= 0)
            {
                //Face toward the starting point
                if (position.x >= start.x)
                {
                    direction = FPDirection.FACING_LEFT;
                }
                else
                {
                    direction = FPDirection.FACING_RIGHT;
                }
                genericTimer = 0f;
                specialAttackDirection = 2;
                state = State_DragonBoostPt1;
                Action_PlaySoundUninterruptable(sfxBoostCharge);
            }
            else
            {
                //Go back to guarding
                if(genericTimer > 40 && !FPStage.timeEnabled)
                {
                    genericTimer = UnityEngine.Random.Range(-60f, -30f);
                    state = State_Idle;
                    return;
                }
                else if (genericTimer > 40)
                {
                    // Jumps upward at 10 with the timer at 0; State_Jumping then picks the air
                    // attack.
                    genericTimer = 0f;
                    velocity.y = 10f;
                    onGround = false;
                    state = State_Jumping;
                    Action_PlaySound(sfxJump);
                    return;
                }
            }
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" || currentAnimation == "Hit1" || currentAnimation == "Hit2")
            {
                SetPlayerAnimation("Jumping", .5f, .5f);
                animator.SetSpeed(1f);
            }
        }

        //Drain energy when no enemy is near
        if (
            faction == "Player" &&
            FPStage.FindNearestEnemy(this, pursuitRange, string.Empty) == null
            )
        {
            energy -= (0.4f * FPStage.deltaTime);
        }
        else
        {
            genericTimer += FPStage.deltaTime;
        }

        // Steering runs after Process360Movement here, so the input it sets drives the next call's
        // movement.
        CheckBoundaries();
    }

    /// <summary>
    /// Airborne follow-up to the jump from State_Running. Landing returns to running. Otherwise
    /// nextAttack picks a hair whip at once, or a divekick or cyclone once the boss has been
    /// airborne over 20 units and is falling.
    /// </summary>
    private void State_Jumping()
    {
        //Interact with objects
        InteractWithObjects();

        Process360Movement();

        RotatePlayerUpright();
        genericTimer += FPStage.deltaTime;

        if (onGround)
        {
            ApplyGroundForces();
            state = State_Running;
            return;
        }
        else
        {
            SetPlayerAnimation("Jumping");
            animator.SetSpeed(1f);
            ApplyAirForces();
            ApplyGravityForce();
            //COIN!!!! FLIP!!
            if (genericTimer > 0 && nextAttack == 2)
            {
                // The timer was already advanced above, so nextAttack 2 starts the hair whip on
                // the first airborne call. Air animation speed is 0.7 plus 0.05 times
                // |velocity.x|, never below 1; velocity.x 10 gives 1.2.
                nextAttack = UnityEngine.Random.Range(0, 1);
                comboState = 0;
                SetPlayerAnimation("AirAttack");
                animator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f)));
                childAnimator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f)));
                state = State_HairWhip;
                combo = false;
                Action_StopSound();
            }
            //Falling Attack
            else if (genericTimer > 20 && velocity.y < 0)
            {
                genericTimer = 0f;
                // Values other than 0 and 1 start nothing here, but the timer is still reset, so
                // the check comes round again 20 units later. Both attacks reroll nextAttack to 0,
                // 1 or 2 for the next jump.
                switch (nextAttack)
                {
                    case 0:
                        SetPlayerAnimation("Rolling");
                        state = State_DivekickPt1;
                        Action_PlaySoundUninterruptable(sfxDivekick1);
                        nextAttack = UnityEngine.Random.Range(0, 3);
                        break;
                    case 1:
                        // The cyclone begins with at least 5 upward speed, which turns a fall into
                        // a small rise.
                        if (velocity.y < 5)
                        {
                            velocity.y = 5;
                        }
                        genericTimer = 0f;
                        SetPlayerAnimation("Cyclone");
                        state = State_Cyclone;
                        jumpAbilityFlag = true;
                        attackStats = AttackStats_Cyclone;
                        Action_PlaySound(sfxCyclone);
                        if (voiceTimer <= 0)
                        {
                            voiceTimer = 600;
                            Action_PlayVoiceArray("SpecialA");
                        }
                        nextAttack = UnityEngine.Random.Range(0, 3);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Three-hit hair whip combo. Each hit opens the combo window at half its animation and chains
    /// the next hit at 95%. Ground hits use the HairWhip animations when slower than 4, otherwise
    /// the AirAttack set. After the third hit finishes, the state returns to running.
    /// </summary>
    private void State_HairWhip()
    {
        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
            jumpAbilityFlag = false;
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            RotatePlayerUpright();
            //Reset jump press
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;
                if (velocity.y > jumpRelease)
                {
                    velocity.y = jumpRelease;
                }
            }
            //Diving
            if (inWater)
            {
                ApplyWaterForces();
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }

        //COMBO HERE
        if (comboState < 4)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
            {
                combo = true;
            }
        }
        if (combo)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
            {
                combo = false;
                if (Mathf.Abs(groundVel) < 4f && onGround)
                {
                    if (comboState > 1 && comboState < 4)
                    {
                        SetPlayerAnimation("HairWhip" + comboState);
                        comboState++;
                    }
                    else
                    {
                        SetPlayerAnimation("HairWhip" + 1);
                        comboState = 2;
                    }
                }
                else
                {
                    if (comboState > 1 && comboState < 4)
                    {
                        SetPlayerAnimation("AirAttack" + comboState);
                        comboState++;
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttack");
                        comboState = 2;
                    }
                    animator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f)));
                    childAnimator.SetSpeed(Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f)));
                }
            }
        }

        //Return Control
        if (comboState >= 4)
        {
            // At step 4 the state ends only when the current animation has fully played. The jump
            // animation gets different parameters after an air attack.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                if (onGround)
                {
                    state = State_Running;
                }
                else
                {
                    if (currentAnimation == "AirAttack" || currentAnimation == "AirAttack2" || currentAnimation == "AirAttack3")
                    {
                        SetPlayerAnimation("Jumping", 1f, .5f);
                    }
                    else
                    {
                        SetPlayerAnimation("Jumping", .5f, .5f);
                    }
                    state = State_Running;
                }
                
            }
        }
        // Set on every call so the hair whip stats stay in force for the whole combo.
        attackStats = AttackStats_HairWhip;

        CheckBoundaries();

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
	}

    /// <summary>
    /// Dragon Boost charge. For 30 timer units the boss stays invincible, spins and chooses a
    /// launch direction, then launches into State_DragonBoostPt2. In the air, each velocity axis is
    /// pulled 0.125 per unit toward zero, so the boss hangs during the charge.
    /// </summary>
    private void State_DragonBoostPt1()
    {
        invincibility = Mathf.Max(invincibility, 15);
        if (onGround)
        {
            ApplyGroundForces();
            angle = 0f;
        }
        else
        {
            if (velocity.x > 0)
            {
                velocity.x -= 0.125f * FPStage.deltaTime;
            }
            else if (velocity.x < 0)
            {
                velocity.x += 0.125f * FPStage.deltaTime;
            }
            if (velocity.y > 0)
            {
                velocity.y -= 0.125f * FPStage.deltaTime;
            }
            else if (velocity.y < 0)
            {
                velocity.y += 0.125f * FPStage.deltaTime;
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
        if (genericTimer < 30)
        {
            //Determine which attack to use
            genericTimer += FPStage.deltaTime;
            // Up selects 0 and down selects 1; left or right selects 2. CheckBoundaries always
            // sets left or right, so without up or down input the choice ends at 2.
            if (input.up)
            {
                specialAttackDirection = 0;
            }
            else if (input.down)
            {
                specialAttackDirection = 1;
            }
            else if (input.left)
            {
                specialAttackDirection = 2;
            }
            else if (input.right)
            {
                specialAttackDirection = 2;
            }
            SetPlayerAnimation("Rolling");
            //Create sparkle FX
            if (Mathf.Repeat(genericTimer, 4) < 1)
            {
                FPStage.CreateStageObject(Sparkle.classID, position.x + (UnityEngine.Random.Range(-24f, 24f)), position.y + (UnityEngine.Random.Range(-24f, 24f)));
            }
        }
        else
        {
            // Case 0 flies diagonally up at 12 and 12, case 1 diagonally down, and case 2
            // horizontally at 18. On the ground, case 2 keeps a faster existing groundVel:
            // groundVel 20 facing right stays 20.
            switch (specialAttackDirection)
            {
                case 0:
                    if (direction == FPDirection.FACING_LEFT)
                    {
                        velocity.x = -12;
                    }
                    else
                    {
                        velocity.x = 12;
                    }
                    velocity.y = 12;
                    onGround = false;
                    break;
                case 1:
                    if (direction == FPDirection.FACING_LEFT)
                    {
                        velocity.x = -12;
                    }
                    else
                    {
                        velocity.x = 12;
                    }
                    velocity.y = -12;
                    onGround = false;
                    break;
                case 2:
                    if (onGround)
                    {
                        if (direction == FPDirection.FACING_LEFT)
                        {
                            groundVel = Mathf.Min(-18, groundVel);
                        }
                        else
                        {
                            groundVel = Mathf.Max(18, groundVel);
                        }
                    }
                    else
                    {
                        if (direction == FPDirection.FACING_LEFT)
                        {
                            velocity.x = -18;
                            velocity.y = 0;
                        }
                        else
                        {
                            velocity.x = 18;
                            velocity.y = 0;
                        }
                    }
                    break;
            }
            // The flame is created off-screen and then tied to this boss through parentBoss.
            BoostFlame newFlame = (BoostFlame)FPStage.CreateStageObject(BoostFlame.classID, -100, -100);
            newFlame.parentBoss = this;
            newFlame.spriteRenderer.sprite = newFlame.defaultSprite;
            genericTimer = 0;
            Action_PlaySoundUninterruptable(sfxBoostLaunch);
            state = State_DragonBoostPt2;
            attackStats = AttackStats_Dragonboost;
            FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);
            return;
        }
        attackStats = AttackStats_Idle;
        if (direction == FPDirection.FACING_LEFT)
        {
            attackKnockback.x = -attackKnockback.x;
        }

        CheckBoundaries();

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// Boost flight for 34 timer units, invincible throughout. The timer and the 3.4-per-unit
    /// energy drain advance only while hitStun is 0 or less. A full boost therefore costs 115.6
    /// energy, and one launched at 100 ends below zero. The boss rebounds off walls and ceilings
    /// and detonates if it leaves walkRange.
    /// </summary>
    private void State_DragonBoostPt2()
    {
        invincibility = Mathf.Max(invincibility, 15);
        if (genericTimer < 34)
        {
            if (hitStun <= 0)
            {
                SetPlayerAnimation("Dragonboost");
                energy -= 3.4f * FPStage.deltaTime;
                genericTimer += FPStage.deltaTime;
            }

            //Bounce on ground
            if (onGround)
            {
                if (direction == FPDirection.FACING_LEFT)
                {
                    if (groundVel > -15)
                    {
                        groundVel = -15;
                    }
                }
                else
                {
                    if (groundVel < 15)
                    {
                        groundVel = 15;
                    }
                }
                if (colliderWall != null && onGroundLastFrame)
                {
                    groundVel = -prevGroundVel;
                    direction ^= FPDirection.FACING_RIGHT;
                    if (velocity.y == 0)
                    {
                        input.specialPress = true;
                    }
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                }
                velocity.y = 0;
                angle = groundAngle;
            }
            //Bounce off walls
            else
            {
                if (colliderWall != null)
                {
                    velocity.x = -prevVelocity.x;
                    direction ^= FPDirection.FACING_RIGHT;
                    if (velocity.y == 0)
                    {
                        input.specialPress = true;
                    }
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                }
                //Bounce off ceiling
                else if (colliderRoof != null)
                {
                    velocity.x = prevVelocity.x;
                    velocity.y = -prevVelocity.y;
                    Action_PlaySoundUninterruptable(sfxBoostRebound);
                }

                if (velocity.x != 0 && state == State_DragonBoostPt2)
                {
                    if (direction == FPDirection.FACING_RIGHT)
                    {
                        // The angle follows the velocity in degrees. Facing left adds 180 and the
                        // result is wrapped to 0..360. For example, velocity (-18, 0) facing left
                        // gives 180 + 180, which wraps to 0.
                        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                    }
                    else
                    {
                        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + 180;
                    }
                    angle = Mathf.Repeat(angle + 360, 360);
                }
            }
            //Create trail effect
            if (hitStun <= 0 && Mathf.Repeat(genericTimer, 2) < 1)
            {
                BoostFlameTrail newTrail = (BoostFlameTrail)FPStage.CreateStageObject(BoostFlameTrail.classID, position.x + (UnityEngine.Random.Range(-24f, 24f)), position.y + (UnityEngine.Random.Range(-24f, 24f)));
                newTrail.parentObject = null;
                if (direction == FPDirection.FACING_LEFT)
                {
                    newTrail.velocity.x = velocity.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 9);
                    newTrail.velocity.y = velocity.y + (Mathf.Sin(Mathf.Deg2Rad * angle) * 9);
                }
                else
                {
                    newTrail.velocity.x = velocity.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 9);
                    newTrail.velocity.y = velocity.y - (Mathf.Sin(Mathf.Deg2Rad * angle) * 9);
                }
                newTrail.angle = angle;
            }
        }
        else
        {
            // After 34 units, angle is reset and the boss returns to running with the jump
            // animation.
            genericTimer = 0;
            angle = 0;
            SetPlayerAnimation("Jumping", 0.25f, 0.25f);
            state = State_Running;
        }

        //Detonate at Walk Boundaries
        if (position.x > start.x + walkRange.right || position.x < start.x + walkRange.left)
        {
            genericTimer = 0f;
            onGround = false;
            angle = 0;
            energy = energy * 0.5f;
            SetPlayerAnimation("GuardAir");
            Action_Guard();
            velocity.x = velocity.x * 0.5f;
            if (velocity.y <= 0)
            {
                velocity.y = velocity.y * 0.25f + 8;
            }
            else
            {
                velocity.y = velocity.y - 4;
            }
            FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 10f);
            // Four sparks fly out diagonally at 45, 135, 225 and 315 degrees with speed 20.
            for (int sparkCount = 0; sparkCount < 4; sparkCount++)
            {
                Spark newSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
                newSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (90 * sparkCount + 45)) * 20;
                newSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (90 * sparkCount + 45)) * 20;
                newSpark.SetAngle();
            }
            Action_PlaySoundUninterruptable(sfxBoostExplosion);
            // The explosion inherits half the current knockback, the enemy invincibility time and
            // this boss's faction, with the boss as parent.
            BoostExplosion newExplosion = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, position.x, position.y);
            newExplosion.attackKnockback.x = attackKnockback.x * .5f;
            newExplosion.attackKnockback.y = attackKnockback.y * .5f;
            newExplosion.attackEnemyInvTime = attackEnemyInvTime;
            newExplosion.parentObject = this;
            newExplosion.faction = faction;
            Action_StopVoice();
        }

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// Cyclone glide. For 80 timer units the boss spins under weakened gravity while its animation
    /// slows toward 0.25 speed. Then it drops back to idle or running.
    /// </summary>
    private void State_Cyclone()
    {
        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
            jumpAbilityFlag = false;
        }
        else
        {
            ApplyAirForces();
            RotatePlayerUpright();
        }

        //Sparkle FX
        if (Mathf.Repeat(genericTimer, 8) < 1)
        {
            FPStage.CreateStageObject(Sparkle.classID, position.x + (UnityEngine.Random.Range(-32f, 32f)), position.y + (UnityEngine.Random.Range(-24f, 24f)));
        }

        // The knockback sign follows horizontal velocity here rather than facing.
        if (velocity.x < 0)
        {
            attackKnockback.x = -attackKnockback.x;
        }

        //Decrease Gravity
        velocity.y += (gravityStrength + 0.225f) * FPStage.deltaTime;
        if (velocity.y < -24)
        {
            velocity.y = -24;
        }
        quadrant = QUADRANT_FLOOR;

        //Slowly Descend While Holding Up
        if (!onGround && input.up && velocity.y < -3)
        {
            velocity.y = -3;
        }

        //Stop Cyclone Animation
        if (genericTimer < 80)
        {
            genericTimer += FPStage.deltaTime;
            SetPlayerAnimation("Cyclone");
            // The tail swings linearly from 20 degrees at timer 0 to -20 at timer 80.
            tail.angle = 20 - (0.5f * genericTimer);
            // While the body animator is above 0.25, it loses 0.01 per unit and the tail animator
            // loses 0.005.
            if (animator.speed > .25f)
            {
                animator.speed -= FPStage.deltaTime * 0.01f;
                childAnimator.speed -= FPStage.deltaTime * 0.005f;
            }
        }
        else
        {
            genericTimer = 0f;
            SetPlayerAnimation("Jumping", 0.5f, 0.5f);

            nextMotion = UnityEngine.Random.Range(0, 1);
            if (nextMotion == 0)
            {
                state = State_Idle;
            }
            else
            {
                state = State_Running;
            }
        }

        CheckBoundaries();

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// Divekick wind-up: 25 timer units of rolling under half gravity, with a warning voice line
    /// partway, then a downward kick.
    /// </summary>
    private void State_DivekickPt1()
    {
        ApplyAirForces();
        velocity.y += (gravityStrength * (0.5f * FPStage.deltaTime));
        if (velocity.y < -24)
        {
            velocity.y = -24;
        }
        quadrant = QUADRANT_FLOOR;

        if (onGround)
        {
            jumpAbilityFlag = false;
        }
        if (genericTimer < 25)
        {
            genericTimer += FPStage.deltaTime;
            SetPlayerAnimation("Rolling");

            //Tell player the attack is coming
            if (genericTimer >= 10 && genericTimer < 20)
            {
                Action_PlayVoiceArray("HardAttack");
                genericTimer += 10;
            }
        }
        else
        {
            // Horizontal speed grows by 2 in the facing direction and is at least 3. Facing right,
            // 5 becomes 7 and -4 becomes 3. Vertical speed then drops by 5.
            if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = Mathf.Min(velocity.x - 2, -3);
            }
            else
            {
                velocity.x = Mathf.Max(velocity.x + 2, 3);
            }
            velocity.y -= 5;
            genericTimer = 0;
            SetPlayerAnimation("Divekick");
            state = State_DivekickPt2;
            attackStats = AttackStats_Divekick;
            Action_PlaySoundUninterruptable(sfxDivekick2);
            return;
        }
        attackStats = AttackStats_Idle;

        CheckBoundaries();

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// Kick in flight until landing. A hit mid-kick shows Divekick2 and sets a 2-unit timer, which
    /// must run out after hit stun ends before the kick animation returns. idleTimer is set to
    /// -fightStanceTime. Landing hands off through nextMotion.
    /// </summary>
    private void State_DivekickPt2()
    {
        ApplyAirForces();
        ApplyGravityForce();
        if (!onGround)
        {
            //Vulnerable
            if (hitStun > 0)
            {
                SetPlayerAnimation("Divekick2");
                genericTimer = 2;
                idleTimer = -fightStanceTime;
            }
            //Still attacking (allow for a moment of recovery)
            else if (genericTimer > 0)
            {
                genericTimer -= FPStage.deltaTime;
            }
            else if (genericTimer <= 0)
            {
                SetPlayerAnimation("Divekick");
            }
        }
        else
        {
            //Transition to idle/run
            nextMotion = UnityEngine.Random.Range(0, 1);
            if (nextMotion == 0)
            {
                state = State_Idle;
            }
            else
            {
                state = State_Running;
            }
        }

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    private void State_Uppercut()
    {
        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// Blink dash wind-up. Horizontal input is cleared, and air gravity still applies. After 20
    /// units, 32 is added to groundVel in the facing direction and guardTime is refreshed to 30.
    /// CheckBoundaries can still change the facing during the wind-up.
    /// </summary>
    private void State_BlinkDashPt1()
    {
        input.left = false;
        input.right = false;
        if (!onGround)
        {
            ApplyAirForces();
            ApplyGravityForce();
        }
        genericTimer += FPStage.deltaTime;
        if (genericTimer >= 20)
        {
            genericTimer = 0;
            guardTime = 30;
            if (direction == FPDirection.FACING_LEFT)
            {
                groundVel -= 32;
            }
            else
            {
                groundVel += 32;
            }
            state = State_BlinkDashPt2;
            Action_PlaySoundUninterruptable(sfxLilacBlink);
        }

        CheckBoundaries();

        //Interact with objects
        InteractWithObjects();

        Process360Movement();
    }

    /// <summary>
    /// The dash itself runs with super armor, vertical speed held at 0 and blink stats, for 4 timer
    /// units or until a wall. On exit the timer is set to -20, so State_Running waits 20 units
    /// before a Dragon Boost and 60 before its next jump.
    /// </summary>
    private void State_BlinkDashPt2()
    {
        SetPlayerAnimation("Blink");
        genericTimer += FPStage.deltaTime;
        superArmor = true;
        if (genericTimer >= 4 || colliderWall != null)
        {
            genericTimer = -20;
            nextMotion = 5;
            state = State_Running;
            Action_StopBlink();
        }
        else
        {
            velocity.y = 0;
            attackStats = AttackStats_Blink;

            //Interact with objects
            InteractWithObjects();

            Process360Movement();
        }
    }

    /// <summary>
    /// Removes the dash boost if speed is still above 8 in the facing direction, then keeps 75%.
    /// Facing right, groundVel 34 becomes 2 and then 1.5, while a speed of 6 just becomes 4.5.
    /// Super armor ends here.
    /// </summary>
    private void Action_StopBlink()
    {
        if (onGround)
        {
            if (direction == FPDirection.FACING_LEFT && groundVel < -8)
            {
                groundVel += 32;
            }
            else if (direction == FPDirection.FACING_RIGHT && groundVel > 8)
            {
                groundVel -= 32;
            }
            groundVel *= 0.75f;
        }
        else
        {
            if (direction == FPDirection.FACING_LEFT && velocity.x < -8)
            {
                velocity.x += 32;
            }
            else if (direction == FPDirection.FACING_RIGHT && velocity.x > 8)
            {
                velocity.x -= 32;
            }
            velocity.x *= 0.75f;
        }
        superArmor = false;
    }

    public void Action_LilacProjectile(RuntimeAnimatorController projectileAnimator)
    {
    }
}
