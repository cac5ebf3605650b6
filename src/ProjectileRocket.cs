/*
 * Drives a rocket through a startup phase chosen by rocketType and then a powered flight phase. It
 * damages players of other factions and finally bursts into the effect chosen by explodeType.
 * Update runs every frame: while startupSequence is true it runs the NORMAL, DROP or SMOOTH
 * startup, and afterwards it applies acceleration, gravity and target tracking. Once
 * timeBeforeCollisions has run out, Update hands off to CollisionCheck. CollisionCheck and
 * PlayerCollisionCheck decide when to call CreateExplosion and remove the object, and
 * CreateExplosion may spawn further projectiles that inherit this rocket's faction and
 * parentObject. ObjectCreated resets velocity, faction and most tuning fields, so values meant to
 * last must be assigned after it runs.
 */
using UnityEngine;

public class ProjectileRocket : FPBaseObject
{
    /// <summary>
    /// Object-type id returned by FPStage.RegisterObjectType in Start; shared by every instance and
    /// set back to -1 by ResetStaticVars.
    /// </summary>
    public static int classID = -1;

	[Header("Projectile Settings")]
    public string faction;
    /// <summary>
    /// Copied unchanged into player.damageType when PlayerCollisionCheck damages a player;
    /// ObjectCreated resets it to -1.
    /// </summary>
    public int damageElementType = -1; //for player/neutral only
    public RuntimeAnimatorController animatorController;

    public FPExplodeType explodeType;
    /// <summary>
    /// Fuse length in stage time units. Any value above -1 starts a countdown in Update that
    /// explodes the rocket once timeToExplode reaches it, while -1 leaves the fuse off.
    /// </summary>
    public float explodeTimer = -1f;

    /// <summary>
    /// Selects the startup behaviour in Update: NORMAL waits for timeBeforeCollisions, DROP falls
    /// under dropGravity until it reaches a stopping point, and SMOOTH eases toward startOffset for
    /// 30 time units.
    /// </summary>
    public FPRocketType rocketType;
    /// <summary>
    /// Vertical acceleration during a DROP startup. Its sign picks whether the stop test looks for
    /// reaching the stop height from below (positive) or from above (negative), and zero ends the
    /// drop on the first frame.
    /// </summary>
    public float dropGravity;
    public float dropMinTravelDistance;
    public float dropMaxTravelDistance;
    /// <summary>
    /// Wait after a DROP stop before launch, counted down by deltaTime either in Update or in the
    /// terrain branch of CollisionCheck.
    /// </summary>
    public float dropDelayBeforeActivation;

    public float mainGravity;
    /// <summary>
    /// DROP reads only the y part, as the stop height when there is no target; SMOOTH eases the
    /// whole position toward it.
    /// </summary>
    public Vector2 startOffset;
    /// <summary>
    /// Acceleration and topSpeed act on velocity.x, which in flight is the speed along the heading
    /// rather than a horizontal speed.
    /// </summary>
    public float acceleration;
    public float topSpeed;
    /// <summary>
    /// Player damage is attackPower * 0.1, so the default 5 removes 0.5 health.
    /// </summary>
    public float attackPower = 5f;

    /// <summary>
    /// Largest heading change in degrees per time unit while homing on targetObject.
    /// </summary>
    public float targetTrackSpeed;
    [HideInInspector]
    public GameObject targetObject;

    public bool ignoreTerrain;
    [HideInInspector]
    public bool collision;
    /// <summary>
    /// Counts frames of terrain contact in flight; the rocket explodes once this passes 3, that is
    /// on the fourth frame.
    /// </summary>
    private int terrainDelay;

    [HideInInspector]
    public Animator animator;
    public string launchAnimationName = "Launch";

    public FPHitBox hbTouch;

    [HideInInspector]
    public bool destroyOnPlatforms;
    [HideInInspector]
    public float timeBeforeCollisions;

    //Player stuff
    [HideInInspector]
    public FPBaseObject parentObject;
    /// <summary>
    /// While above zero it counts down in CollisionCheck; when it is spent and
    /// hitstunDisabledHitbox is set, hbTouch is enabled again.
    /// </summary>
    private float hitstun;
    private bool hitstunDisabledHitbox;

