/*
 * Drives a spark that grows into view and then fires a ring of ProjectileBasic objects before
 * bursting. Over launchDelay frame units it scales from 0 to 1 while aiming, either at the player
 * nearest along x or straight down along negative y. After that, it releases one projectile every
 * subprojectileFiringPeriod frame units, each rotated a further equal step around a full circle
 * from the aim angle. After the last one it spawns a WhiteBurst and destroys itself. Contact
 * damage to players is checked every frame throughout.
 */
using UnityEngine;

//Description: A spark that creates balls on a timed delay

public class DelaySpark : FPBaseObject
{
    [Header("Projectile Settings")]
    public string faction;

    public float launchDelay;
    public float launchSpeed;
    /// <summary>
    /// Time between shots carries over, so a large deltaTime can release several shots in one
    /// frame.
    /// </summary>
    public float subprojectileFiringPeriod = 6; //time between firing subprojectiles
    public int subprojectileTotalCount = 12; //number of subprojectiles fired
    public bool targetThePlayer;
    public FPHitBox hbTouch;
    public RuntimeAnimatorController childAnimator;

    public static int classID = -1;

    /// <summary>
    /// Aim direction in radians. It is fixed once the spark launches.
    /// </summary>
    private float launchAngle;
    /// <summary>
    /// Before launch it counts toward launchDelay; after launch it holds the time left over toward
    /// the next shot.
    /// </summary>
    private float launchTimer;

    [HideInInspector]
    public int launchCount;
    [HideInInspector]
    public FPBaseObject parentObject;
    [HideInInspector]
    public bool collision;
    [HideInInspector]
    public Animator animator;
    private bool isLaunched = false;

    [Header("Sfx Settings")]
    public float soundRange;
    /// <summary>
    /// Set from the camera bounds widened by soundRange each frame. It gates only the explosion
    /// sound.
    /// </summary>
    private bool playSounds;
    public AudioClip sfxShoot;
    public AudioClip sfxExplode;

    // Use this for initialization
    void Start()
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
        collision = false;
        launchTimer = 0;
        velocity.x = 0;
        velocity.y = 0;
        // The spark starts invisible at scale 0 and grows in Update.
        scale = new Vector3(0, 0, 1);
        launchCount = 0;
        isLaunched = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (FPStage.objectsRegistered == false) { return; }

        launchTimer += FPStage.deltaTime;
        if (!isLaunched)
        {
            // Scale is launchTimer divided by launchDelay, capped at 1. With launchDelay 30, the
            // scale is 0.5 at 15 frame units.
            scale = new Vector3(Mathf.Min(launchTimer * (1.0f / launchDelay), 1.0f), Mathf.Min(launchTimer * (1.0f / launchDelay), 1.0f), 1);

            if (launchTimer >= launchDelay)
            {
                isLaunched = true;
                // Subtracting rather than zeroing keeps the overshoot, so the first shot's timing
                // stays exact.
                launchTimer -= launchDelay;
            }
        }

        if (isLaunched)
        {
            while (launchCount < subprojectileTotalCount && launchTimer >= subprojectileFiringPeriod)
            {
                launchTimer -= subprojectileFiringPeriod;
                // Shot n is rotated −(n+1)·360/total degrees from launchAngle. With 12 shots that
                // is −30°, −60° and so on, and the twelfth shot lands back on launchAngle.
                float subProjAng = FPCommon.deg2Rad * (launchCount + 1) * -(360f / subprojectileTotalCount); //defines the subprojectile's angle based on what launch is occuring
                float projAng = launchAngle + subProjAng;
                // If leftover time remains, the shot spawns one launchSpeed step out along its
                // direction instead of at the centre.
                ProjectileBasic proj = FPStage.CreateStageObject(ProjectileBasic.classID, launchTimer > 0?position.x + (Mathf.Cos(projAng) * launchSpeed) : position.x, launchTimer > 0 ? position.y + (Mathf.Sin(projAng) * launchSpeed) : position.y) as ProjectileBasic;
                proj.animatorController = childAnimator;
                proj.animator = proj.GetComponent<Animator>();
                proj.animator.runtimeAnimatorController = proj.animatorController;
                proj.velocity.x = Mathf.Cos(projAng) * launchSpeed;
                proj.velocity.y = Mathf.Sin(projAng) * launchSpeed;
                proj.explodeType = FPExplodeType.METALBURST;
                proj.damageElementType = FPResources.ELEMENT_METAL;
                proj.parentObject = this;
                proj.faction = faction;
                launchCount += 1;
                FPAudio.PlaySfx(sfxShoot);
            }

            // Burst and removal happen only after every shot has fired. The explosion sound uses
            // playSounds as set on the previous frame, because it is updated further down.
            if (launchCount >= subprojectileTotalCount)
            {
                CreateExplosion();
                FPStage.DestroyStageObject(this);

                if (playSounds == true)
                {
                    FPAudio.PlaySfx(sfxExplode);
                }
                return;
            }
        }

        if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
        {
            playSounds = true;
        }
        else
        {
            playSounds = false;
        }

        FPBaseObject obj = null;
        FPPlayer plr;
        if (!isLaunched)
        {
            
            // Picks the player with the smallest horizontal distance, then aims at that player's
            // true position with Atan2. If no player exists, launchAngle keeps its previous value.
            if (targetThePlayer)
            {
                //Identify closest player
                float closestPlayerDistance = Mathf.Infinity;
                while (FPStage.ForEach(FPPlayer.classID, ref obj))
                {
                    plr = obj as FPPlayer;
                    float testClosestPlayerDistance = Mathf.Abs(obj.position.x - position.x);
                    if (testClosestPlayerDistance < closestPlayerDistance)
                    {
                        closestPlayerDistance = testClosestPlayerDistance;
                        launchAngle = Mathf.Atan2(plr.position.y - position.y, plr.position.x - position.x);
                    }
                }
            }
            else
            {
                // Without targeting, the shots start pointing along negative y.
                launchAngle = -Mathf.PI/2f;
            }
        }

        //Check for player collision
        obj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            plr = obj as FPPlayer;
            if (plr.invincibilityTime <= 0 && FPCollision.CheckOOBB(this, hbTouch, obj, plr.hbTouch))
            {
                // Damage adds 0.5 on every frame of overlap, so it stacks while a player stays in
                // contact.
                plr.healthDamage += 0.5f;
                plr.damageType = FPResources.ELEMENT_METAL;
                
                // Knockback grows with the player's offset from the centre, clamped to the hitbox
                // edges. With left −16 and right 16, an offset of 8 gives 8/32 = 0.25 of
                // launchSpeed·0.6, and the sign follows the side the player is on.
                plr.hurtKnockbackX = (launchSpeed * 0.6f * ((Mathf.Clamp(plr.position.x - position.x, hbTouch.left, hbTouch.right)) / (hbTouch.right-hbTouch.left)));
            }
        }
    }

    private void CreateExplosion()
    {
                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
    }

}
