/*
 * Runs an ice-wall projectile that drifts under optional gravity, hurts opposing players, launches
 * falling same-faction players upward, reflects opposing basic projectiles, and shatters after a
 * timer or on contact. Start registers a pool of 32 and hides the template, and ObjectCreated
 * rearms each pooled copy with a 300-unit fuse. Update runs State_Default until some trigger calls
 * Collide. Collide only sets the stop flag, so the rest of that frame's checks still run and the
 * break happens in State_Done on the next Update. State_Done spawns eight glass shards, plays the
 * explode clip and removes the wall from the stage.
 */
using UnityEngine;

public class NeeraIceWall : FPBase360
{
    /// <summary>
    /// Pool type ID from FPStage.RegisterObjectType; it is -1 until Start runs, and ResetStaticVars
    /// sets it back to -1.
    /// </summary>
    public static int classID = -1;

    [Header("Projectile Settings")]
    public string faction;
    public float gravityStrength = 0f;
    public float attackPower;
    public bool ignoreTerrain = false;
    public FPHitBox hbTouch;
    [HideInInspector]
    public FPPlayer parentObject;
    [HideInInspector]
    public bool enemyCollision = false;
    [HideInInspector]
    public bool animationFinished = false;
    /// <summary>
    /// Accumulates stage time; a sparkle spawns each time it passes 35, and then it restarts at 0.
    /// </summary>
    private float sparkleTimer;
    /// <summary>
    /// Set by Collide; once true, the next Update shatters and removes the wall instead of running
    /// its default behaviour.
    /// </summary>
    private bool stop;
	[Header("Sfx Settings")]
	public float soundRange;
	public AudioClip sfxBlock;
	public AudioClip sfxExplode;

    [HideInInspector]
    public Vector2 attackKnockback;

    private Renderer render;

    /// <summary>
    /// Time spent overlapping terrain; contact must last 3 units before the wall breaks, and any
    /// frame without contact resets it to 0.
    /// </summary>
    private float wallTimer;

    /// <summary>
    /// Counts down in State_Default only while above -1; ObjectCreated sets it to 300, so a value
    /// of -1 or less turns the timeout off.
    /// </summary>
    public float explodeTimer = -1;
    public float attackEnemyInvTime = 5;

    /// <summary>
    /// Editor outline of hbTouch as a dark red rectangle, drawn from the hitbox edges offset by the
    /// transform position.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 vertex1 = new Vector3();
        Vector3 vertex2 = new Vector3();
        vertex1.z = 0;
        vertex2.z = 0;

        //Attack hitbox visual
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            vertex1.x = transform.position.x + hbTouch.left;
            vertex2.x = transform.position.x + hbTouch.right;
            vertex1.y = transform.position.y + hbTouch.top;
            vertex2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(vertex1, vertex2);

