/*
 * Makes the first Collider2D found on this object or its children act as a grind rail. Each
 * unpaused frame, unless hollowFunctional is set, every eligible player whose ground collider is
 * that collider is put into the grind state. On first contact the player's jump flags and boost
 * count are cleared, the rail loop starts on audio channel 3, a direction and optional speed are
 * set, and a start sound plays. While a player grinds, a timer emits a spark, or a splash attached
 * to the player on water rails, every 2 units of accumulated deltaTime.
 */
using UnityEngine;

public class GrindRail : MonoBehaviour
{
    public bool hollowFunctional;
    public AudioClip sfxRailStart;
    public AudioClip sfxRailLoop;
    public bool forceDirection;
    public FPDirection targetDirection;
    public bool forceVelocity;
    public float targetVelocity;
    public bool isWater;

    private Collider2D collider;
    private bool railHit;
    private float genericTimer;

    // Use this for initialization
    void Start()
    {
        collider = GetComponentInChildren<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state == FPStageState.STATE_PAUSED)
        {
            return;
        }

        if (hollowFunctional == true)
        {
            return;
        }

        FPBaseObject scan = null;
        while (FPStage.ForEach(FPPlayer.classID, ref scan))
        {
            FPPlayer play = (FPPlayer)scan;

            // Players who are knocked out, recovering, celebrating, in the inert ball state or
            // already grinding are skipped here.
            if (play.colliderGround == collider && 
                play.state != play.State_GrindRail &&
                play.state != play.State_KO &&
                play.state != play.State_KO_Recover &&
                play.state != play.State_Victory &&
                play.state != play.State_Ball_Inert)
            {
                // Players in these Carol and Neera states keep their own state, but still get the
                // first-contact setup and the forced direction below.
                if(play.state != play.State_Carol_JumpDiscWarp &&
                    play.state != play.State_Neera_AttackNeutral &&
                    play.state != play.State_Neera_AttackNeutralPt2 &&
                    play.state != play.State_Neera_Freeze &&
                    play.state != play.State_Neera_AttackForward)
                {
                    play.state = play.State_GrindRail;
                }
                // railHit is one flag on the rail, not one per player. It is set on first contact
                // and cleared whenever a scanned player is not on this collider, which lets this
                // setup run again.
                if (!railHit)
                {
                    play.jumpReleaseFlag = false;
                    play.jumpAbilityFlag = false;
                    play.boostCount = 0;

                    play.audioChannel[3].clip = sfxRailLoop;
                    play.audioChannel[3].loop = true;

                    play.audioChannel[3].Play();

                    if (!forceDirection)
                    {
                        // When prevVelocity.x is exactly zero, the player keeps the direction it
                        // already had.
                        if (play.prevVelocity.x < 0)
                        {
                            play.direction = FPDirection.FACING_LEFT;
                        }
                        else if (play.prevVelocity.x > 0)
                        {
                            play.direction = FPDirection.FACING_RIGHT;
                        }
                    }
                    if (forceVelocity)
                    {
                        // Left rails cap groundVel at targetVelocity, and right rails raise it to
                        // at least that value. With a target of 6 on a right rail, a speed of 4
                        // becomes 6 and a speed of 9 stays 9.
                        if (targetDirection == FPDirection.FACING_LEFT)
                        {
                            play.groundVel = Mathf.Min(play.groundVel, targetVelocity);
                        }
                        if (targetDirection == FPDirection.FACING_RIGHT)
                        {
                            play.groundVel = Mathf.Max(play.groundVel, targetVelocity);
                        }
                    }

                    FPAudio.PlaySfx(sfxRailStart);

                    railHit = true;
                }
                // The forced direction is reapplied on every frame the player passes the state
                // check above, not only on first contact.
                if (forceDirection == true)
                {
                    play.direction = targetDirection;
                }
            }

            if(play.colliderGround == collider)
            {
                play.onGrindRail = true;

                if (play.state == play.State_GrindRail)
                {
                    // Subtracting 2 instead of zeroing keeps the leftover time, so sparks stay
                    // evenly spaced.
                    genericTimer += FPStage.deltaTime;
                    if (genericTimer >= 2)
                    {
                        genericTimer -= 2;
                        float vel = UnityEngine.Random.Range(5f, 10f);
                        // For a right-facing player at angle 0, sparks fly at 130 to 170 degrees,
                        // up and behind. Facing left subtracts 120, giving 10 to 50 degrees, and
                        // xOff flips from -12..-8 to 8..12 so the spawn point moves to the other
                        // side.
                        float sparkAngle = play.angle + UnityEngine.Random.Range(130f, 170f);
                        float xOff = UnityEngine.Random.Range(-12f, -8f);
                        if (play.direction == FPDirection.FACING_LEFT)
                        {
                            sparkAngle -= 120;
                            xOff = UnityEngine.Random.Range(8f, 12f);
                        }
                        if(isWater == false)
                        {
                            // Spawn point is 28 units below the player's centre along the rotated
                            // body axis, offset 8 to 12 sideways; Mathf.Deg2Rad converts degrees to
                            // radians.
                            Spark spawn = (Spark)FPStage.CreateStageObject(Spark.classID, play.position.x + Mathf.Cos(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Sin(Mathf.Deg2Rad * play.angle) * 28, play.position.y + Mathf.Sin(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Cos(Mathf.Deg2Rad * play.angle) * -28);
                            spawn.velocity.x = Mathf.Cos(Mathf.Deg2Rad * sparkAngle) * vel;
                            spawn.velocity.y = Mathf.Sin(Mathf.Deg2Rad * sparkAngle) * vel;
                            spawn.SetSprite(1);
                        }
                        else 
                        {
                            TinySplash spawn = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, play.position.x + Mathf.Cos(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Sin(Mathf.Deg2Rad * play.angle) * 28, play.position.y + Mathf.Sin(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Cos(Mathf.Deg2Rad * play.angle) * -28);
                            // The splash is parented to the player and stores the same offset that
                            // placed it.
                            spawn.parentObject = play;
                            spawn.velocity.x = Mathf.Cos(Mathf.Deg2Rad * sparkAngle) * vel;
                            spawn.velocity.y = Mathf.Sin(Mathf.Deg2Rad * sparkAngle) * vel;
                            spawn.xOffset = Mathf.Cos(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Sin(Mathf.Deg2Rad * play.angle) * 28;
                            spawn.yOffset = Mathf.Sin(Mathf.Deg2Rad * play.angle) * xOff + Mathf.Cos(Mathf.Deg2Rad * play.angle) * -28;
                        }
                    }
                }
            }
            else
            {
                railHit = false;
            }
        }
    }
}
