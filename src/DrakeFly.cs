/*
 * A flying enemy that patrols sideways around its start point and bobs on a sine wave, with a
 * chain of body segments trailing it, and fires projectiles while on screen. Start clones each
 * body prefab as a child sprite. Each frame Update runs the state delegate and mirrors the
 * transform to match the facing. State_Default moves, runs a shooting cycle driven by shootTimer,
 * updates the segments, checks damage and refreshes the flash material. A freeze switches to
 * State_Frozen; a kill switches to State_Death, which falls, spins and bursts into debris and an
 * item on terrain contact.
 */
using UnityEngine;

public class DrakeFly : FPBaseEnemy {
    public static int classID = -1;
    [Header("DrakeFly Settings")]
    public float flySpeed;
    public float flyHeight;
    public float flyRange;

    /// <summary>
    /// Period of the firing phase: a shot spawns whenever shootTimer modulo this value is under 1.
    /// </summary>
    public float shootSpeed = 4;

    /// <summary>
    /// flashTime counts down in ShaderUpdate; flashing records whether the flash material is
    /// currently applied.
    /// </summary>
    float flashTime;
    bool flashing;
    [HideInInspector]
    public Animator animator;
    Renderer render;
    /// <summary>
    /// Segment prefabs, replaced in Start by instantiated copies parented to this object. The last
    /// one shows tailSprite.
    /// </summary>
    public FPChildSprite[] body;
    public float bodySpacing;
    public Sprite tailSprite;
    /// <summary>
    /// Position at Start; patrol limits and hover height are measured from it.
    /// </summary>
    Vector2 start;
    /// <summary>
    /// Hover phase in degrees, kept in [0, 360).
    /// </summary>
    float hoverStep;
    /// <summary>
    /// Per-segment horizontal offsets the segments slide toward; they are mirrored on every turn.
    /// </summary>
    float[] targetXOffset;

    [Header("Projectile Settings")]
    public RuntimeAnimatorController projectileAnimator;
    public float shotVelocityX;
    public float shotVelocityY;
    public int shotDamageElementType = 3;

