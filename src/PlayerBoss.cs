/*
 * Runs a boss fighter built from a player-style moveset. Each frame an outside caller runs
 * PlayerBossUpdate, which calls the input delegate and then the current state delegate, holding
 * the state back while hitStun is positive. The same method then runs the attack-stat delegate,
 * applies facing and routes any pending damage. PlayerBossLateUpdate then swaps materials for
 * flashes, ticks the shared timers, lays Neera's ice trail and hands over to the inherited
 * LateUpdate. State methods move the character through the Apply*Forces helpers, which change
 * groundVel, velocity and angle, and they pick animations through SetPlayerAnimation, which drives
 * the body and the optional child sprite together. Start must run before anything else, because it
 * creates the state delegates, the child sprite and the three audio channels that every
 * Action_Play method indexes.
 */
using System;
using UnityEngine;

// Represents a boss character!
public class PlayerBoss : FPBaseEnemy
{
    // Hidden Player Variables
    [HideInInspector] public float inputLock;
    /// <summary>
    /// Set to 16 when ApplyGroundForces starts a skid and set to 0 when the skid ends or the
    /// character accelerates normally; input turns the character only while it is 0.
    /// </summary>
    [HideInInspector] public float skidTimer;
    [HideInInspector] public float pushTimer;
    [HideInInspector] public float genericTimer;
    [HideInInspector] public float idleTimer;
    [HideInInspector] public float voiceTimer;
    int nextIdlePose = 0;

    /// <summary>
    /// Set to 30 by Action_Guard and counted down toward zero by PlayerBossLateUpdate.
    /// </summary>
    [HideInInspector] public float guardTime;

    // Constants
    public const int SHIELD_WOOD = 0;
    public const int SHIELD_EARTH = 1;
    public const int SHIELD_WATER = 2;
    public const int SHIELD_FIRE = 3;
    public const int SHIELD_METAL = 4;

    

    /// <summary>
    /// Per-frame tuning values, each multiplied by FPStage.deltaTime where it is used; topSpeed
    /// only stops input acceleration, while slope forces can push groundVel out to the hard limit
    /// of ±24.
    /// </summary>
    [Header ("Player Physics Stats")]
    // Physics Stats
    public float topSpeed;
    public float acceleration;
    public float deceleration;
    public float airAceleration;
    public float skidDeceleration;
    /// <summary>
    /// A reversal on the floor quadrant starts a skid, and its sound, only when the speed in the
    /// old direction exceeds this value.
    /// </summary>
    public float skidThreshold;
    public float gravityStrength;
    public float jumpStrength;
    /// <summary>
    /// During State_Guard, letting go of jump caps upward velocity to this value once;
    /// jumpReleaseFlag makes sure the cap is applied a single time.
    /// </summary>
    public float jumpRelease;
    public float fightStanceTime;
    [HideInInspector] public bool jumpReleaseFlag = false;
    [HideInInspector] public bool jumpAbilityFlag = false;
    [HideInInspector] public bool inWater = false;
    /// <summary>
    /// When true, neither ground nor air input changes the facing direction.
    /// </summary>
    [HideInInspector] public bool directionLock = false;
    /// <summary>
    /// In Action_Hurt this only suppresses the Hit1/Hit2 animation; hitstun and the switch to
    /// State_Hurt still happen.
    /// </summary>
    [HideInInspector] public bool superArmor = false;
    [HideInInspector] public bool hangingLeftEdge = false;
    [HideInInspector] public bool hangingRightEdge = false;

    // Speed Multiplier
    float speedMultiplier = 1.0f;

    // Interactive Object
    [HideInInspector] public FPBaseObject targetGimmick;
    [HideInInspector] public Vector2 gimmickOffset;


    [Header("Player Info Stats")]
    // Info Stats
    public Vector2 bossActivation;
    /// <summary>
    /// Selects per-character behaviour: Neera's ice trail in PlayerBossLateUpdate, the guard exits
    /// for Milla and Lilac, BIKECAROL's unscaled animation speed, and the mirror-fight badge check
    /// in State_KO.
    /// </summary>
    public BossCharacterID characterID;
    /// <summary>
    /// Prefab copied once in Start into tail; its Animator then follows the body's animation names
    /// through SetPlayerAnimation.
    /// </summary>
    public FPChildSprite childSprite;
    /// <summary>
    /// Lowered by 6 on each freeze-ray shot and set to 0 by Action_NeeraFreeze and
    /// Action_NeeraSlam.
    /// </summary>
    [HideInInspector] public float energy;
    [HideInInspector] public Animator childAnimator;
    public int shieldID;
    /// <summary>
    /// While this is positive, PlayerBossUpdate sends pending damage to Action_ShieldHurt instead
    /// of Action_Hurt.
    /// </summary>
    public int shieldHealth;
    /// <summary>
    /// When set, State_KO spawns a star card with a white burst 80 units above the start position
    /// as the KO bounce begins, provided ItemStarCard's pool type checks out.
    /// </summary>
    public bool hasStarCard;
    /// <summary>
    /// Lets State_KO jump its timer to 500 after the KO settles, which spawns a GuardFlash and
    /// switches the grounded pose to KO_Recover.
    /// </summary>
    public bool recoverAfterKO;

    // Hurting Enemies
    [HideInInspector] public float attackHitstun;
    /// <summary>
    /// The attackStats delegate overwrites attackPower, attackHitstun, attackEnemyInvTime and
    /// attackKnockback on every frame, so assigning them directly lasts only until the next update.
    /// </summary>
    [HideInInspector] public float attackPower;
    [HideInInspector] public float attackEnemyInvTime;
    [HideInInspector] public Vector2 attackKnockback;

    // Stuff like Hitstun and Knockback
    [HideInInspector] public float hitStun;

    // Attacks
    [HideInInspector] public int nextAttack;

    // Child Objects
    [HideInInspector] public bool hideChildObject;

    // Hurtboxes
    [HideInInspector] public float healthDamage;
    /// <summary>
    /// The sign of hurtKnockbackX compared with facing picks Hit1 or Hit2 in Action_Hurt, and
    /// State_KO reuses it as the horizontal speed of the KO bounce.
    /// </summary>
    [HideInInspector] public float hurtKnockbackX;
    [HideInInspector] public float hurtKnockbackY;

    // Mila Special Item
    [HideInInspector] public bool cubeSpawned;

    // Combo Stuff
    [HideInInspector] public bool combo;
    Vector2 bonusPosition;

    // Character Stuff
    [HideInInspector] public int bonusTags;
    float rpm;

    // Special Move Values
    [HideInInspector] public float millaCubeEnergy;

    // Item Usage Stuff
    [HideInInspector] public bool useSpecialItem;

    // Dialog Stuff
    [HideInInspector] public bool isTalking;

    // Button Prompt Stuff
    [HideInInspector] public Vector3 buttonPromptLocation;
    [HideInInspector] public string buttonPromptAction;

    // Other Shit
    [HideInInspector] public bool allowLadderXMovement;
    [HideInInspector] public float healthToFlinch;
    [HideInInspector] public float defrostTimer;

    // Boss Stuff
    [HideInInspector] public Vector2 start;
    [HideInInspector] public bool bossActivated;
    [HideInInspector] public FPPlayer targetPlayer;
    /// <summary>
    /// Instance made from childSprite in Start; it is never parented to this object's transform,
    /// and PlayerBossUpdate forces its local scale back to one every frame.
    /// </summary>
    [HideInInspector] public FPChildSprite tail;
    

    /// <summary>
    /// SetPlayerAnimation disables hbAttack on every animation change, so an attack hitbox never
    /// carries over into the next animation and has to be switched on again by whatever needs it.
    /// </summary>
    [Header("Player Hitboxes")]
    // Hitboxes
    public FPHitBox hbAttack;
    public FPHitBox hbHurt;
    public FPHitBox hbTouch;

    /// <summary>
    /// When silent is true, all the Action_Play methods, the Neera projectile actions and
    /// Action_ForwardDash return at once without any effect.
    /// </summary>
    [Header("Player Sound FX")]
    // Sound Stuff
    public bool silent;
    public AudioClip sfxJump;
    public AudioClip sfxSkid;
    public AudioClip sfxHurt;
    public AudioClip sfxKO;
    public AudioClip sfxShieldBlock;
    public AudioClip sfxShieldHit;
    public AudioClip sfxShieldBreak;