    private bool startupSequence = true;
    private float timeToExplode;
    private float startupTimer;
    private float dropTravelDistance;
    /// <summary>
    /// Set once a DROP startup stops moving, either by the height test in Update or by terrain
    /// contact in CollisionCheck. From then on the rocket only waits out dropDelayBeforeActivation.
    /// </summary>
    private bool dropPositionReached;

    //Velocity is capped at this.
    private float terminalVelocity = 8f;

	[Header("Sfx Settings")]
    public float soundRange;
    /// <summary>
    /// Recomputed near the end of each Update from the camera rectangle widened by soundRange.
    /// CollisionCheck runs earlier in the same Update, so its sound calls use the previous frame's
    /// value.
    /// </summary>
    private bool playSounds;

    public AudioClip sfxLaunch;
    public AudioClip sfxExplode;
    public int sfxEnemyHit = 5;

    /// <summary>
    /// Smoke trail attached by AddSmokeTrail; CreateExplosion cuts it when it is not null.
    /// </summary>
    public SmokeTrail trail;
    /// <summary>
    /// Request flag: whichever startup branch launches the rocket spawns the trail once and then
    /// clears the flag.
    /// </summary>
    public bool addSmokeTrail;


    /// <summary>
    /// The animator controller is assigned before base.Start, and the registered class id is also
    /// stored as this object's objectID.
    /// </summary>
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.runtimeAnimatorController = animatorController;

        base.Start();

        classID = FPStage.RegisterObjectType(this, GetType(), 64);
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    /// <summary>
    /// Resets per-spawn state. dropMaxTravelDistance gets a very large value, so unless it is set
    /// later only dropMinTravelDistance and the height test end a drop. hbTouch is enabled again
    /// here in case it was left off.
    /// </summary>
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        collision = false;

        explodeTimer = -1f;
        timeToExplode = 0f;

        // The sorting order is only set when a SpriteRenderer is present.
        if (GetComponent<SpriteRenderer>() != null) GetComponent<SpriteRenderer>().sortingOrder = 2;
        timeBeforeCollisions = 0f;

        startupSequence = true;
        startupTimer = 0f;

        dropMinTravelDistance = 0f;
        dropMaxTravelDistance = 16777215f;

        dropTravelDistance = 0f;
        dropDelayBeforeActivation = 0f;
        dropPositionReached = false;

        hitstunDisabledHitbox = false;

        hbTouch.enabled = true;

        destroyOnPlatforms = false;

        //Set SOME default values because many bugs
        velocity.x = 0f;
        velocity.y = 0f;
        targetObject = null;
        addSmokeTrail = false;
        trail = null;

