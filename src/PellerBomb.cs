/*
 * Drives a bouncing, spinning bomb through two state delegates: State_Default handles movement,
 * bounces, the fuse and contact checks, and State_Explode runs the blast damage window before
 * removal. Start builds a child AudioSource for the bounce clip and registers a pool of 64, and
 * ObjectCreated rearms each copy with its hitbox off. Each Update refreshes the audio volume and
 * the near-camera playSounds flag, then calls the current state once the stage has finished
 * registering objects. CreateExplosion adds the visual effect chosen by explodeType.
 */
using UnityEngine;

public class PellerBomb : FPBase360
{
    public static int classID = -1;

    /// <summary>
    /// Behaviour delegate called each Update; it is swapped to State_Explode on detonation.
    /// </summary>
    public FPObjectState state;
    [Header("Projectile Settings")]
    public string faction;
    public FPExplodeType explodeType;
    public float gravityStrength = 0f;
    public bool ignoreTerrain = false;
    public FPHitBox hbTouch;
    [HideInInspector]
    public FPBaseObject parentObject;
    [HideInInspector]
    public bool collision = false;
    [HideInInspector]
    public new Animator animator;
    /// <summary>
    /// True while the bomb is inside the camera rectangle widened by soundRange; it gates only the
    /// bounce sound, not the explosion clips.
    /// </summary>
    private bool playSounds;
    [Header("Sfx Settings")]
    public float soundRange;
    private AudioSource audioChannel;
    public AudioClip sfxBounce;
    public AudioClip[] sfxExplode;

    /// <summary>
    /// A value above -1 is a fuse that counts down. At -1 or less the hitbox is live at once, and
    /// only contact, terrain or the collision flag sets the bomb off. After detonation this field
    /// serves as the blast clock.
    /// </summary>
    public float explodeTimer = -1;

    private void Start()
    {
        // A dedicated child source lets the bounce clip be replayed at its own random pitch.
        GameObject audioSource = new GameObject("PellerBombAudioSource");
        audioSource.transform.parent = gameObject.transform;
        audioChannel = audioSource.AddComponent<AudioSource>();
        audioChannel.clip = sfxBounce;
        audioChannel.playOnAwake = false;
        state = State_Default;

        animator = GetComponent<Animator>();
        base.Start();
        classID = FPStage.RegisterObjectType(this, this.GetType(), 64);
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

        collision = false;
        // The hitbox starts off for each new copy; State_Default turns it on, either immediately
        // or on the fuse's last frame.
        hbTouch.enabled = false;
        state = State_Default;
    }