    /// <summary>
    /// Clips are picked at random by Action_PlayVoiceArray, Action_Hurt (vaHit) and
    /// Action_PlaySoundCarolAttack (vaExtra); each array that gets used must hold at least one
    /// entry, because index 0 is read even when the array is empty.
    /// </summary>
    [Header("Voice Sound FX")]
    // Voice Banks
    public AudioClip[] vaAttack;
    public AudioClip[] vaHardAttack;
    public AudioClip[] vaSpecialA;
    public AudioClip[] vaSpecialB;
    public AudioClip[] vaHit;
    public AudioClip vaKO;
    public AudioClip[] vaRevive;
    public AudioClip[] vaStart;
    public AudioClip[] vaClear;
    public AudioClip[] vaExtra;

    [Header("Theme Song")]
    // BGM
    public AudioClip bgmBoss;

    [Header("Dialog Sprites")]
    // Dialog Sprites
    public Sprite talkSprite1;
    public Sprite talkSprite2;
    public Sprite talkSprite3;
    public Sprite talkSprite4;

    [Header("Debris Sprites")]
    // Debris Sprites
    public Sprite[] debrisSprites = new Sprite[4];

    // Values to help spawn player effects!(Little gems, rings, etc.)
    [HideInInspector] public int specialAttackDirection;
    [HideInInspector] public int boostCount;
    /// <summary>
    /// Offsets from the transform position; OnDrawGizmosSelected marks this point only when either
    /// offset is non-zero.
    /// </summary>
    [HideInInspector] public float effectSpawnX;
    [HideInInspector] public float effectSpawnY;

    // State Values
    [HideInInspector] public FPPlayerInput input;
    /// <summary>
    /// Called first in each PlayerBossUpdate, before the state, so the state acts on this frame's
    /// input.
    /// </summary>
    public FPObjectState inputMethod;

    /// <summary>
    /// Start sets this to AttackStats_Idle, and it runs on every PlayerBossUpdate, hitstun
    /// included, so the attack numbers always match the attack that is currently set.
    /// </summary>
    public FPObjectState attackStats;

    // Animation Variables
    [HideInInspector] public Animator animator;
    /// <summary>
    /// Name last passed to SetPlayerAnimation; calling it again with the same name is ignored, so
    /// states can ask for their animation every frame without restarting it.
    /// </summary>
    [HideInInspector] public string currentAnimation;
    /// <summary>
    /// Hysteresis boundary for ApplyGroundAnimation: it becomes topSpeed while walking and topSpeed
    /// - 1 while running, so a speed near topSpeed doesn't flip between the two animations.
    /// </summary>
    float runThreshold;

    // Blink Effect
    [HideInInspector] public float flashTime;
    /// <summary>
    /// True while a flash or hit material replaces the outline material, so the update methods put
    /// the outline back exactly once when the effect ends.
    /// </summary>
    bool flashing = false;
    [HideInInspector] public Renderer render;
    [HideInInspector] public SpriteRenderer spriteRenderer;

    [HideInInspector] public int attackSfx = 5;
    /// <summary>
    /// Reset to -1 by PlayerBossUpdate just before it calls Action_Hurt.
    /// </summary>
    [HideInInspector] public int damageType = -1;

    // Audio Emitter Stuff
    const int CHANNEL_VOICE = 0;
    const int CHANNEL_ATTACKSFX = 1;
    const int CHANNEL_SFX = 2;
    /// <summary>
    /// Indexed by the CHANNEL_ constants; voice lines, attack sounds and other sounds each get
    /// their own AudioSource, so stopping or restarting one group leaves the others playing.
    /// </summary>
    [HideInInspector] public AudioSource[] audioChannel;

    // Draws the hitboxes in the editor while the object is selected.
    void OnDrawGizmosSelected()
    {
        // Each hitbox stores left/right/top/bottom offsets from the transform, and each is drawn
        // as four lines in world space; start and end are reused for every line.
        Vector3 start = new Vector3(0, 0, 0);
        Vector3 end = new Vector3(0, 0, 0);

        // Draw Attack Hitbox
        if (hbAttack.visible == true)
        {
            // Attack box in red, drawn as its top edge, bottom edge, left side and right side.
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1);

            start.x = transform.position.x + hbAttack.left;
            end.x = transform.position.x + hbAttack.right;
            start.y = transform.position.y + hbAttack.top;
            end.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbAttack.left;
            end.x = transform.position.x + hbAttack.right;
            start.y = transform.position.y + hbAttack.bottom;
            end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbAttack.left;
            end.x = transform.position.x + hbAttack.left;
            start.y = transform.position.y + hbAttack.top;
            end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbAttack.right;
            end.x = transform.position.x + hbAttack.right;
            start.y = transform.position.y + hbAttack.top;
            end.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(start, end);
        }

        // Draw Weakpoint Hitbox
        if (hbWeakpoint.visible == true)
        {
            // Weakpoint box in green, drawn the same way as the attack box.
            Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1);