            vertex1.x = transform.position.x + hbTouch.left;
            vertex2.x = transform.position.x + hbTouch.right;
            vertex1.y = transform.position.y + hbTouch.bottom;
            vertex2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vertex1, vertex2);

            vertex1.x = transform.position.x + hbTouch.left;
            vertex2.x = transform.position.x + hbTouch.left;
            vertex1.y = transform.position.y + hbTouch.top;
            vertex2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vertex1, vertex2);

            vertex1.x = transform.position.x + hbTouch.right;
            vertex2.x = transform.position.x + hbTouch.right;
            vertex1.y = transform.position.y + hbTouch.top;
            vertex2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vertex1, vertex2);
        }
    }

    private void Start()
    {
		render = GetComponent<Renderer>();
        base.Start();
        // Registers room for 32 pooled copies; the template is then deactivated so that only
        // copies made by CreateStageObject take part.
        classID = FPStage.RegisterObjectType(this, this.GetType(), 32);
        objectID = classID;
        gameObject.SetActive(false);

    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        // Pooled copies are reused, so every per-life field is reset here: the fuse goes back to
        // 300, the flags are cleared and any flashing material is undone.
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        explodeTimer = 300;
        animationFinished = false;
        stop = false;
        enemyCollision = false;
		render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
    }

    void Update()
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

    void State_Default()
    {
        sparkleTimer += FPStage.deltaTime;
        if (sparkleTimer > 35)
        {
            sparkleTimer = 0;

            float sparkleDistance = UnityEngine.Random.Range(0.0f, 40.0f);
            // Places the sparkle 0 to 40 units along the direction (sin, cos) of groundAngle, plus
            // up to 10 units of jitter on each axis; at angle 0 that direction is straight up.
            Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + Mathf.Sin(Mathf.Deg2Rad * groundAngle) * sparkleDistance + UnityEngine.Random.Range(-10.0f, 10.0f), transform.position.y + Mathf.Cos(Mathf.Deg2Rad * groundAngle) * sparkleDistance + UnityEngine.Random.Range(-10.0f, 10.0f));
            sparkle.spriteRenderer.sprite = null;
        }

        velocity.y += gravityStrength * FPStage.deltaTime;

        // While grounded, the wall takes the ground's angle and its ground speed is zeroed before
        // movement runs.
        if (onGround)
        {
            angle = groundAngle;
            groundVel = 0;
        }

        Process360Movement();

        // A radius-4 circle check; grazes shorter than 3 time units are ignored.
        if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 4))
        {
            wallTimer += FPStage.deltaTime;
            if (wallTimer >= 3)
            {
                Collide();
            }

        }
        else
        {
            wallTimer = 0;
        }

        // Knockback of length 5 along the same (sin, cos) direction of groundAngle; at angle 0 it
        // is (0, 5).
        attackKnockback = new Vector2(Mathf.Sin(Mathf.Deg2Rad * groundAngle) * 5, Mathf.Cos(Mathf.Deg2Rad * groundAngle) * 5);

        if (explodeTimer > -1)
        {
            explodeTimer -= FPStage.deltaTime;
            if (explodeTimer < 0)
            {
                Collide();
            }
            else if (explodeTimer < 60)
            {
                // Over the last 60 units the material toggles every 3 units: at 58 (58 % 6 = 4) it
                // is default, and at 56 (remainder 2) it flashes.
                if (explodeTimer % 6 < 3)
                {
					render.material = FPResources.material[FPResources.MATERIAL_LOWFLASH];

                }
                else
                {
					render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                }
            }

        }

        FPBaseObject baseObject = null;
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            baseObject = null;
            FPPlayer player;
            // Cached overlap result for the current player only; it is cleared at the top of each
            // pass, so the hitbox test runs at most once per player.
            bool? collision = null;
            //Touch Attacking
            while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
            {
                player = (FPPlayer)baseObject;
                collision = null;
                // Players who are still invincible are skipped entirely, whatever their faction.
                if (player.invincibilityTime <= 0)
                {
                    if (faction != player.faction)
                    {
                        if (collision == null)
                        {
                            collision = FPCollision.CheckOOBB(this, hbTouch, baseObject, player.hbTouch);
                        }
                        if (collision != null && (bool)collision)
                        {
                            player.healthDamage += .5f;
                            player.hurtKnockbackX = attackKnockback.x;
                            player.hurtKnockbackY = attackKnockback.y;
                            // A player with guardTime above 15 takes the damage and knockback but
                            // leaves the wall standing, so the hit can repeat on later frames.
                            if (player.guardTime <= 15)
                            {
                                Collide();
                            }
                        }
                    }
                    else if (!player.onGround && player.velocity.y < 0 && player.state != player.State_KO && player.state != player.State_KO_Recover)
                    {
                        if (collision == null)
                        {
                            collision = FPCollision.CheckOOBB(this, hbTouch, baseObject, player.hbTouch);
                        }
                        if (collision != null && (bool)collision)
                        {
                            player.state = player.State_InAir;
                            player.velocity.y = 12f;
                            player.SetPlayerAnimation("Spring", 0, 0, false);
                            player.jumpReleaseFlag = false;
                            player.jumpAbilityFlag = false;
                            player.boostCount = 0;
                            Collide();
                        }
                    }

                }
            }
        }

        // enemyCollision is public and this class only clears it; when it is raised, the wall is
        // spent and the explode clip plays only if the wall is inside the camera rectangle widened
        // by soundRange on every side.
        if (enemyCollision)
        {
            Collide();
            enemyCollision = false;
            if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange
                && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
            {
                FPAudio.PlaySfx(sfxExplode);
            }
        }

        if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileBasic), ProjectileBasic.classID))
        {
            baseObject = null;
            while (FPStage.ForEach(ProjectileBasic.classID, ref baseObject))
            {
                ProjectileBasic projectile = (ProjectileBasic)baseObject;
                // Only projectiles of another faction are reflected: each one reverses at half
                // speed and takes this wall's parentObject and faction, so the same projectile no
                // longer matches this test.
                if (projectile.faction != faction && FPCollision.CheckOOBB(this, hbTouch, baseObject, projectile.hbTouch))
                {
                    FPAudio.PlaySfx(sfxBlock);
                    projectile.velocity.x = projectile.velocity.x * -0.5f;
                    projectile.velocity.y = projectile.velocity.y * -0.5f;
                    projectile.parentObject = parentObject;
                    projectile.faction = faction;
                    // The block effect appears at the midpoint between the projectile and the
                    // wall, jittered by up to 10 units per axis.
                    FPStage.CreateStageObject(HitBlock.classID, (projectile.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10, 10), (projectile.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10, 10));
                    Collide();
                }
            }
        }
    }

    /// <summary>
    /// Can be called several times in one frame; it only flags the wall, and the break happens on
    /// the next Update.
    /// </summary>
    public void Collide()
    {
        stop = true;
    }

    void State_Done()
    {
        // Eight shards at 45-degree steps start 10 units from the centre and fly out at speed 8,
        // with up to 5 of horizontal jitter and an extra 3 to 6 upward; for example, i = 2 (90
        // degrees) starts 10 above and moves up at 11 to 14.
        for (int i = 0; i < 8; ++i)
        {
            Glass shard = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 10, position.y + Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 10);
            shard.velocity.x = Mathf.Cos(i * 45 * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(-5.0f, 5.0f);
            shard.velocity.y = Mathf.Sin(i * 45 * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range(3.0f, 6.0f);
            shard.gravityStrength = -0.7f;
            shard.debrisSprite = Resources.Load<Sprite>("IceBlockDebris");
        }
        FPAudio.PlaySfx(sfxExplode);
        FPStage.DestroyStageObject(this);
    }
}