    void Update()
    {
        audioChannel.volume = FPSaveManager.volumeSfx;

        if ((position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange
            && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange))
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }

        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }
    }

    void State_Default()
    {
        animator.Play("Default");
        velocity.y += gravityStrength * FPStage.deltaTime;
        // Spin grows with vertical speed: at velocity.y = -3 the angle advances by 3*2+2 = 8
        // degrees per Update.
        angle += Mathf.Abs(velocity.y) * 2 + 2;
        Process360Movement();

        if (onGround)
        {
            // onGround is cleared so that the bomb leaves the ground again, with a vertical speed
            // of 5*cos and a horizontal push of -5*sin of groundAngle; on flat ground that is 5
            // straight up, with velocity.x unchanged.
            onGround = false;
            float sin;
            float cos;
            FPCommon.GetCleanSinCos(Mathf.Deg2Rad * groundAngle, out sin, out cos);
            velocity.y = 5 * cos;
            velocity.x += 5 * -sin;

            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }
        else if (colliderWall != null)
        {
            // Wall hits send the bomb back 1.5 times faster, capped at 8.5: an incoming 4 becomes
            // -6, and an incoming 7 would be -10.5, so it is clamped to -8.5.
            velocity.x = Mathf.Clamp(prevVelocity.x * -1.5f, -8.5f, 8.5f);

            if (playSounds)
            {
                audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioChannel.Play();
            }
        }
        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            // The hitbox turns on only once less than one frame of fuse remains, so a fused bomb
            // keeps it off for most of its flight.
            if (explodeTimer <= FPStage.deltaTime)
            {
                hbTouch.enabled = true;
            }
            if (explodeTimer < 0)
            {
                FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
                CreateExplosion();
                // The return skips this frame's contact checks; the blast itself starts on the
                // next Update.
                state = State_Explode;
                return;
            }
        }
        else
        {
            hbTouch.enabled = true;
        }

        FPBaseObject baseObject = null;
        // Contact with any player, whatever their faction, raises their damage to at least 0.5;
        // using Max keeps this from stacking across frames.
        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            FPPlayer player = (FPPlayer)baseObject;
            if (FPCollision.CheckOOBB(this, hbTouch, baseObject, player.hbTouch))
            {
                player.healthDamage = Mathf.Max(player.healthDamage, .5f);
                player.hurtKnockbackX = velocity.x * .6f;
                // A player with guardTime above 15 takes the hit without setting the bomb off.
                // Otherwise the bomb explodes and is removed at once without entering
                // State_Explode, and ForEachBreak ends the player walk before returning.
                if (player.guardTime <= 15)
                {
                    CreateExplosion();
                    FPStage.DestroyStageObject(this);
                    FPAudio.PlaySfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
                    FPStage.ForEachBreak();
                    return;
                }
            }
        }

        baseObject = null;
        while (FPStage.ForEach(MillaShield.classID, ref baseObject))
        {
            MillaShield shield = (MillaShield)baseObject;
            if (faction != shield.parentObject.faction && FPCollision.CheckOOBB(this, hbTouch, baseObject, shield.hbBlock))
            {
                FPAudio.PlaySfx(shield.sfxBlock);
                // Full reversal; taking the shield owner's faction makes the faction test fail on
                // later frames, so that owner's shield turns the bomb back only once.
                velocity.x = 0 - velocity.x;
                velocity.y = 0 - velocity.y;
                parentObject = shield.parentObject;
                faction = shield.parentObject.faction;
                FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10, 10), (shield.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10, 10));
            }
        }

        // Both the collision flag and terrain overlap (radius 12, skipped when ignoreTerrain is
        // set) detonate through the explode state.
        if (collision)
        {
            CreateExplosion();
            state = State_Explode;
            FPAudio.PlayStaticSfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
        }

        if (!ignoreTerrain && FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f))
        {
            CreateExplosion();
            state = State_Explode;
            FPAudio.PlayStaticSfx(sfxExplode[UnityEngine.Random.Range(0, sfxExplode.Length)]);
        }
    }

    /// <summary>
    /// Each frame of the blast adds 1 to the damage of every non-invincible overlapping player.
    /// </summary>
    void State_Explode()
    {
        animator.Play("Explode");
        FPBaseObject baseObject = null;

        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            FPPlayer player = (FPPlayer)baseObject;
            if (player.invincibilityTime <= 0 && FPCollision.CheckOOBB(this, hbTouch, baseObject, player.hbTouch))
            {
                player.healthDamage++;
                player.hurtKnockbackX = velocity.x * .6f;
            }
        }
        // explodeTimer carries on from its value at detonation. A contact bomb enters at -1 and is
        // removed on reaching 3, about 4 units later, and a fused one enters just below 0 and
        // lasts about 3. A bomb set off early with more than 3 left on its fuse is removed on the
        // first blast frame.
        explodeTimer += FPStage.deltaTime;
        if (explodeTimer >= 3)
        {
            FPStage.DestroyStageObject(this);
        }
    }

    void CreateExplosion()
    {
        // NONE and any unlisted type add no effect; each other type spawns one effect object at
        // the bomb's position.
        switch (explodeType)
        {
            case FPExplodeType.NONE:
                return;
            case FPExplodeType.EXPLOSION:
                FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
                break;
            case FPExplodeType.SMOKEBLAST:
                FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
                break;
            case FPExplodeType.WHITEBURST:
                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                break;
            default:
                return;
        }
    }
}