            start.x = transform.position.x + hbWeakpoint.left;
            end.x = transform.position.x + hbWeakpoint.right;
            start.y = transform.position.y + hbWeakpoint.top;
            end.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbWeakpoint.left;
            end.x = transform.position.x + hbWeakpoint.right;
            start.y = transform.position.y + hbWeakpoint.bottom;
            end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbWeakpoint.left;
            end.x = transform.position.x + hbWeakpoint.left;
            start.y = transform.position.y + hbWeakpoint.top;
            end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbWeakpoint.right;
            end.x = transform.position.x + hbWeakpoint.right;
            start.y = transform.position.y + hbWeakpoint.top;
            end.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
        }

        // Draw Touch Hitbox
        if (hbTouch.visible == true)
        {
            // Touch box in blue.
            Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 1);

            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.bottom;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbTouch.left;
            end.x = transform.position.x + hbTouch.left;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);

            start.x = transform.position.x + hbTouch.right;
            end.x = transform.position.x + hbTouch.right;
            start.y = transform.position.y + hbTouch.top;
            end.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(start, end);
        }

        // Draw Effect Spawn Location
        if (effectSpawnX != 0 || effectSpawnY != 0)
        {
            // Effect spawn point shown as a cyan wire sphere with radius 3.
            Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 1);

            Gizmos.DrawWireSphere(new Vector3(transform.position.x + effectSpawnX, transform.position.y + effectSpawnY, transform.position.z), 3);
        }
    }

    /// <summary>
    /// Sets up everything the update and action methods depend on; any Action_Play call made before
    /// this runs would index an audioChannel array that doesn't exist yet.
    /// </summary>
    protected void Start()
    {
        // Base FPEnemy Start, Sets Up Variables
        base.Start();

        // State and Object Setup
        state = new FPObjectState(State_Init);
        // State_Init does nothing, so the boss stays still until something assigns it a real
        // state.
        attackStats = new FPObjectState(AttackStats_Idle);

        // Generic Value Setup
        jumpReleaseFlag = false;
        jumpAbilityFlag = false;

        // Spawn position kept for later; State_KO drops the star card relative to it rather than
        // relative to where the boss fell.
        start.x = transform.position.x;
        start.y = transform.position.y;

        // Set Up Child Object, If Applicable
        if (childSprite != null)
        {
            // A separate instance with parentObject pointing back here; childAnimator is cached so
            // SetPlayerAnimation can mirror animation names onto it.
            tail = Instantiate(childSprite);

            tail.parentObject = this;
            childAnimator = tail.GetComponent<Animator>();
        }

        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        render = GetComponent<Renderer>();

        // Audio Emitter Setup
        audioChannel = new AudioSource[3]; // Create Sound Channels
        // Three child objects, one AudioSource each, all starting at the sound-effects volume; the
        // voice channel is switched to the voice volume right after the loop.
        for (int i = 0; i < 3; i++)
        {
            var snd = new GameObject("PlayerAudioSource");
            snd.transform.parent = gameObject.transform;
            audioChannel[i] = snd.AddComponent<AudioSource>();
            audioChannel[i].volume = FPSaveManager.volumeSfx;
            snd.AddComponent<AudioCheck>();
        }
        audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices; // Voices have seperate volume
    }

    /// <summary>
    /// One frame of boss logic, called from outside. The order matters: input comes first, then
    /// either the hitstun countdown or the state (never both), then attack stats, facing, damage,
    /// and finally the flash trigger.
    /// </summary>
    public void PlayerBossUpdate()
    {
        // Run Input Methods, Usually Auto-Runs
        if (inputMethod != null)
        {
            inputMethod();
        }

        // Do nothing if in hitstun...
        if (hitStun > 0)
        {
            // A frame that counts down hitstun runs no state at all, so movement freezes for the
            // whole hitstun; hitStun 20 with deltaTime 1 freezes it for 20 frames.
            hitStun -= FPStage.deltaTime;
        }
        else if (FPStage.objectsRegistered) // Force players to be frozen during countdown.
            if (state != null) // Run current state
            {
                // States run only once FPStage.objectsRegistered is true, which keeps the boss
                // frozen until the stage has its objects registered.
                state();
            }
        
        // Run Attack Stats
        if(attackStats != null)
        {
            // Runs even during hitstun and before stage registration, so the attack numbers stay
            // current.
            attackStats();
        }

        // Sprite Y Rotation
        if (direction == FPDirection.FACING_LEFT)
        {
            // Facing is shown by mirroring scale.x, with -1 for left and 1 for right, rather than
            // by flipping the sprite.
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }

        // Interpret Damage
        if (healthDamage > 0)
        {
            // Any positive healthDamage triggers a reaction on this frame: the shield takes it
            // while shieldHealth is positive, otherwise the boss gets the normal hurt reaction.
            if (shieldHealth > 0)
            {
                Action_ShieldHurt();
            }
            else
            {
                damageType = -1;
                Action_Hurt();
            }
        }

        // Child Object Fix
        if (tail != null)
        {
            tail.transform.localScale = Vector3.one;
        }

        // Invulnerability Flash
        if (invincibility > 5)
        {
            // While invincibility is above 5, a flash is restarted whenever invincibility mod 4 is
            // below 1; for example 12.5 gives 0.5, so flashTime becomes 2, and at 14.5 the
            // remainder is 2.5, so no flash is started.
            if (Mathf.Repeat(invincibility, 4) < 1)
            {
                flashTime = 2;
            }
        }
    }

    /// <summary>
    /// Visual, timer and per-character work that runs after PlayerBossUpdate, ending with the
    /// inherited LateUpdate. Hitstun flashing takes priority over the KO state, and the KO state
    /// takes priority over the normal flash in ShaderUpdate.
    /// </summary>
    public void PlayerBossLateUpdate()
    {
        // Shader Effects During Special States
        if (hitStun > 0)
        {
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;

                if (flashing == false)
                {
                    // The first hitstun frame with flashTime left switches to the hit material.
                    // After that, flashTime mod 7.5 picks the material: below 2.5 the hit
                    // material, above 5 the second hit material, otherwise the outline. For
                    // example 6.0 mod 7.5 is 6.0, which gives the second hit material.
                    render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                    flashing = true;
                }
                else if (flashTime % 7.5f < 2.5f)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
                }
                else if (flashTime % 7.5f > 5.0f)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
                }
                else
                {
                    render.material = FPResources.material[FPResources.MATERIAL_OUTLINE];
                }
            }
            else if (flashing == true)
            {
                // Flash time has run out while still in hitstun, so the outline material comes
                // back and flashing is cleared.
                render.material = FPResources.material[FPResources.MATERIAL_OUTLINE];
                flashing = false;
            }
        }
        else if (state == new FPObjectState(State_KO))
        {
            // Comparing delegates checks both target and method, so a new FPObjectState built from
            // State_KO equals the stored state only when this object is in State_KO. In that state
            // the normal flash is skipped and any flash material is cleared.
            if (flashing == true)
            {
                render.material = FPResources.material[FPResources.MATERIAL_OUTLINE];
                flashing = false;
            }
        }
        else
        {
            ShaderUpdate();
        }

        // Zero-Out Health
        if (health < 0)
        {
            // Health is floored at 0 so that damage larger than the remaining health doesn't leave
            // a negative value.
            health = 0;
        }

        // Ticking Timers
        if (invincibility > 0)
        {
            // Each positive timer moves down by deltaTime and can end slightly below zero; nothing
            // here clamps it.
            invincibility -= FPStage.deltaTime;
        }
        if(guardTime > 0)
        {
            guardTime -= FPStage.deltaTime;
        }
        if(voiceTimer > 0)
        {
            voiceTimer -= FPStage.deltaTime;
        }
        // Stop talking
        else
        {
            // isTalking blocks both voice methods, so it is cleared whenever voiceTimer has run
            // out.
            isTalking = false;
        }
        if (idleTimer < 0)
        {
            // A negative idleTimer counts up toward zero; State_Guard checks for a negative value
            // when it picks Milla's fight stance.
            idleTimer += FPStage.deltaTime;
        }

        // If receiving a child object, it stops. This happens during some animations, so set it up here.
        if (childAnimator != null)
        {
            if (hideChildObject)
            {
                // Hidden every frame while hideChildObject is set; SetPlayerAnimation switches the
                // child on again at the next animation change, and this check hides it once more.
                childAnimator.gameObject.SetActive(false);
            }
        }

        switch(characterID)
        {
            case BossCharacterID.LILAC:
                break;
            case BossCharacterID.CAROL:
                break;
            case BossCharacterID.MILLA:
                break;
            case BossCharacterID.NEERA:
                // On the ground above speed 14, Neera spawns an IceFloor every frame, placed 32
                // units down the boss's rotated down axis. At angle 0 that is (x, y - 32); at
                // angle 90 it is (x + 32, y).
                if(onGround && Mathf.Abs(groundVel) > 14)
                {
                    IceFloor iceFloor = (IceFloor)FPStage.CreateStageObject(IceFloor.classID, position.x + Mathf.Sin(Mathf.Deg2Rad*angle) * 32, position.y + Mathf.Cos(Mathf.Deg2Rad * angle) * -32);
                    iceFloor.angle = angle;
                    iceFloor.parentSpeed = Mathf.Abs(groundVel);
                    iceFloor.genericTimer = 0;
                }
                break;
        }

        // Update Audio Channel Settings
        audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices; // Voices have seperate volume

        // Voice volume is applied again every frame, so a change to the voice setting takes effect
        // during the fight. The inherited LateUpdate is called last so that it sees all the
        // changes made above.
        LateUpdate();
    }

    // Called by inherited instances of this class.
    public void SetPlayerAnimation(string aniName, float aniPos = 0, float aniChildPos = 0)
    {
        // Does nothing when the name matches currentAnimation. On a change it resets both
        // animators to speed 1 and disables hbAttack before starting the new state.
        if (currentAnimation != aniName)
        {
            currentAnimation = aniName;

            animator.SetSpeed(1);
            hbAttack.enabled = false;

            // An aniPos of 0 uses the plain Play call; any other value starts the animation at
            // that normalized time, for example 0.5 for the middle.
            if (aniPos == 0)
            {
                animator.Play(aniName);
            }
            else
            {
                animator.Play(aniName, -1, aniPos);
            }

            if (childAnimator != null)
            {
                childAnimator.gameObject.SetActive(true);
                // The child plays the same-named state only if its controller has one; otherwise
                // the child is hidden, so a body animation with no child version hides the tail.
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
    }

    public void SetChildAnimatorSpeed(float newSpeed)
    {
        if (childAnimator != null)
        {
            childAnimator.SetSpeed(newSpeed);
        }
    }

    /// <summary>
    /// Turns held input, slope and friction into groundVel for one frame on the ground. Callers
    /// convert groundVel into movement themselves; this method only clears onGround when the boss
    /// has to drop off a wall or ceiling.
    /// </summary>
    public void ApplyGroundForces()
    {
        if (inputLock > 0)
        {
            inputLock -= FPStage.deltaTime;
            // While inputLock is positive, input and friction are ignored and only a gentler slope
            // pull acts, until the lock counts down to zero.
            groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
        }
        else
        {
            // Walking code!
            if (input.left)
            {
                if (groundVel > -topSpeed*speedMultiplier)
                {
                    // Holding left while moving right counts as a reversal. On the floor quadrant
                    // above skidThreshold a skid starts, and its sound plays only if no skid was
                    // already running, so holding the input doesn't restart the sound every frame.
                    if (groundVel > 0)
                    {
                        if (quadrant == QUADRANT_FLOOR && groundVel > skidThreshold)
                        {
                            if (skidTimer < 1)
                            {
                                Action_PlaySoundUninterruptable(sfxSkid);
                            }
                            skidTimer = 16; // Start Skid
                        }
                        // Once the remaining speed is smaller than one skid step, the boss turns
                        // around at skidDeceleration instead of crossing zero by a random amount.
                        // For example, with skidDeceleration 0.5 and groundVel 0.3, groundVel
                        // becomes -0.5 and the skid ends.
                        if (groundVel < skidDeceleration)
                        {
                            groundVel = -skidDeceleration;
                            skidTimer = 0; // Cancel Skid
                        }
                        else
                        {
                            groundVel -= skidDeceleration * FPStage.deltaTime;
                        }
                    }
                    else
                    {
                        groundVel -= acceleration * FPStage.deltaTime;
                        skidTimer = 0; // Cancel Skid
                        // From standstill on the floor, and until the speed reaches 3, the extra
                        // 8× term makes acceleration 9× in total; with acceleration 0.1 and
                        // deltaTime 1, groundVel goes from 0 to -0.9 in one frame.
                        if (quadrant == QUADRANT_FLOOR && groundVel > -3)
                        {
                            groundVel -= (acceleration*8) * FPStage.deltaTime;
                        }
                    }
                }
                // Facing turns only when no skid is running and direction isn't locked, so the
                // boss keeps facing forward during the skid animation.
                if (skidTimer == 0 && directionLock == false)
                {
                    direction = FPDirection.FACING_LEFT;
                }
            }
            if (input.right)
            {
                if (groundVel < topSpeed*speedMultiplier)
                {
                    if (groundVel < 0)
                    {
                        if (quadrant == QUADRANT_FLOOR && groundVel < -skidThreshold)
                        {
                            if (skidTimer < 1)
                            {
                                Action_PlaySoundUninterruptable(sfxSkid);
                            }
                            skidTimer = 16; // Start Skid
                        }
                        if (groundVel > -skidDeceleration)
                        {
                            groundVel = skidDeceleration;
                            skidTimer = 0; // Cancel Skid
                        }
                        else
                        {
                            groundVel += skidDeceleration * FPStage.deltaTime;
                        }
                    }
                    else
                    {
                        groundVel += acceleration * FPStage.deltaTime;
                        skidTimer = 0; // Cancel Skid
                        if (quadrant == QUADRANT_FLOOR && groundVel < 3)
                        {
                            groundVel += (acceleration * 8) * FPStage.deltaTime;
                        }
                    }
                }
                if (skidTimer == 0 && directionLock == false)
                {
                    direction = FPDirection.FACING_RIGHT;
                }
            }
            // Rolling/Slope Code
            if (groundVel > 0)
            {
                // The slope pull is sin(groundAngle) times a factor: -0.234375 at or above top
                // speed and -0.115722 below it. A groundVel of exactly 0 uses the negative-side
                // branch, which gives the same result.
                if (groundVel >= topSpeed * speedMultiplier)
                {
                    groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
                }
                else
                {
                    groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;
                }
                // Hard limit of ±24 on groundVel, whatever slopes or dashes have added.
                if (groundVel > 24f)
                {
                    groundVel = 24f;
                }
            }
            else
            {
                if (groundVel <= -topSpeed * speedMultiplier)
                {
                    groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
                }
                else
                {
                    groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;
                }
                if (groundVel < -24f)
                {
                    groundVel = -24f;
                }
            }
            if (input.left == false && input.right == false)
            {
                // With no input on a steep wall section (between 45 and 90 degrees, or between 270
                // and 315) and speed below 3, the 30-frame input lock takes over so the boss
                // slides off rather than standing on the wall.
                if (groundAngle > 270 && groundAngle < 315)
                {
                    if (groundVel > -3 && groundVel < 3)
                    {
                        // Auto-Runoff
                        inputLock = 30;
                    }
                }
                else if (groundAngle > 45 && groundAngle < 90)
                {
                    if (groundVel > -3 && groundVel < 3)
                    {
                        // Auto-Runoff
                        inputLock = 30;
                    }
                }
                // Floor friction with no input is deceleration × 4, plus deceleration × 2 more
                // once the speed is 3 or below, and the result is clamped at zero. For example,
                // with deceleration 0.1 and deltaTime 1, groundVel 2 drops to 1.6, then to 1.4 on
                // the same frame.
                if (quadrant == QUADRANT_FLOOR)
                {
                    if (groundVel > 0)
                    {
                        groundVel -= deceleration * 4 * FPStage.deltaTime;
                        if (groundVel <= 3)
                        {
                            groundVel -= (deceleration * 2) * FPStage.deltaTime;
                        }
                        if (groundVel < 0)
                        {
                            groundVel = 0;
                        }
                    }
                    else
                    {
                        groundVel += deceleration * 4 * FPStage.deltaTime;
                        if (groundVel >= -3)
                        {
                            groundVel += (deceleration * 2) * FPStage.deltaTime;
                        }
                        if (groundVel > 0)
                        {
                            groundVel = 0;
                        }
                    }
                }
                else if (groundVel > 0)
                {
                    // Off the floor quadrant, friction is plain deceleration, so speed on walls
                    // and ceilings lasts longer.
                    groundVel -= deceleration * FPStage.deltaTime;
                    if (groundVel < 0)
                    {
                        groundVel = 0;
                    }
                }
                else
                {
                    groundVel += deceleration * FPStage.deltaTime;
                    if (groundVel > 0)
                    {
                        groundVel = 0;
                    }
                }
            }
            // On any angle from 90 to 270 (walls and ceiling) with less than 0.75 speed, groundVel
            // becomes an air velocity along the surface and the boss leaves the ground. This check
            // is skipped while inputLock is active.
            if (groundAngle <= 270 && groundAngle >= 90)
                if (Mathf.Abs(groundVel) < 0.75f)
                {
                    velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
                    velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
                    groundAngle = 0;
                    onGround = false;
                }
        }
    }

    /// <summary>
    /// Air steering for one frame. Speed above topSpeed in the held direction is never cut by
    /// input, but input still turns the facing.
    /// </summary>
    public void ApplyAirForces()
    {
        // Lose Horizontal Control
        if (velocity.y < 6 && velocity.y > 0)
        {
            if (Mathf.Abs(velocity.x) > 3)
            {
                // While rising slowly (vertical speed between 0 and 6) above horizontal speed 3,
                // horizontal speed loses 1/32 of itself per unit of deltaTime; for example 8
                // becomes 7.75.
                velocity.x -= (velocity.x - (velocity.x * 0.96875f)) * FPStage.deltaTime;
            }
        }

        // Give Horizontal Control Back
        if (velocity.x > -topSpeed*speedMultiplier)
        {
            // Left input adds airAceleration, plus twice that again while velocity.x is above -3,
            // so turning around in the air is three times faster than steering at speed.
            if (input.left)
            {
                velocity.x -= airAceleration * FPStage.deltaTime;
                if (velocity.x > -3)
                {
                    velocity.x -= (airAceleration*2) * FPStage.deltaTime;
                }
                if (directionLock == false)
                {
                    direction = FPDirection.FACING_LEFT;
                }
            }
        }
        else if (input.left && directionLock == false)
        {
            // Already at or past top speed to the left: holding left only turns the facing.
            direction = FPDirection.FACING_LEFT;
        }
        if (velocity.x < topSpeed*speedMultiplier)
        {
            if (input.right)
            {
                velocity.x += airAceleration * FPStage.deltaTime;
                if (velocity.x < 3)
                {
                    velocity.x += (airAceleration*2) * FPStage.deltaTime;
                }
                if (directionLock == false)
                {
                    direction = FPDirection.FACING_RIGHT;
                }
            }
        }
        else if (input.right && directionLock == false)
        {
            direction = FPDirection.FACING_RIGHT;
        }
    }

    /// <summary>
    /// Gravity is skipped while hitStun is positive. Vertical speed is clamped only from below at
    /// -24, the same limit used for ground speed.
    /// </summary>
    public void ApplyGravityForce()
    {
        if (hitStun <= 0)
        {
            velocity.y += gravityStrength * FPStage.deltaTime;
        }
        if (velocity.y < -24)
        {
            velocity.y = -24;
        }
        // An airborne boss is always treated as on the floor quadrant, and its tilt eases back
        // toward upright.
        quadrant = QUADRANT_FLOOR;

        // Make sure angle is reset to 0 during air time
        RotatePlayerUpright();
    }

    /// <summary>
    /// Replaces jump physics while in water: down sinks by 0.5 per unit of deltaTime to a limit of
    /// -4, up or held jump rises toward exactly 4, and with no input the boss slows its rise by 0.3
    /// or sinks by 0.05, never falling faster than -3.
    /// </summary>
    public void ApplyWaterForces()
    {
        // Water fights against your jumps
        jumpAbilityFlag = false;

        // Move the player downwards
        if (input.down)
        {
            velocity.y -= 0.5f * FPStage.deltaTime;
            if (velocity.y < -4)
            {
                velocity.y = -4;
            }
        }
        // Move the player upwards
        else if (input.up || input.jumpHold)
        {
            // Below 4 the rise speeds up until it reaches 4; above 4 it slows down by 0.3 until it
            // settles at 4.
            if (velocity.y <= 4)
            {
                velocity.y += 0.5f * FPStage.deltaTime;
                if (velocity.y > 4)
                {
                    velocity.y = 4;
                }
            }
            else
            {
                velocity.y -= 0.3f * FPStage.deltaTime;
                if (velocity.y < 4)
                {
                    velocity.y = 4;
                }
            }
        }
        // Float up regularly while not submerged
        else
        {
            // With no input, the downward drift makes the boss sink slowly instead of float.
            if (velocity.y > 0)
            {
                velocity.y -= 0.3f * FPStage.deltaTime;
            }
            else
            {
                velocity.y -= 0.05f * FPStage.deltaTime;
            }
            if (velocity.y < -3)
            {
                velocity.y = -3;
            }
        }
    }

    /// <summary>
    /// Turns angle by 6 per unit of deltaTime toward the nearer of 0 or 360, the two values for
    /// upright. For example 190 rises to 196 and 10 drops to 4, and each stops exactly at its end
    /// value.
    /// </summary>
    public void RotatePlayerUpright()
    {
        // Reset Walls
        if (angle < 180)
        {
            if (angle > 0)
            {
                angle -= 6 * FPStage.deltaTime;
            }
            if (angle < 0)
            {
                angle = 0;
            }
        }
        else
        {
            if (angle < 360)
            {
                angle += 6 * FPStage.deltaTime;
            }
            if (angle > 360)
            {
                angle = 360;
            }
        }
    }

    /// <summary>
    /// Normal (non-hitstun) flash: uses the flash material while flashTime is left, then puts the
    /// outline back once.
    /// </summary>
    public void ShaderUpdate()
    {
        // Unity's overloaded comparison makes a destroyed object equal null, so a destroyed boss
        // leaves its material alone.
        if (this != null)
        {
            // Timers
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;

                if (flashing == false)
                {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing == true)
            {
                render.material = FPResources.material[FPResources.MATERIAL_OUTLINE];
                flashing = false;
            }
        }
    }

    /// <summary>
    /// Chooses walk, run or top-speed animation from groundVel and scales its speed. BIKECAROL
    /// keeps whatever animator speed it has, except for the top-speed case, which always sets 1.
    /// </summary>
    public void ApplyGroundAnimation()
    {
        if (groundVel > 0)
        {
            // Moving right while facing left with only right held: this frame only turns the boss,
            // and the animation is chosen on a later frame.
            if (direction == FPDirection.FACING_LEFT && input.right && !input.left)
            {
                direction = FPDirection.FACING_RIGHT;
            }
            else if (groundVel > 14)
            {
                this.SetPlayerAnimation("TopSpeed");
                animator.SetSpeed(1);
            }
            else if (groundVel < runThreshold)
            {
                this.SetPlayerAnimation("Walking");
                // Walking plays faster with speed: at groundVel 4 the animator runs at 1 + 4 ×
                // 0.25 = 2.
                if (characterID != BossCharacterID.BIKECAROL) animator.SetSpeed(1+(groundVel * 0.25f));
                // With topSpeed 8, walking switches to running at 8, and running drops back to
                // walking only below 7.
                runThreshold = topSpeed;
            }
            else
            {
                this.SetPlayerAnimation("Running");
                // Running speeds up past top speed: with topSpeed 8, groundVel 10 gives 1 + 2 ×
                // 0.125 = 1.25.
                if (characterID != BossCharacterID.BIKECAROL) animator.SetSpeed(1 + ((groundVel - topSpeed) * 0.125f));
                runThreshold = topSpeed - 1;
            }
        }
        else if (groundVel < 0)
        {
            if (direction == FPDirection.FACING_RIGHT && input.left && !input.right)
            {
                direction = FPDirection.FACING_LEFT;
            }
            else if (groundVel < -14)
            {
                this.SetPlayerAnimation("TopSpeed");
                animator.SetSpeed(1);
            }
            else if (groundVel > -runThreshold)
            {
                this.SetPlayerAnimation("Walking");
                if (characterID != BossCharacterID.BIKECAROL) animator.SetSpeed(1-(groundVel * 0.25f));
                runThreshold = topSpeed;
            }
            else
            {
                this.SetPlayerAnimation("Running");
                if (characterID != BossCharacterID.BIKECAROL) animator.SetSpeed(1 + ((-groundVel - topSpeed) * 0.125f));
                runThreshold = topSpeed - 1;
            }
        }
        else
        {
            // Exactly zero ground speed shows the fight stance.
            this.SetPlayerAnimation("FightStance");
        }
    }
    #region Miscellaneous Commands
    /// <summary>
    /// Starts a guard: State_Guard takes over on the next state update, guardTime is set to 30, and
    /// invincibility is raised to at least 20 without cutting a longer one short.
    /// </summary>
    public void Action_Guard()
    {
        genericTimer = 0;
        state = State_Guard;
        guardTime = 30;
        invincibility = Mathf.Max(invincibility, 20);
    }

    public void Action_ScreenShake(float s)
    {
        // Max keeps a stronger shake that is already running instead of replacing it with a weaker
        // one.
        FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, s);
    }

    public void Action_SoftJump()
    {
    }

    public void Action_BoostBreakerShockwave()
    {
    }
    public void Action_MillaCubeSpawn()
    {
    }

    public void Action_MillaShieldSpawn()
    {
    }

    /// <summary>
    /// Fires a shot 32 units ahead along the boss's rotated facing axis and 8 units along its
    /// rotated up axis, moving at 20. At angle 0 facing right it spawns at (x + 32, y + 8) with
    /// velocity (20, 0); facing left gives (x - 32, y + 8) and (-20, 0).
    /// </summary>
    public void Action_NeeraProjectile(RuntimeAnimatorController projectileAnimator)
    {
        if (silent)
        {
            return;
        }
        ProjectileBasic projectile;
        float ix = 8;
        // The crouching attack fires from 8 units below instead of 8 above.
        if (currentAnimation == "CrouchAttack_Loop")
        {
            ix = -8;
        }
        if (direction == FPDirection.FACING_LEFT)
        {
            projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + Mathf.Sin(Mathf.Deg2Rad * angle) * ix, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * ix) - (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
            projectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -20;
            projectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -20;
        }
        else
        {
            projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + Mathf.Sin(Mathf.Deg2Rad * angle) * ix, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * ix) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
            projectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 20;
            projectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 20;
        }
        projectile.animatorController = projectileAnimator;
        projectile.animator = projectile.GetComponent<Animator>();
        projectile.animator.runtimeAnimatorController = projectile.animatorController;
        projectile.direction = direction;
        projectile.angle = angle;
        projectile.explodeType = FPExplodeType.WHITEBURST;
        projectile.sfxExplode = null;
        projectile.parentObject = this;
        projectile.faction = faction;
    }

    /// <summary>
    /// Fires a shot from the boss's centre along its rotated up axis at 16 (velocity (0, 16) at
    /// angle 0). It also shakes the camera, adds a random sparkle within 60 units, adds two
    /// mirrored sparks, costs 6 energy, and may start hitstun.
    /// </summary>
    public void Action_NeeraFreezeRay(RuntimeAnimatorController projectileAnimator)
    {
        if (silent)
        {
            return;
        }
        ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
        projectile.velocity.x = Mathf.Sin(Mathf.Deg2Rad * angle) * -16;
        projectile.velocity.y = Mathf.Cos(Mathf.Deg2Rad * angle) * 16;
        projectile.animatorController = projectileAnimator;
        projectile.animator = projectile.GetComponent<Animator>();
        projectile.animator.runtimeAnimatorController = projectile.animatorController;
        projectile.direction = direction;
        projectile.angle = angle;
        projectile.explodeType = FPExplodeType.WHITEBURST;
        projectile.sfxExplode = null;
        projectile.parentObject = this;
        projectile.faction = faction;
        projectile.GetComponent<SpriteRenderer>().sortingOrder = 1;
        FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 4);
        // Sparkle placed at a random offset of up to ±60 on each axis.
        FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-60f, 60f), position.y + UnityEngine.Random.Range(-60f, 60f));

        // f is a random distance from -60 to -30 along the surface and speed a random value from
        // 10 to 30; each spark is launched f/4 degrees off the up axis. For example f = -40 tilts
        // it by +10 degrees, and the second spark uses +40, which tilts it by -10.
        float f = UnityEngine.Random.Range(-60f, -30f);
        float speed = UnityEngine.Random.Range(10f, 30f);
        float xOff = Mathf.Sin(Mathf.Deg2Rad * (angle - (f * 0.25f))) * -speed;
        float yOff = Mathf.Cos(Mathf.Deg2Rad * (angle - (f * 0.25f))) * speed;
        Spark s = (Spark)FPStage.CreateStageObject(Spark.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * f + xOff, position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * f + yOff);
        s.velocity.x = xOff;
        s.velocity.y = yOff;
        s.scale.x = 0.5f;
        s.scale.y = 0.5f;
        s.SetAngle();

        // The second spark mirrors the first across the firing line by flipping f and reusing the
        // same speed.
        f = -f;
        xOff = Mathf.Sin(Mathf.Deg2Rad * (angle - (f * 0.25f))) * -speed;
        yOff = Mathf.Cos(Mathf.Deg2Rad * (angle - (f * 0.25f))) * speed;
        Spark s2 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * angle) * f + xOff, position.y + Mathf.Sin(Mathf.Deg2Rad * angle) * f + yOff);
        s2.velocity.x = xOff;
        s2.velocity.y = yOff;
        s2.scale.x = 0.5f;
        s2.scale.y = 0.5f;
        s2.SetAngle();

        energy -= 6;
        // Recoil: without existing hitstun, the shot freezes the boss's state for attackHitstun
        // frames, since PlayerBossUpdate skips states during hitstun.
        if (hitStun <= 0) hitStun = attackHitstun;
    }

    /// <summary>
    /// Spawns a freeze object 32 ahead and 8 up in the boss's rotated frame at speed 8, with no
    /// gravity and a 120-frame explode timer. It empties energy and plays the given sound on the
    /// uninterruptible channel.
    /// </summary>
    public void Action_NeeraFreeze(AudioClip sound)
    {
        if (silent)
        {
            return;
        }
        NeeraFreeze neeraFreeze;
        if (direction == FPDirection.FACING_LEFT)
        {
            neeraFreeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + Mathf.Sin(Mathf.Deg2Rad * angle) * 8, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * 8) - (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
            neeraFreeze.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -8;
            neeraFreeze.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -8;
            // Adds half of the boss's own horizontal speed only when that speed points the way the
            // boss faces; for example a leftward velocity.x of -6 adds -3, while a rightward one
            // adds nothing.
            neeraFreeze.velocity.x += Mathf.Min(0, velocity.x * 0.5f);
        }
        else
        {
            neeraFreeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + Mathf.Sin(Mathf.Deg2Rad * angle) * 8, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * 8) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
            neeraFreeze.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
            neeraFreeze.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;
            neeraFreeze.velocity.x += Mathf.Max(0, velocity.x * 0.5f);
        }
        neeraFreeze.direction = direction;
        neeraFreeze.angle = angle;
        neeraFreeze.gravityStrength = 0;
        neeraFreeze.explodeTimer = 120;
        neeraFreeze.parentObject = this;
        neeraFreeze.faction = faction;
        energy = 0;

        Action_PlaySoundUninterruptable(sound);
    }

    /// <summary>
    /// Throws four ice projectiles in an arc from a point 40 ahead and 12 down in the boss's
    /// rotated frame, then empties energy. Launch angles are 25, 40, 55 and 70 degrees; horizontal
    /// speed is scaled by 8, 6, 4 and 2, and vertical speed by 9, 12, 9 and 12.
    /// </summary>
    public void Action_NeeraSlam(RuntimeAnimatorController projectileAnimator)
    {
        if (silent)
        {
            return;
        }
        float dist = 40;
        float dist2 = -12;
        for (int i = 0; i < 4; i++)
        {
            ProjectileBasic projectile;

            float speedX;
            float speedY;
            if (onGround)
            {
                // For example, i = 0 on the ground gives speedX = cos 25° × 8 ≈ 7.25 and speedY =
                // sin 25° × 9 ≈ 3.80. Both are then rotated by the boss's angle.
                speedX = Mathf.Cos(Mathf.Deg2Rad * ((i * 15) + 25)) * (8 - (i * 2));
                speedY = Mathf.Sin(Mathf.Deg2Rad * ((i * 15) + 25)) * (9 + (i % 2 * 3));
            }
            else
            {
                speedX = Mathf.Cos(Mathf.Deg2Rad * ((i * 15) + 25)) * (8 - (i * 2));
                // In the air each projectile loses 3 of its vertical speed, so the spread aims
                // lower.
                speedY = (Mathf.Sin(Mathf.Deg2Rad * ((i * 15) + 25)) * (9 + (i % 2 * 3))) - 3;
            }

            if (direction == FPDirection.FACING_LEFT)
            {
                projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * dist) + Mathf.Sin(Mathf.Deg2Rad * angle) * dist2, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * dist2) - (Mathf.Sin(Mathf.Deg2Rad * angle) * dist));
                projectile.velocity.x = (Mathf.Cos(Mathf.Deg2Rad * angle) * -speedX) - (Mathf.Sin(Mathf.Deg2Rad * angle) * speedY);
                projectile.velocity.y = (Mathf.Sin(Mathf.Deg2Rad * angle) * -speedX) + (Mathf.Cos(Mathf.Deg2Rad * angle) * speedY);

                // Wall probe: the projectile is moved 16 further forward and tested as a circle of
                // radius 8 against terrain. On a hit its horizontal speed is reversed and doubled,
                // and the position is restored either way.
                projectile.position.x -= 16;
                if (FPCollision.CheckTerrainCircleThroughPlatforms(projectile, 8, false))
                {
                    projectile.velocity.x *= -2f;
                }
                projectile.position.x += 16;
            }
            else
            {
                projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * dist) + Mathf.Sin(Mathf.Deg2Rad * angle) * dist2, position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * dist2) + (Mathf.Sin(Mathf.Deg2Rad * angle) * dist));
                projectile.velocity.x = (Mathf.Cos(Mathf.Deg2Rad * angle) * speedX) - (Mathf.Sin(Mathf.Deg2Rad * angle) * speedY);
                projectile.velocity.y = (Mathf.Sin(Mathf.Deg2Rad * angle) * speedX) + (Mathf.Cos(Mathf.Deg2Rad * angle) * speedY);

                projectile.position.x += 16;
                if (FPCollision.CheckTerrainCircleThroughPlatforms(projectile, 8, false))
                {
                    projectile.velocity.x *= -2f;
                }
                projectile.position.x -= 16;
            }

            projectile.animatorController = projectileAnimator;
            projectile.animator = projectile.GetComponent<Animator>();
            projectile.animator.runtimeAnimatorController = projectile.animatorController;
            projectile.direction = direction;
            projectile.angle = angle;
            projectile.explodeType = FPExplodeType.ICEWALL;
            projectile.parentObject = this;
            projectile.faction = faction;
            // Terrain collisions are held off for the first 8 frames so the projectile doesn't hit
            // the ground it spawned on.
            projectile.timeBeforeCollisions = 8;
        }
        energy = 0;
    }

    /// <summary>
    /// A dashSpeed of 0 halves both ground and air speed. Any other value is added in the facing
    /// direction, to groundVel on the ground or to velocity.x in the air.
    /// </summary>
    public void Action_ForwardDash(float dashSpeed)
    {
        if (silent)
        {
            return;
        }
        if (dashSpeed == 0)
        {
            groundVel *= 0.5f;
            velocity.x *= 0.5f;
        }
        else
        {
            if (direction == FPDirection.FACING_RIGHT)
            {
                if (onGround)
                {
                    groundVel += dashSpeed;
                }
                else
                {
                    velocity.x += dashSpeed;
                }
            }
            else
            {
                if (onGround)
                {
                    groundVel -= dashSpeed;
                }
                else
                {
                    velocity.x -= dashSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Plays on the attack channel with pitch reset to 1; Action_StopSound can cut this channel
    /// off.
    /// </summary>
    public void Action_PlaySound(AudioClip sfxClip)
    {
        if (sfxClip == null)
        {
            return;
        }
        // A destroyed component compares equal to null in Unity, so a late call after destruction
        // does nothing.
        if (this == null)
        {
            return;
        }
        if (silent)
        {
            return;
        }
        audioChannel[CHANNEL_ATTACKSFX].pitch = 1;
        audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(sfxClip);
    }

    /// <summary>
    /// Uses the separate sound-effects channel, which Action_StopSound never stops, so skids and
    /// similar sounds aren't cut off by attack sounds.
    /// </summary>
    public void Action_PlaySoundUninterruptable(AudioClip sfxClip)
    {
        if (sfxClip == null)
        {
            return;
        }
        if (this == null)
        {
            return;
        }
        if (silent)
        {
            return;
        }
        audioChannel[CHANNEL_SFX].pitch = 1;
        audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
    }

    /// <summary>
    /// Plays a random vaExtra clip on the attack channel and skips a null entry. Unlike
    /// Action_PlaySound, it leaves the channel's pitch as it is.
    /// </summary>
    public void Action_PlaySoundCarolAttack()
    {
        AudioClip[] sfxClip = vaExtra;
        int v = UnityEngine.Random.Range(0, sfxClip.Length);
        if (sfxClip[v] == null)
        {
            return;
        }
        if (this == null)
        {
            return;
        }
        if (silent)
        {
            return;
        }
        audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(sfxClip[v]);
    }

    public void Action_StopSound()
    {
        audioChannel[CHANNEL_ATTACKSFX].Stop();
    }

    /// <summary>
    /// Plays nothing while isTalking is set. Otherwise it stops the voice channel first, so only
    /// one voice line plays at a time.
    /// </summary>
    public void Action_PlayVoice(AudioClip voiceClip)
    {
        if (isTalking)
        {
            return;
        }
        if (voiceClip == null)
        {
            return;
        }
        if (this == null)
        {
            return;
        }
        if (silent)
        {
            return;
        }
        audioChannel[CHANNEL_VOICE].Stop();
        audioChannel[CHANNEL_VOICE].PlayOneShot(voiceClip);
    }

    // Animation events call the one-argument forms by name, so the int some callers add (its use
    // is not known) gets its own overloads and is ignored.
    public void Action_PlayVoice(AudioClip voiceClip, int unused)
    {
        Action_PlayVoice(voiceClip);
    }

    public void Action_PlayVoiceArray(string voiceArray, int unused)
    {
        Action_PlayVoiceArray(voiceArray);
    }

    /// <summary>
    /// Maps "Attack", "HardAttack", "SpecialA" and "SpecialB" to their clip arrays and plays one at
    /// random; Random.Range with int bounds excludes the upper bound, so any element can be chosen.
    /// Any other string only stops the current voice.
    /// </summary>
    public void Action_PlayVoiceArray(string voiceArray)
    {
        if (isTalking)
        {
            return;
        }
        if (voiceArray == null)
        {
            return;
        }
        if (this == null)
        {
            return;
        }
        if (silent)
        {
            return;
        }
        audioChannel[CHANNEL_VOICE].Stop();
        switch(voiceArray)
        {
            case "Attack":
                int v = UnityEngine.Random.Range(0, vaAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaAttack[v]);
                break;
            case "HardAttack":
                v = UnityEngine.Random.Range(0, vaHardAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaHardAttack[v]);
                break;
            case "SpecialA":
                v = UnityEngine.Random.Range(0, vaSpecialA.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[v]);
                break;
            case "SpecialB":
                v = UnityEngine.Random.Range(0, vaSpecialB.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[v]);
                break;
        }
    }

    public void Action_StopVoice()
    {
        audioChannel[CHANNEL_VOICE].Stop();
    }
    #endregion
    #region Player Hurt and Death
    /// <summary>
    /// Reacts to a hit: it picks Hit1 when the knockback points the way the boss faces and Hit2
    /// otherwise, unless superArmor is set. It then always starts 20 frames of hitstun and switches
    /// to State_Hurt.
    /// </summary>
    public void Action_Hurt()
    {
        if(!superArmor)
        if ((direction == FPDirection.FACING_LEFT && hurtKnockbackX < 0) || (direction == FPDirection.FACING_RIGHT && hurtKnockbackX > 0))
        {
            SetPlayerAnimation("Hit1");
        }
        else
        {
            SetPlayerAnimation("Hit2");
        }

        // The state is frozen for these 20 frames, as PlayerBossUpdate doesn't run states during
        // hitstun.
        hitStun = 20;

        state = State_Hurt;

        // The hit voice plays only while health remains, so a finishing blow doesn't add a hit
        // voice line.
        if (health > 0)
        {
            Action_PlayVoice(vaHit[UnityEngine.Random.Range(0,vaHit.Length-1)]);
        }
    }

    public void Action_ShieldHurt()
    {
    }
    #endregion
    // Various Attack Stat States
    #region Player Attack Stats
    public void AttackStats_Idle()
    {
        // Baseline values with no knockback, used whenever no specific attack is active.
        attackPower = 2;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = 0;
        attackKnockback.y = 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    /// <summary>
    /// Knockback x is at least 4.5 and grows with the boss's previous speed, then takes the
    /// facing's sign. For example prevVelocity.x 2 gives max(3, 4.5) = 4.5, and 5 gives 7.5; facing
    /// left turns these negative. Knockback y is half the previous vertical speed.
    /// </summary>
    public void AttackStats_HairWhip()
    {
        attackPower = 3;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    /// <summary>
    /// Knockback x uses the same max rule (at least 1.5), but it isn't flipped for facing left.
    /// Vertical knockback is 0 on the ground and half the previous vertical speed in the air.
    /// </summary>
    public void AttackStats_Cyclone()
    {
        attackPower = 2;
        attackHitstun = 3;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 1.5f);
        if (onGround)
        {
            attackKnockback.y = 0;
        }
        else
        {
            attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        }
        attackSfx = FPAudio.SFX_HIT_LIGHT;
    }

    public void AttackStats_Dragonboost()
    {
        attackPower = 5;
        attackHitstun = 4;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_HEAVY;
    }

    /// <summary>
    /// Knockback is taken straight from the previous velocity: half the horizontal speed and all of
    /// the vertical speed, with signs kept, so the facing plays no part.
    /// </summary>
    public void AttackStats_Divekick()
    {
        attackPower = 2;
        attackHitstun = 4;
        attackEnemyInvTime = 6;
        attackKnockback.x = prevVelocity.x * 0.5f;
        attackKnockback.y = prevVelocity.y;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    /// <summary>
    /// The strongest hit at 8 power, with no hitstun on the boss itself and 10 frames of enemy
    /// invincibility. Horizontal knockback scales with only 0.375 of the speed, at least 4.5.
    /// </summary>
    public void AttackStats_Blink()
    {
        attackPower = 8;
        attackHitstun = 0;
        attackEnemyInvTime = 10;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 0.375f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    public void AttackStats_CarolPunch()
    {
        attackPower = 3;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    public void AttackStats_CarolAttackUp()
    {
        attackPower = 5;
        attackHitstun = 4;
        attackEnemyInvTime = 20;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 2;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    public void AttackStats_CarolAttackDown()
    {
        attackPower = 6;
        attackHitstun = 5;
        attackEnemyInvTime = 20;
        // The +3 sits inside the max: prevVelocity.x 0 gives max(3, 4.5) = 4.5, while 4 gives
        // max(9, 4.5) = 9.
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f) + 3, 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_DEEP;
    }

    public void AttackStats_CarolRoll()
    {
        attackPower = 2;
        attackHitstun = 3;
        attackEnemyInvTime = 6;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 6);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_DEEP;
    }

    public void AttackStats_MillaGroundAttack()
    {
        attackPower = 4;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    public void AttackStats_MillaAirAttack()
    {
        attackPower = 2;
        attackHitstun = 2;
        attackEnemyInvTime = 2;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_DEEP;
    }

    public void AttackStats_NeeraNeutral()
    {
        attackPower = 4;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    public void AttackStats_NeeraForward()
    {
        attackPower = 6;
        attackHitstun = 4;
        attackEnemyInvTime = 5;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x * 1.5f), 7);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 0;
        attackSfx = FPAudio.SFX_HIT_MEDIUM;
    }

    /// <summary>
    /// Adds 7 to the vertical knockback, on top of half the previous vertical speed, to launch the
    /// target upward.
    /// </summary>
    public void AttackStats_NeeraUp()
    {
        attackPower = 3;
        attackHitstun = 3;
        attackEnemyInvTime = 4;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + 7;
        attackSfx = FPAudio.SFX_HIT_LIGHT;
    }

    /// <summary>
    /// The heaviest hit in the list: 10 power, with vertical knockback reduced by 10.
    /// </summary>
    public void AttackStats_NeeraDown()
    {
        attackPower = 10;
        attackHitstun = 5;
        attackEnemyInvTime = 10;
        attackKnockback.x = Mathf.Max(Mathf.Abs(prevVelocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT) attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (prevVelocity.y * 0.5f) + -10;
        attackSfx = FPAudio.SFX_HIT_HEAVY;
    }
    #endregion
    #region Player States
    /// <summary>
    /// A state that does nothing; other states switch to it when they finish, and the boss stays
    /// put until something assigns another state.
    /// </summary>
    public void State_Init()
    {

    }

    /// <summary>
    /// On the ground it shows Idle. In the air it switches to Jumping and applies air control,
    /// gravity and Process360Movement.
    /// </summary>
    public void State_Idle()
    {
        SetPlayerAnimation("Idle");

        if (!onGround)
        {
            SetPlayerAnimation("Jumping");

            ApplyAirForces();
            ApplyGravityForce();
            Process360Movement();
        }
    }

    /// <summary>
    /// Keeps the guard animation going while normal ground or air physics run. When the animation
    /// finishes, it returns to State_Init with a suitable follow-up pose.
    /// </summary>
    public void State_Guard()
    {
        // Releasing jump cuts upward speed to jumpRelease once.
        if (!input.jumpHold && jumpReleaseFlag)
        {
            jumpReleaseFlag = false;
            if (velocity.y > jumpRelease)
            {
                velocity.y = jumpRelease;
            }
        }
        // Keeps both animators at least at normal speed, so the guard animation reaches its end
        // (checked next) no later than its normal length.
        animator.SetSpeed(Mathf.Max(1, animator.GetSpeed()));
        if (childAnimator != null)
        {
            childAnimator.SetSpeed(Mathf.Max(1, childAnimator.GetSpeed()));
        }

        // normalizedTime of 1 or more on layer 0 means the current animation has played through at
        // least once.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (onGround)
            {
                state = State_Init;

                // Fix Millas Standing Guard Pose
                if (characterID == BossCharacterID.MILLA)
                {
                    // Milla leaves the guard straight into the running loop at running speed, or
                    // into the fight stance while idleTimer is negative; at any other speed she
                    // keeps her current pose.
                    if (groundVel >= runThreshold)
                    {
                        SetPlayerAnimation("Running");
                        animator.Play("Running_Loop");
                    }
                    else if (idleTimer < 0)
                    {
                        SetPlayerAnimation("FightStance");
                    }
                }
            }
            else
            {
                // Lilac starts the jumping animation at 0.7 after any air guard other than
                // GuardAirFast; every other case starts at 0.5. The child animation starts at 0.5
                // in both cases.
                if (characterID == BossCharacterID.LILAC && currentAnimation != "GuardAirFast")
                {
                    SetPlayerAnimation("Jumping", 0.7f, 0.5f);
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
                state = State_Init;
            }
        }

        // Zero Input
        if (onGround)
        {
            // A standing guard clears left and right input, so ground friction brings the boss to
            // a stop.
            if (currentAnimation == "Guard")
            {
                input.left = false;
                input.right = false;
            }
            ApplyGroundForces();
            angle = groundAngle;
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();

            // Stop thrusts around water...
            if(inWater)
            {
                // Under water the normal water forces apply, then an extra 0.3 upward push, with
                // falling speed limited to -4.5.
                ApplyWaterForces();
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                {
                    velocity.y = -4.5f;
                }
            }
        }
    }

    /// <summary>
    /// Hitstun holds all states back, so this body first runs once hitStun has reached zero. It
    /// applies one frame of forces and then returns to State_Init with Idle or Jumping.
    /// </summary>
    public void State_Hurt()
    {
        if (onGround)
        {
            ApplyGroundForces();
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
        }

        if (hitStun <= 0)
        {
            if (onGround)
            {
                SetPlayerAnimation("Idle");
                state = State_Init;
            }
            else
            {
                SetPlayerAnimation("Jumping", 1f, 0.5f);
                state = State_Init;
            }
        }
    }

    /// <summary>
    /// KO sequence driven by genericTimer. Negative values run a slow-motion countdown and the
    /// badge check; landing sets the timer to 1; at 10 the boss bounces; from 20 the timer keeps
    /// counting; from above 160 a boss that can recover jumps to 500.
    /// </summary>
    public void State_KO()
    {
        input.left = false;
        input.right = false;

        if (onGround)
        {
            ApplyGroundForces();
            angle = groundAngle;
            // A boss that can recover shows KO_Recover once the timer has been raised to 500;
            // otherwise it stays in the grounded KO pose.
            if (recoverAfterKO && genericTimer >= 500)
            {
                SetPlayerAnimation("KO_Recover");
            }
            else
            {
                SetPlayerAnimation("KO_Ground", 1, 0.5f);
            }
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            // Gravity is applied twice here, so a KO'd boss falls at double gravity.
            ApplyGravityForce();
        }
        Process360Movement();

        if (genericTimer <= 0)
        {
            if(genericTimer < -1)
            {
                genericTimer += FPStage.deltaTime;
                // Below -1 the game runs at quarter speed while the timer counts up by deltaTime;
                // for example -30 keeps slow motion going for about 29 units of deltaTime.
                FPStage.SetGameSpeed(0.25f);
            }
            else
            {
                bool achievement = false;

                // The mirror-fight badge is checked when the player's saved character matches this
                // boss's character, and both Carol and BIKECAROL count as Carol. While the boss
                // stays airborne with the timer between -1 and 0, this runs on every frame.
                switch (FPSaveManager.character)
                {
                    case FPCharacterID.LILAC:
                        if(characterID == BossCharacterID.LILAC)
                        {
                            achievement = true;
                        }
                        break;
                    case FPCharacterID.CAROL:
                    case FPCharacterID.BIKECAROL:
                        if (characterID == BossCharacterID.CAROL)
                        {
                            achievement = true;
                        }
                        break;
                    case FPCharacterID.MILLA:
                        if (characterID == BossCharacterID.MILLA)
                        {
                            achievement = true;
                        }
                        break;
                    case FPCharacterID.NEERA:
                        if (characterID == BossCharacterID.NEERA)
                        {
                            achievement = true;
                        }
                        break;

                }

                if (achievement) FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MIRRORFIGHT);

                FPStage.SetGameSpeed(1);
            }
            if (!onGround)
            {
                SetPlayerAnimation("KO_Fall", 1, 0.5f);
            }
            else
            {
                // Landing moves the timer to 1, restores normal game speed and shows the grounded
                // KO pose.
                genericTimer = 1;
                FPStage.SetGameSpeed(1);
                SetPlayerAnimation("KO_Ground", 1, 0.5f);
                for (int i = 0; i < 5; i++)
                {
                    Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
                    // Five dust puffs 12 apart, at x offsets -24, -12, 0, 12 and 24, all 32 units
                    // below.
                    dust.xOffset = -24 + (i * 12);
                    dust.yOffset = -32;
                    dust.velocity = new Vector2(0, 0);
                    dust.scale = new Vector3(1, 1, 1);
                }
            }
        }
        else if (genericTimer > 0 && genericTimer < 10)
        {
            genericTimer += FPStage.deltaTime;
        }
        else if (genericTimer >= 10 && genericTimer < 20)
        {
            // Jumping the timer to 20 makes the bounce happen only once. The boss leaves the
            // ground with upward speed 6 and the hit's horizontal knockback.
            genericTimer = 20;
            onGround = false;
            velocity.y = 6;
            velocity.x = hurtKnockbackX;

            SetPlayerAnimation("KO_Bounce", 1, 0.5f);

            if (hasStarCard)
                if (FPStage.ConfirmClassWithPoolTypeID(typeof(ItemStarCard), ItemStarCard.classID))
                {
                    // Spawned 80 units above the start position recorded in Start, not at the
                    // boss.
                    FPStage.CreateStageObject(ItemStarCard.classID, start.x, start.y + 80);
                    FPStage.CreateStageObject(WhiteBurst.classID, start.x, start.y + 80);
                }
        }
        // Ready To Revive
        else if (genericTimer >= 20)
        {
            genericTimer += FPStage.deltaTime;
            // Only between 160 and 500 with recoverAfterKO set: the timer is raised to 500 once
            // and a GuardFlash is attached to the boss. At 500 or more the grounded branch above
            // shows KO_Recover.
            if (genericTimer > 160 && genericTimer < 500)
                if (recoverAfterKO == true)
                {
                    genericTimer = 500;
                    GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
                    guardFlash.parentObject = this;
                }
        }
    }
    #endregion
    #region Other States
    /// <summary>
    /// Victory pose: no horizontal input, upright angle, and invincibility of at least 30. On the
    /// ground the boss faces right.
    /// </summary>
    public void State_Victory()
    {
        input.left = false;
        input.right = false;
        angle = 0;
        invincibility = Mathf.Max(invincibility, 30);
        if (onGround)
        {
            direction = FPDirection.FACING_RIGHT;
            if (currentAnimation != "Victory")
            {
                SetPlayerAnimation("Victory");
            }
            // Ground speed is zeroed before the ground forces run, so slopes add at most one frame
            // of pull.
            groundVel = 0;
            ApplyGroundForces();
        }
        else
        {
            SetPlayerAnimation("Jumping");
            ApplyAirForces();
            ApplyGravityForce();
        }
        Process360Movement();
    }
    #endregion
}
