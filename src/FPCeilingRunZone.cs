/*
 * Lets a player who rises into this zone latch onto the ceiling and run along it. Update tests
 * each player's touch box against hbTouch. A qualifying player is grounded on its roof collider,
 * given a ground speed taken from its upward speed, and held at that speed for three units of
 * stage time. Only one player is tracked at a time, in targetPlayer.
 */
using UnityEngine;

public class FPCeilingRunZone : FPBaseObject
{
    [Header("Zone Settings")]
    public FPHitBox hbTouch;

    /// <summary>
    /// FACING_LEFT negates the upward speed when it becomes ground speed; any other value keeps its
    /// sign. Either way, the player is turned to face this direction.
    /// </summary>
    public FPDirection cornerDirection;

    private FPPlayer targetPlayer = null;
    /// <summary>
    /// Remaining hold time, counted down by FPStage.deltaTime; zero or less means nothing is held.
    /// </summary>
    private float grabTimer = 0f;
    private float grabVelocity = 0f;

    public static int classID = -1;

    void Start()
    {
        base.Start();
        // The returned ID goes into the static classID, the same way FPPlayer.classID is passed to
        // FPStage.ForEach below; ResetStaticVars sets it back to -1.
        classID = FPStage.RegisterObjectType(this, GetType());
        objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    //Code Functions --------------------------------------
    void OnDrawGizmos()
    {
        Vector3 vecA, vecB;
        vecA.z = 0f;
        vecB.z = 0f;

        // Outlines the touch box in white. The black 64 by 64 square below is drawn even when the
        // box is hidden.
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);

            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            vecA.x = transform.position.x + hbTouch.left;
            vecB.x = transform.position.x + hbTouch.right;

            vecA.y = transform.position.y + hbTouch.top;
            vecB.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(vecA, vecB);

            vecA.x = transform.position.x + hbTouch.left;
            vecB.x = transform.position.x + hbTouch.right;

            vecA.y = transform.position.y + hbTouch.bottom;
            vecB.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vecA, vecB);

            vecA.x = transform.position.x + hbTouch.left;
            vecB.x = transform.position.x + hbTouch.left;

            vecA.y = transform.position.y + hbTouch.top;
            vecB.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vecA, vecB);

            vecA.x = transform.position.x + hbTouch.right;
            vecB.x = transform.position.x + hbTouch.right;

            vecA.y = transform.position.y + hbTouch.top;
            vecB.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(vecA, vecB);
        }

        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(64f, 64f, 1f));
    }

    void Update()
    {
        FPBaseObject obj = null;

        while (FPStage.ForEach(FPPlayer.classID, ref obj))
        {
            FPPlayer pl = (FPPlayer)obj;

            if (FPCollision.CheckAABB(this, hbTouch, pl, pl.hbTouch))
            {
                // Applied to every overlapping player, even one that does not latch on.
                pl.pushTimer = -2.0f;

                // Latches only an airborne player that was rising faster than 1 unit and is
                // touching a roof. Once onGround is set, later frames fail this test until the
                // player leaves the ground.
                if (!pl.onGround && pl.prevVelocity.y > 1.0f && pl.colliderRoof != null)
                {
                    pl.angle = pl.ceilingAngle;
                    pl.groundAngle = pl.ceilingAngle;
                    pl.colliderGround = pl.colliderRoof;
                    pl.colliderRoof = null;
                    pl.colliderWall = null;
                    pl.onGround = true;

                    if (cornerDirection == FPDirection.FACING_LEFT)
                    {
                        pl.groundVel = -pl.prevVelocity.y;
                    }
                    else
                    {
                        pl.groundVel = pl.prevVelocity.y;
                    }

                    pl.direction = cornerDirection;

                    // Example: prevVelocity.y 8 with a right-facing corner gives groundVel 8. With
                    // a ceilingAngle of 180, velocity becomes (8·cos 180°, 8·sin 180°) = (-8,
                    // about 0).
                    pl.velocity.x = pl.groundVel * Mathf.Cos(pl.groundAngle * Mathf.Deg2Rad);
                    pl.velocity.y = pl.groundVel * Mathf.Sin(pl.groundAngle * Mathf.Deg2Rad);

                    grabTimer = 3f;
                    grabVelocity = pl.groundVel;
                    targetPlayer = pl;
                }
            }
        }

        if (grabTimer > 0f)
        {
            grabTimer -= FPStage.deltaTime;

            // Overwrites groundVel every frame until the timer runs out.
            targetPlayer.groundVel = grabVelocity;

            if (grabTimer <= 0f)
            {
                targetPlayer = null;
            }
        }
    }
}
