/*
 * A gravity-driven projectile that hurts players of other factions and explodes on a timer or on
 * player, enemy or terrain contact. Update runs State_Default until collision is set, then
 * State_Done, which waits for animationFinished, set outside this class, before destroying the
 * object. Collide starts the Explode animation and sets collision, playing the sound only near the
 * camera; the timer path sets collision without a sound. enemyCollision is also raised from
 * outside and handled on the next State_Default.
 */
using UnityEngine;

public class MillaCube : FPBaseObject
{
    public static int classID = -1;

    [Header("Projectile Settings")]
    public float explodeTimer = -1.0f;
    public float gravityStrength;
    public bool ignoreTerrain;
    public FPHitBox hbTouch;
    public float damage;
    [HideInInspector] public Vector2 attackKnockback;
    [HideInInspector] public Animator animator;
    /// <summary>
    /// When set, attackPower is capped at 1 once the object has lived for 3 units of frame time.
    /// </summary>
    [HideInInspector] public bool falloffDamage;
    [HideInInspector] public float attackPower;
    [HideInInspector] public FPBaseObject parentObject;
    [HideInInspector] public string faction;
    [HideInInspector] public bool collision;
    [HideInInspector] public bool enemyCollision;
    [HideInInspector] public bool animationFinished;
    private float falloffTimer;

    [Header("Sfx Settings")]
    public float soundRange;
    private bool playSounds;

    public AudioClip sfxExplode;

    private void Start()
    {
        animator = GetComponent<Animator>();

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 32);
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
        // Each spawn gets 15 units of frame time before the timer forces an explosion.
        explodeTimer = 15f;
        animationFinished = false;
        collision = false;
        enemyCollision = false;
        ignoreTerrain = false;
        falloffTimer = 0;
    }

    private void Update()
    {
        if (!collision)
        {
            State_Default();
        }
        else
        {
            State_Done();
        }
    }

    private void State_Default()
    {
        // Position is integrated straight from velocity with no movement solver; terrain is tested
        // separately below.
        velocity.y += gravityStrength * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        // Knockback is half the current velocity: velocity (8, -4) gives (4, -2).
        attackKnockback = new Vector2(velocity.x * 0.5f, velocity.y * 0.5f);

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
            playSounds = true;
        else
            playSounds = false;

        if (explodeTimer > -1.0f)
        {
            explodeTimer -= FPStage.deltaTime;
            if (explodeTimer < 0)
            {
                animator.Play("Explode");
                collision = true;
                return;
            }
        }

        FPBaseObject player = null;

        while (FPStage.ForEach(FPPlayer.classID, ref player))
        {
            FPPlayer playerObject = player as FPPlayer;

            // Only players that are not invincible and belong to another faction are hit, taking
            // 0.5 damage and horizontal knockback at 60% of velocity; the cube bursts only when
            // that player's guardTime is 15 or less.
            if (FPCollision.CheckOOBB(this, hbTouch, player, playerObject.hbTouch) && playerObject.invincibilityTime <= 0 && faction != playerObject.faction)
            {
                playerObject.healthDamage += 0.5f;
                playerObject.hurtKnockbackX = velocity.x * 0.6f;

                if (playerObject.guardTime <= 15f)
                {
                    Collide();
                }
            }
        }

        if (enemyCollision)
        {
            Collide();
        }

        // Terrain contact uses a circle of radius 10 that also counts platforms, and is skipped
        // while ignoreTerrain is set.
        if (!ignoreTerrain && FPCollision.CheckTerrainCircleThroughPlatforms(this, 10f))
        {
            Collide();
        }

        if (falloffDamage)
        {
            // falloffTimer counts up to 3; from then on attackPower above 1 is clamped to 1 on
            // every update.
            if (falloffTimer < 3f)
            {
                falloffTimer += FPStage.deltaTime;
            }
            else
            {
                if (attackPower > 1f)
                {
                    attackPower = 1f;
                }
            }
        }
    }

    public void Collide()
    {
        animator.Play("Explode");
        collision = true;
        if (playSounds)
            FPAudio.PlaySfx(sfxExplode);
    }

    private void State_Done()
    {
        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }
    }
}
