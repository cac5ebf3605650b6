/*
 * A bouncing, spinning projectile enemy that hurts players on contact, can be turned back by a
 * Milla shield of another faction, and may end in an explosion effect. Start builds a child
 * AudioSource and registers the class, and ObjectCreated resets the per-spawn flags. Update
 * refreshes the volume and the near-camera sound flag, handles incoming damage, then runs
 * whichever state delegate is set. State_Default either starts bouncing, destroys a hidden ball,
 * or lets a parented ball deal contact damage. State_Bouncing moves, rebounds and checks players
 * and shields until explodeTimer runs out; then CreateExplosion spawns the effect and
 * State_Explode waits before removal.
 */
using UnityEngine;

public class MacerBall : FPBaseEnemy
{
    /// <summary>
    /// Starts at -1 and is filled by FPStage.RegisterObjectType in Start; ResetStaticVars puts it
    /// back to -1.
    /// </summary>
    public static int classID = -1;

    [Header("Projectile Settings")]
    public FPChildSprite[] chainSprites;
    public FPExplodeType explodeType;
    public float gravityStrength;
    public bool ignoreTerrain;
    public bool reboundOnHit;
    [HideInInspector] public FPBaseObject parentObject;
    [HideInInspector] public bool shieldCollision;
    [HideInInspector] public Animator animator;
    /// <summary>
    /// At -1 or lower the countdown in State_Bouncing is off and the ball never explodes; any
    /// larger value counts down toward zero.
    /// </summary>
    public float explodeTimer = -1.0f;
    public float attackPower = 1f;
    private bool playSounds;
    /// <summary>
    /// Latches while a wall is touched, so one wall contact reverses the ball once instead of on
    /// every frame of contact.
    /// </summary>
    private bool collisionX;

    [Header("Sfx Settings")]
    public float soundRange;

    private AudioSource audioChannel;

    public AudioClip sfxBounce;
    public AudioClip sfxBlock;
    public AudioClip[] sfxExplode;

