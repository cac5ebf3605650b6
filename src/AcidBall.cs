/*
 * Runs an acid projectile as a two-state machine. Update decides whether the ball is near enough
 * to the camera to count as audible, then runs the current state once objects are registered.
 * State_Default applies gravity and movement, lets a large ball hurt players it touches, and
 * reflects the ball off shields of another faction. It switches to State_Explode when it hits
 * ground or water or when collision is set. State_Explode plays the burst animation and hurts
 * players while it plays. A large ball then spawns two small balls before the object is destroyed.
 */
using UnityEngine;

public class AcidBall : FPBase360
{
    public static int classID = -1;
    //New State Machine
    public FPObjectState state;

    [Header("Projectile Settings")]
    public string faction;
    public float gravityStrength;
    public FPHitBox hbTouch;
    public bool splitOnImpact;
    public FPWaterSurface targetWaterSurface;
    public bool checkLayersForAttacks = false;
    [HideInInspector] public FPBaseObject parentObject;
    [HideInInspector] public bool collision;
    [HideInInspector] public Animator animator;
    private bool playSounds;
    [Header("Sfx Settings")]
    public float soundRange;
    private AudioSource audioChannel;
    public AudioClip sfxExplode;

    public float explodeTimer = -1;

    // Start is called before the first frame update
    void Start()
    {
        state = State_Default;
        animator = GetComponent<Animator>();
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 128);
        objectID = classID;
    }

    /// <summary>
    /// Setting classID back to -1 makes the next Start register the type again and take a fresh
    /// pool ID.
    /// </summary>
    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// ObjectCreated clears splitOnImpact, so a ball starts small unless a caller sets the flag
    /// after creating it.
    /// </summary>
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        //Initilize State to be State_Default
        this.collision = false;
        this.onGround = false;
        this.splitOnImpact = false;
        this.state = State_Default;
        explodeTimer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // The camera rectangle is widened by soundRange on each side. For example, with left 0,
        // right 400 and soundRange 64, any x from -64 to 464 counts.
        if (position.x >= FPCamera.stageCamera.left - soundRange
                && position.x <= FPCamera.stageCamera.right + soundRange
                && position.y <= FPCamera.stageCamera.top + soundRange
                && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }

        if (FPStage.objectsRegistered)
        {
            if (state != null)
            {
                state();
            }
        }
    }
    //State Machine
    void State_Default()
    {
        // The animation is picked again every frame, so a change to splitOnImpact shows up at
        // once.
        if (splitOnImpact)
        {
            animator.Play("Large");
        }
        else
        {
            animator.Play("Small");
        }
        velocity.y += gravityStrength * FPStage.deltaTime;
        //Do Movement
        Process360Movement();
        if (splitOnImpact)
        {
            FPBaseObject anyPlayer = null;
            while (FPStage.ForEach(FPPlayer.classID, ref anyPlayer))
            {
                FPPlayer player = (FPPlayer)anyPlayer;
                if (player.invincibilityTime <= 0
                    && faction != player.faction
                    && FPCollision.CheckOOBB(this, hbTouch, anyPlayer, player.hbTouch, checkLayersForAttacks, false, false))
                {
                    // Mathf.Max keeps any larger damage already pending on the player. A graze
                    // never lowers a stronger hit queued in the same frame.
                    player.healthDamage = Mathf.Max(player.healthDamage, 0.5f);
                    player.damageType = 0;
                }
            }
        }

        FPBaseObject anyShield = null;
        while (FPStage.ForEach(MillaShield.classID, ref anyShield))
        {
            MillaShield shield = (MillaShield)anyShield;
            if (faction != shield.parentObject.faction &&
                FPCollision.CheckOOBB(this, hbTouch, anyShield, shield.hbBlock, checkLayersForAttacks, false, false))
            {
                FPAudio.PlaySfx(shield.sfxBlock);
                // Reversing both axes sends the ball back along the way it came.
                this.velocity.x = -this.velocity.x;
                this.velocity.y = -this.velocity.y;
                //overwites any existing parent so that score goes correctly.
                parentObject = shield.parentObject;
                // Once the faction matches the shield owner, the faction test stops this same
                // shield from reflecting the ball again on later frames.
                faction = shield.parentObject.faction;
                // A HitBlock effect appears at the midpoint between shield and ball, jittered by
                // up to 10 units on each axis.
                FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + this.position.x) / 2 + Random.Range(-10f, 10f), (shield.position.y + this.position.y) / 2 + Random.Range(-10f, 10f));
            }
        }

        if (targetWaterSurface != null)
        {
            // Only a falling ball below the surface line counts, so a ball rising out of the water
            // does not trigger.
            if (velocity.y < 0 && position.y < targetWaterSurface.position.y)
            {
                collision = true;
            }
        }
        if (collision)
        {
            state = State_Explode;
            if (splitOnImpact)
            {
                FPAudio.PlaySfx(sfxExplode);
            }
        }
        // The ground check comes after the collision branch. Ground contact therefore explodes the
        // ball even when collision is false.
        if (colliderGround != null)
        {
            state = State_Explode;
        }
    }
    void State_Explode()
    {
        //Actions
        if (splitOnImpact)
        {
            animator.Play("Large_Explode");
            FPBaseObject anyPlayer = null;
            while (FPStage.ForEach(FPPlayer.classID, ref anyPlayer))
            {
                FPPlayer player = (FPPlayer)anyPlayer;
                if (FPCollision.CheckOOBB(this, hbTouch, anyPlayer, player.hbTouch, checkLayersForAttacks, false, false) && player.invincibilityTime <= 0)
                {
                    // Damage lands only during the first pass of the explosion animation. The
                    // sound is played for each player hit on each frame.
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                    {
                        player.healthDamage = Mathf.Max(player.healthDamage, 0.5f);
                        FPAudio.PlaySfx(sfxExplode);
                    }
                }
            }
        }
        else
        {
            animator.Play("Small_Explode");
        }


        if (explodeTimer < 3)
        {
            explodeTimer += FPStage.deltaTime;
            if (splitOnImpact)
            {
                // The split happens only on the frame the timer first reaches 3. Each child gets
                // an upward velocity of 4 and a sideways velocity of -2 or 2.
                if (explodeTimer >= 3)
                {
                    AcidBall tempObject;

                    tempObject = (AcidBall)FPStage.CreateStageObject(classID, position.x, position.y);
                    tempObject.velocity.x = -2f;
                    tempObject.velocity.y = 4f;

                    tempObject = (AcidBall)FPStage.CreateStageObject(classID, position.x, position.y);
                    tempObject.velocity.x = 2f;
                    tempObject.velocity.y = 4f;
                }
            }
        }
        if (explodeTimer >= 3)
        {
            // The object is removed only after the timer reaches 3 and the current animation has
            // finished playing.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                FPStage.DestroyStageObject(this);
            }
        }
    }
}
