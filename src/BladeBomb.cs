/*
 * Runs a bomb enemy that explodes only after it has "landed". With physics on, it bounces off
 * walls, slows on the ground and counts as landed after more than 20 units there. With physics
 * off, it arms after 40 units and shows a warning box. It then homes in on the nearest player,
 * speeds up its animation and detonates on its own after 420. Each frame, InteractWithObjects sets
 * it off on player contact, on contact with another bomb (chaining both) or on any damage result.
 * Action_Bomb creates the explosion and destroys the object, but it does nothing while landed is
 * false.
 */
using UnityEngine;

public class BladeBomb : FPBaseEnemy
{
    public static int classID = -1;
    [Header("Bomb Settings")]
    public float detectionRange;
    private bool landed;
    private float genericTimer;
    private Animator animator;
    public float maxSpeed;
    private float moveAngle;
    private float targetAngle;
    private float moveSpeed;
    [Header("Sfx Settings")]
    public AudioClip sfxTick;
    public AudioClip sfxExplode;

    /// <summary>
    /// Draws the outline of hbWeakpoint in the editor when the object is selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 p1 = new Vector3();
        Vector3 p2 = new Vector3();
        p1.z = 0;
        p2.z = 0;

        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0f, 1.0f);

            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.bottom;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.left;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbWeakpoint.right;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        state = State_Default;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 16);
        objectID = classID;
        // This instance is deactivated right after its type is registered.
        gameObject.SetActive(false);
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated()
    {
        health = 1;
        velocity.x = 0;
        velocity.y = 0;
        landed = false;
        genericTimer = 0;
        animator.speed = 1;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }

    void Update()
    {
        // Invincibility counts down before the state runs, so DamageCheck in the same frame sees
        // the updated value.
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }
        if (state != null)
        {
            state();
        }
        if (direction == FPDirection.FACING_LEFT)
        {
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }
    }
    //State Machine
    void InteractWithObjects()
    {
        FPBaseObject anyPlayer = null;
        while (FPStage.ForEach(FPPlayer.classID, ref anyPlayer))
        {
            FPPlayer player = (FPPlayer)anyPlayer;
            if (FPCollision.CheckOOBB(this, hbWeakpoint, anyPlayer, player.hbTouch))
            {
                Action_Bomb();
                // Action_Bomb may have destroyed this bomb. In that case the player loop is ended
                // through FPStage.ForEachBreak and the method returns before it touches anything
                // else.
                if (!FPStage.GetActiveSelf(gameObject))
                {
                    FPStage.ForEachBreak();
                    return;
                }
            }
        }
        anyPlayer = null;
        while (FPStage.ForEach(classID, ref anyPlayer))
        {
            BladeBomb bomb = (BladeBomb)anyPlayer;
            // Both bombs in an overlapping pair are set off. If the other bomb has gone, the
            // loop's iteration stack is rewound before this bomb detonates itself.
            if (FPCollision.CheckOOBB(this, hbWeakpoint, anyPlayer, bomb.hbWeakpoint) && bomb != this)
            {
                bomb.Action_Bomb();
                if (!FPStage.GetActiveSelf(bomb.gameObject))
                {
                    FPStage.ForEachCurrentStackRewind();
                }
                Action_Bomb();
                if (!FPStage.GetActiveSelf( gameObject))
                {
                    FPStage.ForEachBreak();
                    return;
                }
            }
        }

        // Damaged, killed and frozen results all lead to the same detonation, which still needs
        // landed to be true.
        switch (DamageCheck())
        {
            case DAMAGED:
                //Hit by player
                Action_Bomb();
                break;
            case KILLED:
                Action_Bomb();
                break;
            case FROZEN:
                Action_Bomb();
                break;

        }
    }
    public void Action_Bomb()
    {
        // Before landing, all triggers are ignored, so a freshly placed bomb cannot be set off at
        // once.
        if (!landed)
        {
            return;
        }
        ResetSensorsDebugCollision();
        FPStage.CreateStageObject(BigExplosion.classID, position.x, position.y);

        // Mathf.Max keeps a stronger shake that is already running.
        FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 15);
        FPAudio.PlaySfx(sfxExplode);
        FPStage.DestroyStageObject(this);
    }
    void State_Default()
    {
        //Do Movement
        if (enablePhysics == true)
        {
            Process360Movement();
            angle = groundAngle;
            // On hitting a wall, the bomb uses the ground speed from before the contact, reversed.
            // It also flips the horizontal velocity and toggles the FACING_RIGHT bit of direction.
            if (colliderWall != null)
            {
                groundVel = -prevGroundVel;
                velocity.x = -velocity.x;
                direction = direction ^ FPDirection.FACING_RIGHT;
            }

            if (onGround)
            {
                velocity.y = 0;
                genericTimer += FPStage.deltaTime;

                // The bomb must stay grounded for more than 20 units of time before it can
                // explode.
                if (genericTimer > 20f)
                {
                    landed = true;
                }

                //Slow Down
                if (groundVel > 0)
                {
                    // Ground speed moves toward zero by 0.3 per unit and stops at zero.
                    groundVel = Mathf.Max(groundVel - 0.003f * 100 * FPStage.deltaTime, 0f);
                }
                else
                {
                    groundVel = Mathf.Min(groundVel + 0.003f * 100 * FPStage.deltaTime, 0f);
                }

            }
            else
            {
                // In the air the bomb falls at 0.375 per unit. Its horizontal speed grows in its
                // current sign, up to a magnitude of 10.
                position.y += velocity.y * FPStage.deltaTime;
                velocity.y -= 0.375f * FPStage.deltaTime;
                if (velocity.x > 0)
                {
                    velocity.x = Mathf.Min(velocity.x + 0.003f * 100 * FPStage.deltaTime, (0.1f * 100));
                }
                else
                {
                    velocity.x = Mathf.Max(velocity.x + -0.003f * 100 * FPStage.deltaTime, (-0.1f * 100));
                }
            }
        }
        else
        {
            genericTimer += FPStage.deltaTime;
            if (genericTimer > 40f && landed == false)
            {
                // Arming happens once, after 40 units. The 64x64 warning box follows the bomb for
                // a duration of 380.
                landed = true;

                Warning tempObject = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
                tempObject.parentObject = gameObject;
                tempObject.warningBoxSize.x = 64;
                tempObject.warningBoxSize.y = 64;
                tempObject.top = true;
                tempObject.left = true;
                tempObject.right = true;
                tempObject.bottom = true;
                tempObject.duration = 380;
                tempObject.snapToParent = true;
                tempObject.parentOffset.x = 0;
                tempObject.parentOffset.y = 0;
            }
            // The animation speed stays at 1 until the timer reaches 280. It then rises linearly,
            // to 4.5 at 420, which is the same point where the bomb detonates on its own.
            animator.speed = Mathf.Max(1, genericTimer * 0.025f - 6);
            if (genericTimer > 420f)
            {
                Action_Bomb();
            }
            FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, this.detectionRange);
            if (targetPlayer != null)
            {
                // The heading is recomputed only while a player is in range. Once no player is in
                // range, the bomb coasts along its last heading while its speed drops by 0.25 per
                // unit toward zero.
                targetAngle = Mathf.Atan2(targetPlayer.position.y - position.y, targetPlayer.position.x - position.x) * Mathf.Rad2Deg;
                // Speed rises by 0.05 per unit up to maxSpeed.
                moveSpeed = Mathf.Min(moveSpeed + 0.05f * FPStage.deltaTime, maxSpeed);
            }
            else
            {
                moveSpeed = Mathf.Max(moveSpeed + -0.25f * FPStage.deltaTime, 0);
            }
            position.x += Mathf.Cos(Mathf.Deg2Rad * targetAngle) * moveSpeed * FPStage.deltaTime;
            position.y += Mathf.Sin(Mathf.Deg2Rad * targetAngle) * moveSpeed * FPStage.deltaTime;
        }

        //Interact With objects
        InteractWithObjects();
    }
    private void Action_Tick()
    {
        FPAudio.PlaySfx(sfxTick);
    }
}