    private void Start()
    {
        // The bounce sound plays through this child source so each bounce can set its own pitch,
        // and Update can set its volume.
        GameObject audioChannelObject = new GameObject("MacerBallAudioSource");
        audioChannelObject.transform.parent = gameObject.transform;
        audioChannel = audioChannelObject.AddComponent<AudioSource>();
        audioChannel.clip = sfxBounce;
        audioChannel.playOnAwake = false;
        state = State_Default;
        animator = GetComponent<Animator>();
        
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 64);
        objectID = classID;
	}

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        shieldCollision = false;
        collisionX = false;
        hbBlock.enabled = false;
        angle = 0;
        state = State_Default;
        faction = string.Empty;
    }

    private void Update()
    {
        audioChannel.volume = FPSaveManager.volumeSfx;

        // Sounds are allowed only inside the camera rectangle widened by soundRange on each side;
        // with soundRange 64, a ball 50 units left of the camera's left edge still plays.
        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
            playSounds = true;
        else
            playSounds = false;

        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        int dmgCheck = DamageCheck();

        // A BLOCKED result from DamageCheck gets the block sound.
        if (dmgCheck == BLOCKED)
        {
            FPAudio.PlaySfx(sfxBlock);
        }

        // State code never runs before FPStage.objectsRegistered is set.
        if (FPStage.objectsRegistered)
        {
            if (state != null)
                state();
        }
    }

    private void State_Default()
    {
        // A ball with no parent starts bouncing if its sprite is showing, and is removed at once
        // if the sprite is hidden.
        if (parentObject == null)
        {
            if (GetComponent<SpriteRenderer>().enabled)
            {
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                scale = new Vector3(1, 1, 1);
                state = State_Bouncing;
            }
            else
            {
                FPStage.DestroyStageObject(this);
            }
        }
        else
        {
            // With a parent whose activation mode is not XY_RANGE, the ball stays in this state
            // and gives attackPower damage to each overlapping player that is not invincible, with
            // knockback at 60% of its own velocity.
            if (parentObject.activationMode != FPActivationMode.XY_RANGE)
            {
                FPBaseObject player = null;

                while (FPStage.ForEach(FPPlayer.classID, ref player))
                {
                    FPPlayer playerObject = player as FPPlayer;

                    if (FPCollision.CheckOOBB(this, hbBlock, player, playerObject.hbTouch) && playerObject.invincibilityTime <= 0)
                    {
                        playerObject.healthDamage += attackPower;
                        playerObject.hurtKnockbackX = velocity.x * 0.6f;
                        playerObject.hurtKnockbackY = velocity.y * 0.6f;
                    }
                }
            }
        }
    }

    public void State_Bouncing()
    {
        hbBlock.enabled = true;
        velocity.y += gravityStrength * FPStage.deltaTime;
        // The spin grows with vertical speed: at velocity.y 5 the angle advances 2·5+2 = 12
        // degrees per update.
        angle += Mathf.Abs(velocity.y) * 2f + 2f;

        Process360Movement();

        if (onGround)
        {
            onGround = false;
            // The rebound reuses the vertical speed stored in prevVelocity with its sign flipped,
            // and onGround is cleared by hand so the next landing is detected again.
            velocity.y = -prevVelocity.y;

            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }

            shieldCollision = false;
        }
        if (!collisionX && colliderWall != null)
        {
            direction ^= FPDirection.FACING_RIGHT;
            velocity.x = -prevVelocity.x;

            // A wall hit at zero vertical speed is given velocity.y 6 so the ball keeps moving
            // vertically after the reversal.
            if (velocity.y == 0)
                velocity.y = 6f;

            collisionX = true;
            shieldCollision = false;

            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }
        else if (colliderWall == null)
        {
            collisionX = false;
        }

        if (explodeTimer > -1.0f)
        {
            explodeTimer -= FPStage.deltaTime;

            if (explodeTimer <= FPStage.deltaTime)
            {
                hbBlock.enabled = true;
            }

            // The explosion starts once the timer is below zero; returning here skips the player
            // and shield checks on that frame, and State_Explode then counts the same field up
            // from its negative value.
            if (explodeTimer < 0)
            {
                CreateExplosion();
                state = State_Explode;
                return;
            }
        }
        else
        {
            hbBlock.enabled = true;
        }

        FPBaseObject player = null;

        while (FPStage.ForEach(FPPlayer.classID, ref player))
        {
            FPPlayer playerObject = player as FPPlayer;

            if (FPCollision.CheckOOBB(this, hbBlock, player, playerObject.hbTouch))
            {
                // Bouncing contact damage is a fixed 1 instead of attackPower, and unlike
                // State_Default this check does not look at invincibilityTime; with reboundOnHit
                // the ball reverses horizontally unless the player's guardTime is above 15.
                playerObject.healthDamage += 1;
                playerObject.hurtKnockbackX = velocity.x * 0.6f;
                playerObject.hurtKnockbackY = velocity.y * 0.6f;

                if (reboundOnHit && playerObject.guardTime <= 15f)
                {
                    velocity.x *= -1f;
                }
            }
        }

        FPBaseObject millaShield = null;

        while (FPStage.ForEach(MillaShield.classID, ref millaShield))
        {
            MillaShield shieldObject = millaShield as MillaShield;

            if (FPCollision.CheckOOBB(this, hbBlock, millaShield, shieldObject.hbBlock))
            {
                // A shield owned by another faction reflects both velocity components, makes the
                // shield's owner the new parent and faction, and spawns a HitBlock near the
                // midpoint, offset by up to 10 units; because the faction now matches, that
                // owner's shield no longer reflects it.
                if (faction != shieldObject.parentObject.faction)
                {
                    FPAudio.PlaySfx(shieldObject.sfxBlock);

                    velocity.x = -velocity.x;
                    velocity.y = -velocity.y;

                    parentObject = shieldObject.parentObject;
                    faction = shieldObject.parentObject.faction;

                    FPStage.CreateStageObject(HitBlock.classID, (shieldObject.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10f, 10f), (shieldObject.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10f, 10f));
                    shieldCollision = true;
                }
            }
        }
    }

    private void State_Explode()
    {
        // explodeTimer enters this state below zero and climbs; from -0.2 it reaches 3 after 3.2
        // units of frame time, when the ball is destroyed.
        explodeTimer += FPStage.deltaTime;
        if (explodeTimer >= 3f)
        {
            FPStage.DestroyStageObject(this);
        }
    }

    private void CreateExplosion()
    {
        // NONE and any unlisted type spawn nothing; each other case spawns its effect at the
        // ball's position.
        switch (explodeType)
        {
            case FPExplodeType.NONE:

                break;

            case FPExplodeType.EXPLOSION:

                FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
                break;

            case FPExplodeType.SMOKEBLAST:

                FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
                break;

            case FPExplodeType.WHITEBURST:

                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                break;
        }
    }
}
