/*
 * A bouncing freeze projectile that leaves sparkles, rebounds off walls, floors and roofs at fixed
 * speeds, and freezes on a timer or on contact with a player of another faction or with an enemy.
 * Update runs only after FPStage registration, choosing State_Default until stop is set and
 * State_Done after that. Collide plays the Freeze animation and sets stop. State_Done then spawns
 * a sparkle every update until animationFinished, set outside this class, lets it destroy the
 * object.
 */
using UnityEngine;

public class NeeraFreeze : FPBase360
{
    public static int classID = -1;

    [Header("Projectile Settings")]
    public string faction;
    public float explodeTimer = -1.0f;
    public float gravityStrength;
    public float attackPower;
    public float attackEnemyInvTime = 15f;
    public float freezeTime;
    public bool ignoreTerrain;
    public FPHitBox hbTouch;
    [HideInInspector] public FPBaseObject parentObject;
    [HideInInspector] public Vector2 attackKnockback;
    private Animator animator;
    private float sparkleTimer;
    [HideInInspector] public bool enemyCollision;
    [HideInInspector] public bool animationFinished;
    private bool stop;
    private bool collisionX;
    private bool collisionY;

    [Header("Sfx Settings")]
    public float soundRange;
    private bool playSounds;

    public AudioClip sfxRebound;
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
        explodeTimer = 15f;
        animationFinished = false;
        stop = false;
        collisionX = false;
        collisionY = false;
        enemyCollision = false;
        parentObject = null;
    }

    private void Update()
    {
        if (FPStage.objectsRegistered)
        {
            if (!stop)
            {
                State_Default();
            }
            else
            {
                State_Done();
            }
        }
    }

    private void State_Default()
    {
        sparkleTimer += FPStage.deltaTime;
        // A sparkle appears each time sparkleTimer passes 15, placed up to 32 units off
        // horizontally and 12 vertically, and its sprite is cleared right after creation.
        if (sparkleTimer > 15f)
        {
            sparkleTimer = 0;
            Sparkle sparkle = FPStage.CreateStageObject(Sparkle.classID, transform.position.x + UnityEngine.Random.Range(-32f, 32f), transform.position.y + UnityEngine.Random.Range(-12f, 12f)) as Sparkle;
            sparkle.spriteRenderer.sprite = null;
        }

        velocity.y += gravityStrength * FPStage.deltaTime;

        // Knockback is the full current velocity, unlike the halved or scaled values used for
        // player hits.
        attackKnockback = new Vector2(velocity.x, velocity.y);

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
            playSounds = true;
        else
            playSounds = false;

        if (explodeTimer > -1.0f)
        {
            explodeTimer -= FPStage.deltaTime;
            if (explodeTimer < 0)
            {
                // Timer expiry does not return, so the rest of this update's checks and movement
                // still run after Collide.
                Collide();
            }
        }

        FPBaseObject player = null;

        // Player checks run only when FPStage confirms that FPPlayer.classID belongs to the
        // FPPlayer type.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            while (FPStage.ForEach(FPPlayer.classID, ref player))
            {
                FPPlayer playerObject = player as FPPlayer;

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
        }

        if (enemyCollision)
        {
            // enemyCollision is raised from outside; clearing it here makes it trigger once, with
            // the explode sound only near the camera.
            Collide();
            enemyCollision = false;
            if (playSounds)
                FPAudio.PlaySfx(sfxExplode);
        }

        onGround = false;
        Process360Movement();

        if (!collisionX && colliderWall != null)
        {
            // A wall contact flips facing and sets horizontal speed to 6 in the new direction,
            // whatever the incoming speed; a zero vertical speed becomes 3. collisionX latches
            // until the wall is no longer touched.
            direction ^= FPDirection.FACING_RIGHT;
            if(direction == FPDirection.FACING_LEFT)
            {
                velocity.x = -6f;
            }
            else
            {
                velocity.x = 6f;
            }
            if (velocity.y == 0)
                velocity.y = 3f;
            collisionX = true;
            if (playSounds)
                FPAudio.PlaySfx(sfxRebound);
        }
        else if (colliderWall == null)
        {
            collisionX = false;
        }

        // Floor contact sets vertical speed to 6 and roof contact sets -6. collisionY stays
        // latched until neither is touched, so a floor contact followed directly by a roof contact
        // gives no second rebound.
        if (!collisionY && colliderGround != null)
        {
            velocity.y = 6f;
            collisionY = true;
            if (playSounds)
                FPAudio.PlaySfx(sfxRebound);
        }
        else if(!collisionY && colliderRoof != null)
        {
            velocity.y = -6f;
            collisionY = true;
            if (playSounds)
                FPAudio.PlaySfx(sfxRebound);
        }
        else if (colliderRoof == null && colliderGround == null)
        {
            collisionY = false;
        }
    }

    public void Collide()
    {
        animator.Play("Freeze");
        stop = true;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }

    private void State_Done()
    {
        // While the Freeze animation plays, one sparkle per update appears up to 60 units away on
        // each axis.
        Sparkle sparkle = FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-60f, 60f), position.y + UnityEngine.Random.Range(-60f, 60f)) as Sparkle;
        sparkle.spriteRenderer.sprite = null;

        if (animationFinished)
        {
            FPStage.DestroyStageObject(this);
        }
    }
}
