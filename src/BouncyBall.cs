/*
 * A rolling ball enemy that turns its graphic as it moves and reverses on walls, and can be pushed
 * along by a parent object. Each frame Update counts down invincibility and, once stage objects
 * are registered, runs the state delegate. State_Default checks for damage, applies ground or air
 * forces, rotates the graphic and then hands movement to Process360Movement. While parentObject is
 * set, the sign of the parent's horizontal scale pushes groundVel toward +2 or -2. A killing hit
 * leaves the ball in play: health goes back to 1 and it drops any parent, setting dismount until
 * it next touches ground.
 */
using UnityEngine;

public class BouncyBall : FPBaseEnemy {
    public static int classID = -1;

    [Header("Ball Settings")]
    [HideInInspector]
    public FPBaseObject parentObject;
    public GameObject ballGraphic;

    [Header("Sfx Settings")]
    public AudioClip sfxHit;
    public AudioClip sfxBounce;

    [HideInInspector]
    public bool dismount = false;

    /// <summary>
    /// Added to velocity.y on every airborne call, scaled by deltaTime, so a negative value pulls
    /// the ball down.
    /// </summary>
    float gravityStrength = -0.375f;

    /// <summary>
    /// Editor-only outline of the weakpoint hitbox, drawn as four lines offset from the object's
    /// position.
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
    }

    /// <summary>
    /// state and parentObject are set before base.Start. The id returned by stage registration is
    /// stored as both classID and objectID.
    /// </summary>
    void Start() {
        state = State_Default;
        parentObject = null;

        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts the cached type id back to -1 along with the base class's static state.
    /// </summary>
    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update() {
        // Decreases by deltaTime, so it can end slightly below zero.
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        // The state delegate runs only after the stage reports its objects registered and a state
        // is assigned.
        if ((FPStage.objectsRegistered && state != null))
            state();
    }

    void InteractWithObjects() {
        switch (DamageCheck()) {
            case DAMAGED:
                break;

            // A kill is absorbed rather than ending the ball: the hit sound plays, health returns
            // to 1 and activation switches to XY range. Any parent is dropped and dismount is
            // raised.
            case KILLED:
                FPAudio.PlaySfx(sfxHit);
                health = 1;
                activationMode = FPActivationMode.XY_RANGE;
                if (parentObject != null) {
                    parentObject = null;
                    dismount = true;
                }
                break;
            case FROZEN:
                break;
        }
    }

    void ApplyGroundForces() {
        // Slope pull plus damping: at a ground angle of 30 degrees sin is 0.5, so groundVel
        // changes by -0.09375 per deltaTime unit. The 4% damping is applied once per call and is
        // not scaled by deltaTime.
        groundVel += Mathf.Sin (groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
        groundVel *= 0.96f;
    }

    void ApplyAirForces() {
        // Air drag applies only while rising slowly (0 < velocity.y < 6) and moving faster than 3
        // sideways. It removes 1/32 of velocity.x per deltaTime unit, e.g. 4 becomes 3.875 at
        // deltaTime 1.
        if (velocity.y < 6 && velocity.y > 0 && Mathf.Abs(velocity.x) > 3)
        {
            velocity.x -= (velocity.x - (velocity.x * 0.96875f)) * FPStage.deltaTime;
        }
    }

    void ApplyGravityForce() {
        velocity.y += gravityStrength * FPStage.deltaTime;
        // Fall speed is clamped at -24.
        if (velocity.y < -24) {
            velocity.y = -24;
        }
        quadrant = QUADRANT_FLOOR;
    }

    void State_Default()
	{
        if (parentObject == null)
        {
            InteractWithObjects();
        }
        else
        {
            // The parent is checked again after InteractWithObjects because a killing hit clears
            // parentObject.
            InteractWithObjects();
            if (parentObject != null)
            {
                if (parentObject.transform.localScale.x > 0)
                {
                    // Parent facing, read from the sign of its horizontal scale, speeds groundVel
                    // up by 0.5 per deltaTime unit, capped at 2 in either direction. A scale of
                    // exactly 0 adds nothing.
                    groundVel = Mathf.Min(groundVel + (0.5f * FPStage.deltaTime), 2);
                }
                else if (parentObject.transform.localScale.x < 0)
                {
                    groundVel = Mathf.Max(groundVel - (0.5f * FPStage.deltaTime), -2);
                }
            }
        }

        // The graphic's current z rotation. The graphic is then turned by -1.5 times the ground or
        // horizontal speed per deltaTime, so a positive speed lowers the angle.
        float ballAngle = ballGraphic.transform.rotation.eulerAngles.z;

        if (onGround)
        {
            ApplyGroundForces();
            ballGraphic.transform.rotation = Quaternion.Euler(0, 0, ballAngle - (groundVel * 1.5f * FPStage.deltaTime));
            // Touching ground clears dismount.
            dismount = false;
        }
        else
        {
            ApplyAirForces();
            ApplyGravityForce();
            ballGraphic.transform.rotation = Quaternion.Euler(0, 0, ballAngle - (velocity.x * 1.5f * FPStage.deltaTime));
        }

        // On a wall hit groundVel becomes the negated speed of the previous frame, and the facing
        // bit is toggled by XOR on the ball and on any parent.
        if (colliderWall != null)
        {
            groundVel = -prevGroundVel;
            direction = direction ^ FPDirection.FACING_RIGHT;
            if (parentObject != null)
            {
                parentObject.direction = parentObject.direction ^ FPDirection.FACING_RIGHT;
            }
        }

        // Movement and collision run last, after all forces and reversals.
        Process360Movement();
    }
}