        faction = "";
        damageElementType = -1;
        explodeType = FPExplodeType.NONE;
    }


    // Update is called once per frame
    void Update()
    {
        // During startup, movement comes only from the velocity set by the chosen branch, not from
        // acceleration or heading.
        if (startupSequence)
        {
            switch(rocketType)
            {
                case FPRocketType.NORMAL:
                    // NORMAL launches as soon as the collision grace period is spent;
                    // CollisionCheck's caller in Update is what counts timeBeforeCollisions down.
                    if (timeBeforeCollisions <= 0f)
                    {
                        startupSequence = false;
                        if (addSmokeTrail)
                        {
                            AddSmokeTrail();
                            addSmokeTrail = false;
                        }
                    }
                    break;

                case FPRocketType.DROP:
                    if (!dropPositionReached)
                    {
                        // Gravity is added and the result is clamped to plus or minus 8. For
                        // example, velocity.y 7.5 with dropGravity 1 and deltaTime 1 gives 8, not
                        // 8.5.
                        velocity.y = Mathf.Clamp(velocity.y + dropGravity * FPStage.deltaTime, -terminalVelocity, terminalVelocity);
                        if (targetObject != null)
                        {
                            // The drop stops once it has travelled at least dropMinTravelDistance
                            // and has either reached the target's height in its direction of
                            // travel or exceeded dropMaxTravelDistance. For example, with positive
                            // gravity, a minimum of 32 and the target 100 above, it stops on the
                            // first frame where both hold.
                            if ((dropGravity > 0 && dropTravelDistance >= dropMinTravelDistance && (position.y >= targetObject.transform.position.y || dropTravelDistance >= dropMaxTravelDistance)) ||
                                (dropGravity < 0 && dropTravelDistance >= dropMinTravelDistance && (position.y <= targetObject.transform.position.y || dropTravelDistance >= dropMaxTravelDistance)) ||
                                dropGravity == 0)
                            {
                                // The target is cleared so the flight phase does not home on it.
                                targetObject = null;
                                velocity = new Vector2(0f, 0f);
                                dropPositionReached = true;
                            }

                        }
                        else
                        {
                            // Without a target, the same test uses startOffset.y as the stop
                            // height.
                            if ((dropGravity > 0 && dropTravelDistance >= dropMinTravelDistance && (position.y >= startOffset.y || dropTravelDistance >= dropMaxTravelDistance)) ||
                                (dropGravity < 0 && dropTravelDistance >= dropMinTravelDistance && (position.y <= startOffset.y || dropTravelDistance >= dropMaxTravelDistance)) ||
                                 dropGravity == 0)
                            {
                                velocity = new Vector2(0f, 0f);
                                dropPositionReached = true;
                            }
                        }
                    }
                        
                       
                        

                    if (dropPositionReached)
                    {
                        // Launch sets up the hitbox, trail, animation and launch sound, but only
                        // once the delay has run out.
                        if (dropDelayBeforeActivation <= 0f)
                        {
                            if (addSmokeTrail)
                            {
                                AddSmokeTrail();
                                addSmokeTrail = false;
                            }

                            hbTouch.enabled = true;
                            startupSequence = false;

                            if (!string.IsNullOrEmpty(launchAnimationName)) animator.Play(launchAnimationName);

                            if (playSounds)
                            {
                                FPAudio.PlaySfx(sfxLaunch);
                            }
                        }
                        else
                        {
                            dropDelayBeforeActivation -= FPStage.deltaTime;
                        }
                    }
                    break;

                case FPRocketType.SMOOTH:
                    // Moves 1/div of the remaining gap toward startOffset each frame. With
                    // frameScale 1, div is 5, so going from x 0 toward 100 the position runs 20,
                    // 36, 48.8 and so on.
                    float div = 5f * FPStage.frameScale;
                    position = (position * (div - 1) + startOffset) / div;
                    startupTimer += FPStage.deltaTime;

                    // Velocity is zeroed so the shared movement step below adds nothing during the
                    // ease.
                    velocity = new Vector2(0f, 0f);
                    
                    // Launch happens once startupTimer exceeds 30 time units.
                    if (startupTimer > 30f)
                    {
                        if (addSmokeTrail)
                        {
                            AddSmokeTrail();
                            addSmokeTrail = false;
                        }

                        startupSequence = false;

                        if (!string.IsNullOrEmpty(launchAnimationName)) animator.Play(launchAnimationName);

                        if (playSounds)
                        {
                            FPAudio.PlaySfx(sfxLaunch);
                        }

                    }
                    break;
            }

                //Actually do the movement every frame not just on drop finish
                position.x += velocity.x * FPStage.deltaTime;
                position.y += velocity.y * FPStage.deltaTime;


                //Distance calc for drops
            if (rocketType == FPRocketType.DROP && !dropPositionReached)
            {
                // Travel counts this frame's vertical speed only while the drop is still running;
                // it is the value that dropMinTravelDistance and dropMaxTravelDistance are
                // measured against.
                dropTravelDistance += Mathf.Abs(velocity.y) * FPStage.deltaTime;
            }
                
        }
        else
        {
            // In flight, mainGravity builds a straight vertical velocity.y, while velocity.x grows
            // by acceleration up to topSpeed and is applied along the heading.
            velocity.y += mainGravity * FPStage.deltaTime;
            velocity.x = Mathf.Min(velocity.x + acceleration * FPStage.deltaTime, topSpeed);
            if (targetObject != null)
            {
                float targetAngle = Mathf.Atan2(targetObject.transform.position.y - position.y, targetObject.transform.position.x - position.x) * Mathf.Rad2Deg;
                // The expression (targetAngle - angle + 540) % 360 - 180 picks the shorter turn.
                // For example, angle 350 with target 10 gives (10 - 350 + 540) % 360 - 180 = 20, a
                // 20-degree turn instead of -340. The turn is then clamped to targetTrackSpeed and
                // scaled by deltaTime.
                angle += Mathf.Max(Mathf.Min((targetAngle - angle + 540f) % 360f - 180f, targetTrackSpeed), targetTrackSpeed * -1f) * FPStage.deltaTime;
            }
            float drawAngle = angle;
            // Facing left mirrors the heading by 180 degrees, matching the negative x scale set
            // below.
            if (direction == FPDirection.FACING_LEFT) drawAngle += 180f;
            position.x += Mathf.Cos(Mathf.Deg2Rad * drawAngle) * velocity.x * FPStage.deltaTime;
            position.y += Mathf.Sin(Mathf.Deg2Rad * drawAngle) * velocity.x * FPStage.deltaTime + velocity.y * FPStage.deltaTime;
        }

        if (direction == FPDirection.FACING_LEFT) scale.x = -1f;
        else scale.x = 1f;

        // Collision checks are skipped entirely during the grace period, which also keeps a NORMAL
        // startup waiting.
        if (timeBeforeCollisions > 0) timeBeforeCollisions -= FPStage.deltaTime;
        else CollisionCheck();

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }

        //timed explosions
        if (explodeTimer > -1f)
        {
            // The fuse counts stage time in both startup and flight. For example, explodeTimer 60
            // explodes on the first frame where the sum reaches 60.
            timeToExplode += FPStage.deltaTime;
            if(timeToExplode >= explodeTimer)
            {
                CreateExplosion();
                FPStage.DestroyStageObject(this);
            }
        }

                
    }


    /// <summary>
    /// Handles, in order, player hits, shield reflection, a pending collision flag, hitstun
    /// recovery and terrain contact. Player hits run first, so a rocket reflected this frame still
    /// uses its old faction for them.
    /// </summary>
    void CollisionCheck()
    {
        FPBaseObject obj = null;
        PlayerCollisionCheck();


        //Milla shield block check
        obj = null;
        while (FPStage.ForEach(MillaShield.classID, ref obj))
        {
            MillaShield shield = (MillaShield)obj;

            // Only shields of another faction reflect the rocket. Reversing velocity and taking
            // the shield owner's faction and parentObject turns it against its former side.
            if (faction != shield.parentObject.faction && FPCollision.CheckOOBB(this, hbTouch, obj, shield.hbBlock))
            {
                FPAudio.PlaySfx(shield.sfxBlock);

                velocity.x *= -1;
                velocity.y *= -1;
                parentObject = shield.parentObject;
                faction = shield.parentObject.faction;

                // Spawns a HitBlock effect at the midpoint between shield and rocket, jittered by
                // up to 10 units on each axis.
                FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) * 0.5f + UnityEngine.Random.Range(-10f, 10f), (shield.position.y + position.y) * 0.5f + UnityEngine.Random.Range(-10f, 10f));
            }
        }

        // A set collision flag explodes the rocket at once; ObjectCreated clears the flag.
        if (collision)
        {
            CreateExplosion();
            FPStage.DestroyStageObject(this);
            if (playSounds) FPAudio.PlaySfx(sfxExplode);
        }

        if (hitstun > 0)
        {
            hitstun -= FPStage.deltaTime;
        }
        else if (hitstunDisabledHitbox)
        {
            hbTouch.enabled = true;
            hitstunDisabledHitbox = false;
        }

        //terrain collisions

        bool terrain = false;
        // A DROP still in startup checks a larger 24-unit circle. On contact it ends the drop just
        // as the height test does, launching at once if no delay remains, and it does not explode.
        if (rocketType == FPRocketType.DROP && startupSequence)
        {
            // destroyOnPlatforms chooses whether platforms count as terrain; when it is false, the
            // through-platforms check is used.
            if (!destroyOnPlatforms)
            {
                terrain = FPCollision.CheckTerrainCircleThroughPlatforms(this, 24f, true);
            }
            else
            {
                terrain = FPCollision.CheckTerrainCircle(this, 24f);
            }
            if(!collision && !ignoreTerrain && terrain)
            {
                targetObject = null;
                velocity = new Vector2(0f, 0f);
                dropPositionReached = true;
                if (dropDelayBeforeActivation <= 0f)
                {
                    if (addSmokeTrail)
                    {
                        AddSmokeTrail();
                        addSmokeTrail = false;
                    }

                    hbTouch.enabled = true;
                    startupSequence = false;

                    if (!string.IsNullOrEmpty(launchAnimationName)) animator.Play(launchAnimationName);

                    if (playSounds)
                    {
                        FPAudio.PlaySfx(sfxLaunch);
                    }

                }
                else
                {
                    dropDelayBeforeActivation -= FPStage.deltaTime;
                }
            }
        }
        else
        {
            // In flight, and in any startup other than DROP, the terrain circle has a radius of 12
            // units.
            if (!destroyOnPlatforms)
            {
                terrain = FPCollision.CheckTerrainCircleThroughPlatforms(this, 12f, true);
            }
            else
            {
                terrain = FPCollision.CheckTerrainCircle(this, 12f);
            }
            if (!collision && !ignoreTerrain && terrain)
            {

                // The rocket is held still while touching terrain. Because velocity.x is also the
                // flight speed, the rocket stays stopped until acceleration rebuilds it.
                velocity.x = 0f;
                velocity.y = 0f;
                ++terrainDelay;
                if (terrainDelay > 3)
                {
                    CreateExplosion();
                    FPStage.DestroyStageObject(this);
                    if (playSounds) FPAudio.PlaySfx(sfxExplode);
                }
            }
        }
    }

    /// <summary>
    /// Damage and block are handled separately. A player without invincibility gets health damage
    /// and knockback, and any overlapping player whose guardTime is at most 15 then makes the
    /// rocket explode.
    /// </summary>
    void PlayerCollisionCheck()
    {
        FPBaseObject obj = null;

        //Player collision check
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer player = (FPPlayer)obj;

            if (faction != player.faction && FPCollision.CheckOOBB(this, hbTouch, obj, player.hbTouch))
            {
                //Player damage
                if (player.invincibilityTime <= 0f)
                {
                    player.healthDamage += attackPower * 0.1f;
                    player.damageType = damageElementType;
                    // Knockback is the horizontal part of the flight heading times the speed in
                    // velocity.x. For example, angle 0 facing left with speed 4 gives cos(180°) *
                    // 4 = -4.
                    player.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * (angle + (direction == FPDirection.FACING_LEFT ? 180 : 0))) * velocity.x;
                }

                //Player block
                if (player.guardTime <= 15f)
                {

                    CreateExplosion();
                    FPStage.DestroyStageObject(this);

                    if (playSounds)
                    {
                        FPAudio.PlaySfx(sfxExplode);
                    }
                    // ForEachBreak ends the FPStage.ForEach walk before returning, so the rocket
                    // explodes on at most one player per call.
                    FPStage.ForEachBreak();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Hides the rocket by dropping its animator controller and sprite, then spawns the effect
    /// chosen by explodeType. Every caller shown removes the object afterwards.
    /// </summary>
    void CreateExplosion()
    {
        if (trail != null) CutSmokeTrail();
        animator.runtimeAnimatorController = null;
        GetComponent<SpriteRenderer>().sprite = null;
        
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

            //Burst types
            case FPExplodeType.WHITEBURST:
            case FPExplodeType.WOODBURST:
            case FPExplodeType.EARTHBURST:
            case FPExplodeType.WATERBURST:
            case FPExplodeType.FIREBURST:
            case FPExplodeType.METALBURST:

                // All six burst kinds share one WhiteBurst spawn placed at random within half the
                // hitbox extent, and SetType picks its look.
                WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + UnityEngine.Random.Range(hbTouch.left*0.5f, hbTouch.right*0.5f),
                position.y + UnityEngine.Random.Range(hbTouch.bottom*0.5f, hbTouch.top*0.5f));

                burst.SetType(explodeType); //Visual setting
                break;
            case FPExplodeType.EGGBOMB:
                FPStage.CreateStageObject(Explosion.classID, position.x, position.y);

                // Twenty bomblets fan upward. The angle ((i * 33) % 150) + 15 spans 15 to 164
                // degrees, and the speed factor (i / 15) + 1 uses integer division, so i 0 to 14
                // leave at speed 3 and i 15 to 19 at speed 6. For example, i 1 goes at 48 degrees
                // with speed 3.
                for (int i = 0; i < 20; i++)
                {
                    PellerBomb obj = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID, position.x, position.y + 5f);
                    obj.direction = direction;
                    obj.velocity.x = UnityEngine.Mathf.Cos(Mathf.Deg2Rad * (((i * 33) % 150) + 15)) * ((i / 15) + 1) * 3f;
                    obj.velocity.y = UnityEngine.Mathf.Sin(Mathf.Deg2Rad * (((i * 33) % 150) + 15)) * ((i / 15) + 1) * 3f +  UnityEngine.Random.Range(0f, 3f);
                    // Fuses spread between 60 and 120 by the sine of i * 38 degrees; i 0 gets 90.
                    obj.explodeTimer = 90f + UnityEngine.Mathf.Sin(Mathf.Deg2Rad * i * 38f) * 30f;
                    obj.parentObject = parentObject;
                    obj.faction = faction;
                }

                // Screen shake is only ever raised to 20 here, never lowered.
                FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 20f);
                break;

            case FPExplodeType.ICEWALL:
                burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x + UnityEngine.Random.Range(hbTouch.left * 0.5f, hbTouch.right * 0.5f),
                position.y + UnityEngine.Random.Range(hbTouch.bottom * 0.5f, hbTouch.top * 0.5f));

                burst.SetType(explodeType); //Visual setting

                NeeraIceWall wall = (NeeraIceWall)FPStage.CreateStageObject(NeeraIceWall.classID, position.x, position.y + 4f);
                wall.faction = faction;
                // The ice wall moves opposite to the rocket's velocity.x.
                wall.velocity.x = velocity.x * -1f;
                break;

            case FPExplodeType.BIGEXPLOSION:
                FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);
                FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15f);
				FPAudio.PlaySfx (sfxExplode);
                break;


            case FPExplodeType.WARHEADEXPLOSION:
                WarheadExplosion exp = (WarheadExplosion)FPStage.CreateStageObject(WarheadExplosion.classID, position.x, position.y);
                exp.faction = faction;
                FPAudio.PlaySfx(sfxExplode);
                break;

            case FPExplodeType.SPLASHBOMB:
                burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                burst.scale = new Vector2(2f, 2f);
                FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 12f);
                for (int i = 0; i < 8; i++)
                {
                    FPStage.CreateStageObject(WhiteBurst.classID, position.x + UnityEngine.Random.Range(hbTouch.left, hbTouch.right),
                        position.y + UnityEngine.Random.Range(hbTouch.bottom, hbTouch.top));
                }
                // A "Player" rocket renames its faction to "SplashBomb". The player check, which
                // skips equal factions, can then hit players whose faction is "Player". The rename
                // also keeps a nested CreateExplosion from entering this branch again.
                if (faction == "Player")
                {
                    faction = "SplashBomb";
                    PlayerCollisionCheck();
                }

                
                break;
        }
        
    }

    /// <summary>
    /// Spawns a SmokeTrail at the rocket and makes the rocket its parent. The reference is kept so
    /// that CreateExplosion can cut the trail.
    /// </summary>
    public void AddSmokeTrail()
    {
        trail = null;
        trail = (SmokeTrail)FPStage.CreateStageObject(SmokeTrail.classID, position.x, position.y);
        trail.parentObject = this;
    }

    /// <summary>
    /// Detaches the trail before calling CutTrail, and drops the reference so it is not cut twice.
    /// </summary>
    void CutSmokeTrail()
    {
        trail.parentObject = null;
        trail.CutTrail();
        trail = null;
    }


    /// <summary>
    /// Turns by the given degrees in the facing direction: a positive value raises angle when
    /// facing right and lowers it when facing left.
    /// </summary>
    void DoRotation(float degrees)
    {
        if (direction == FPDirection.FACING_RIGHT)
        {
            angle += degrees;
        }
        else
        {
            angle -= degrees;
        }
    }

    /// <summary>
    /// Points angle along velocity, adding 180 when facing left so that the extra 180 at draw time
    /// in Update cancels out. For example, velocity (-3, 0) facing left gives 360, which is drawn
    /// as 540, a heading of 180.
    /// </summary>
    void UpdateAngle()
    {
        //vertical rockets
        angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        if (direction == FPDirection.FACING_LEFT)
        {
            angle += 180f;
        }
    }

    /// <summary>
    /// Spawns a motionless Dust of unit scale at the rocket's position.
    /// </summary>
    private void DustTrail()
    {
        Dust nextObj = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
        nextObj.xOffset = 0f;
        nextObj.yOffset = 0f;
        nextObj.velocity = new Vector2(0f, 0f);
        nextObj.scale = new Vector3(1f, 1f, 1f);
    }
}