    [Header("Sfx Settings")]
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    /// <summary>
    /// Shooting cycle clock: below 40 the drake fires, from 40 to 80 it puffs dust, and past 80 the
    /// clock wraps to 0. Negative values set by a turn hold off the next shot because shots need a
    /// positive timer.
    /// </summary>
    float shootTimer = 70;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    /// <summary>
    /// Draws the weakpoint outline in red, then a white box flyRange*2 wide and flyHeight*2 tall
    /// centred on the current position.
    /// </summary>
    void OnDrawGizmosSelected() {
        Vector3 p1, p2;
        p1.z = 0;
        p2.z = 0;
        if (hbWeakpoint.visible) {
            Gizmos.color = new Color(0.75f,0,0,1);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine (p1,p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.bottom;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine (p1,p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.left;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine (p1,p2);
            p1.x = transform.position.x + hbWeakpoint.right;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine (p1,p2);
        }
        Gizmos.color = new Color(1,1,1,1);

        Vector3 center;
        center.z = 0;
        Vector3 size;
        size.z = 1;
        size.y = flyHeight * 2;
        size.x = flyRange * 2;
        center.y = transform.position.y;
        center.x = transform.position.x;
        Gizmos.DrawWireCube(center, size);
    }

    /// <summary>
    /// Spheres of radius 16 marking where segments sit, bodySpacing apart on the side opposite the
    /// facing.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = new Color(0.5f, 0.8f, 0.5f, 1);
        for (int i = 0; i < body.Length; i++) {
            Vector3 p;
            if (direction == FPDirection.FACING_RIGHT)
                p.x = transform.position.x - ((i + 1) * bodySpacing);
            else
                p.x = transform.position.x + ((i + 1) * bodySpacing);
            p.y = transform.position.y;
            p.z = transform.position.z;
            Gizmos.DrawWireSphere(p, 16);
        }
    }

    void Start() {
        // Sized to body; State_Default and Action_FlipDirection index it with the same count, so
        // Start must run first.
        targetXOffset = new float[body.Length];
        for (int i = 0; i < body.Length; i++) {
            body[i] = Instantiate<FPChildSprite>(body[i]);
            body[i].parentObject = this;
            body[i].transform.parent = transform;
            // Segment i sits (i+1)*bodySpacing from the head, negated when facing right so it
            // trails on the left. For example, a spacing of 20 gives 20, 40, 60, or -20, -40, -60.
            body[i].xOffset = (i + 1) * bodySpacing;
            targetXOffset[i] = (i + 1) * bodySpacing;
            if (direction == FPDirection.FACING_RIGHT)
            {
                body[i].xOffset *= -1;
                targetXOffset[i] *= -1;
            }
            // Depth grows by 0.01 per segment: 0.01, 0.02, and so on.
            body[i].zOffset = (i * 0.01f) + 0.01f;
            if (i == body.Length - 1) {
                body[i].GetComponent<SpriteRenderer>().sprite = tailSprite;
            }
        }
        start.x = transform.position.x;
        start.y = transform.position.y;
        state = State_Default;
        animator = GetComponent<Animator>();
        // Cached renderer whose material ShaderUpdate swaps.
        render = GetComponentInParent<Renderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update() {
        if (invincibility > 0f)
            invincibility -= FPStage.deltaTime;

        if ((FPStage.objectsRegistered && state != null)) {
            state();
        }

        // Facing left mirrors the sprite.
        if (direction == FPDirection.FACING_LEFT) {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    void InteractWithObjects() {
        switch (DamageCheck()) {
            case DAMAGED:
                // Both damaging and killing hits start a 2-unit white flash handled in
                // ShaderUpdate.
                flashTime = 2;
                break;
            // On death each segment is detached with half the head's velocity plus a random spread
            // of up to 2 on each axis. The head gets -3 added to velocity.y, the KO sound plays,
            // State_Death takes over and activation becomes always active.
            case KILLED:
                flashTime = 2;
                for (int i = 0; i < body.Length; i++) {
                    body[i].detachFromParent = true;
                    body[i].parentObject = null;
                    body[i].velocity.x = velocity.x * 0.5f + Random.Range(-2f,2f);
                    body[i].velocity.y = velocity.y * 0.5f + Random.Range(-2f,2f);
                }
                velocity.y -= 3;
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                break;
            // A freeze resets health to 1, stops the animator and hands control to State_Frozen.
            case FROZEN:
                health = 1;
                state = State_Frozen;
                FPExtensions.SetSpeed(animator, 0);
                break;
        }
    }

    /// <summary>
    /// Swaps in the flash material once while flashTime is positive, and the default material once
    /// it runs out. The flashing flag stops the material being reassigned every frame. Both paths
    /// require a Renderer up the parent chain.
    /// </summary>
    void ShaderUpdate() {
        if (this != null) {
            if (flashTime > 0 && GetComponentInParent<Renderer>() != null) {
                flashTime -= FPStage.deltaTime;
                if (!flashing) {
                    render.material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing && GetComponentInParent<Renderer>() != null) {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing =false;
            }
        }
    }

    void State_Default() {
        // Patrol: the head moves flySpeed per deltaTime unit and turns on passing start.x plus or
        // minus flyRange. Action_FlipDirection also resets the shot clock.
        if (direction == FPDirection.FACING_LEFT) {
            position.x -= flySpeed * FPStage.deltaTime;
            if (position.x < start.x - flyRange) {
                direction = FPDirection.FACING_RIGHT;
                Action_FlipDirection();
            }
        }
        else {
            position.x += flySpeed * FPStage.deltaTime;
            if (position.x > start.x + flyRange) {
                direction = FPDirection.FACING_LEFT;
                Action_FlipDirection();
            }
        }

        // Shooting runs only while OnScreen with these margins. Off screen the timer is parked at
        // 40, so coming back on screen starts in the dust phase.
        if (OnScreen(60, 60, 0, 0)) {
            if (shootTimer < 40)
            {
                shootTimer += FPStage.deltaTime;
                // With shootSpeed 4 and deltaTime 1 from 0, the timer hits 4, 8, ..., 40 and fires
                // ten shots per cycle. Smaller steps can land inside the same 1-wide window more
                // than once.
                if (shootTimer > 0 && Mathf.Repeat(shootTimer, shootSpeed) < 1)
                {
                    float xOffset;
                    if (direction == FPDirection.FACING_LEFT)
                        xOffset = -20;
                    else
                        xOffset = 20;

                    // The shot spawns 20 units ahead of the facing and 20 below. Its velocity is
                    // shotVelocityX, mirrored for a left facing, and it carries no explosion, the
                    // configured damage element and this object's faction.
                    ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + xOffset, position.y - 20);
                    shot.animatorController = projectileAnimator;
                    shot.animator = shot.GetComponent<Animator>();
                    shot.animator.runtimeAnimatorController = shot.animatorController;
                    shot.direction = direction;
                    shot.angle = 0;
                    shot.velocity.x = shotVelocityX;
                    if (direction == FPDirection.FACING_LEFT)
                        shot.velocity.x *= -1;
                    shot.velocity.y = shotVelocityY;
                    shot.explodeType = FPExplodeType.NONE;
                    shot.damageElementType = shotDamageElementType;
                    shot.sfxExplode = null;
                    shot.parentObject = this;
                    shot.faction = faction;
                }
            }
            else if (shootTimer < 80)
            {

                shootTimer += FPStage.deltaTime;
                // Dust puffs appear every 8 timer units from the same muzzle point, at 30% of the
                // shot velocity.
                if (Mathf.Repeat(shootTimer, 8) < 1)
                {
                    float xOffset;
                    if (direction == FPDirection.FACING_LEFT)
                        xOffset = -20;
                    else
                        xOffset = 20;
                    Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + xOffset, position.y - 20);
                    dust.velocity.x = shotVelocityX * 0.3f;
                    if (direction == FPDirection.FACING_LEFT)
                        dust.velocity.x *= -1;
                    dust.velocity.y = shotVelocityY * 0.3f;
                    dust.xOffset = 0;
                    dust.yOffset = 0;
                    dust.scale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                // Past 80 the cycle restarts at 0, and the next shot waits until the timer reaches
                // a multiple of shootSpeed.
                shootTimer = 0;
            }
        }
        else {
            shootTimer = 40;
        }

        // Order: segments and hover height first, then damage, then the flash material.
        Action_UpdateSegments();
        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Frozen() {
        // Ice block sprites are created once, on the first frozen frame with freezeTimer positive;
        // frozen stops it repeating.
        if (!frozen && freezeTimer > 0) {
            iceBlockBack = Instantiate<FPChildSprite>(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
            iceBlockBack.parentObject = this;
            iceBlockBack.yOffset = 6;
            iceBlock = Instantiate<FPChildSprite>(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
            iceBlock.parentObject = this;
            iceBlock.yOffset = 6;
            frozen = true;
        }
        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death() {
        // velocity.y gains 0.2 per deltaTime unit, starting from the -3 push given at the kill.
        velocity.y += 0.2f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        angle -= deathSpinSpeed * FPStage.deltaTime;

        // On terrain contact within radius 24 (platforms included), the debris sprites get a
        // Fisher–Yates shuffle and each spawns a Debris. An item core is then released with 20% of
        // the horizontal velocity, an explosion is created and the drake is removed.
        if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 24)) {
            for (int i = 0; i < debrisSprites.Length; i++) {
                Sprite s = debrisSprites[i];
                int j = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[j];
                debrisSprites[j] = s;
            }

            for (int i = 0; i < debrisSprites.Length; i++)
                Action_Debris(i);

            ItemCore itemCore = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x, position.y);
            itemCore.state = itemCore.State_Released;
            itemCore.velocity.x = velocity.x * 0.2f;
            itemCore.velocity.y = 0;

            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }

        // The drake is also removed once position.y exceeds 100.
        if (position.y > 100) {
            FPStage.DestroyStageObject(this);
        }

        ShaderUpdate();
    }

    void Action_UpdateSegments() {
        // Advances 4 degrees per deltaTime unit, which is one full bob every 90 units at deltaTime
        // 1.
        hoverStep += 4 * FPStage.deltaTime;
        if (hoverStep >= 360)
            hoverStep -= 360;
        // Head height is start.y plus flyHeight times sin(-hoverStep).
        position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * -hoverStep) * flyHeight;

        // difference cancels the head's own bob, so relative to start.y segment i follows
        // sin(-hoverStep + 30(i+1)). Each segment therefore lags 30 degrees more than the one
        // before it.
        float difference = start.y - position.y;
        for (int i = 0; i < body.Length; i++) {
            body[i].yOffset = difference + Mathf.Sin(Mathf.Deg2Rad * (-hoverStep + ((i + 1) * 30))) * flyHeight;
            // Segments slide toward their target at flySpeed, clamped so they stop exactly on it.
            if (body[i].xOffset > targetXOffset[i]) {
                body[i].xOffset = Mathf.Max(body[i].xOffset - (flySpeed * FPStage.deltaTime), targetXOffset[i]);
            }
            else if (body[i].xOffset < targetXOffset[i]) {
                body[i].xOffset = Mathf.Min(body[i].xOffset + (flySpeed * FPStage.deltaTime), targetXOffset[i]);
            }

            // Mirroring depends on which side of the head a segment currently sits, so a segment
            // crossing over during a turn flips as it passes xOffset 0.
            if (direction == FPDirection.FACING_RIGHT)
            {
                if (body[i].xOffset >= 0)
                    body[i].transform.localScale = new Vector3(-1, 1, 1);
                else
                    body[i].transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                if (body[i].xOffset < 0)
                    body[i].transform.localScale = new Vector3(-1, 1, 1);
                else
                    body[i].transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Reverses the segment targets and sets shootTimer to -20. At deltaTime 1 the next shot then
    /// comes 24 units later, at timer 4.
    /// </summary>
    void Action_FlipDirection() {
        shootTimer = -20;
        for (int i = 0; i < body.Length; i++) {
            targetXOffset[i] *= -1;
        }
    }

    /// <summary>
    /// Spawns three crystals at 55, 90 and 125 degrees with speed 5.
    /// </summary>
    void Action_ReleaseCrystals() {
        for (float a = 55; a <= 125; a += 35) {
            ItemCrystal itemCrystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
            itemCrystal.state = itemCrystal.State_Released;
            itemCrystal.velocity.x = Mathf.Cos(Mathf.Deg2Rad * a) * 5;
            itemCrystal.velocity.y = Mathf.Sin(Mathf.Deg2Rad * a) * 5;
        }
    }

    void Action_Debris(int sprite) {
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Piece i gets a horizontal base at the centre of slot i of equal slots across -8..8, plus
        // or minus 8 at random. With 4 sprites, slot 0 is centred at -8 + 0.5*4 = -6. Vertical
        // speed is 8 to 20 minus 0.75 times the horizontal magnitude, so wider pieces fly lower.
        debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((sprite + 0.5f) * (16f / debrisSprites.Length));
        debris.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[sprite];
        debris.playSound = true;
    }
}
