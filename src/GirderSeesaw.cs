/*
 * Tilts a platform according to where players stand on it. Each frame, the horizontal offsets of
 * players whose ground collider is this object's collider are summed into a rotation speed. That
 * speed otherwise decays, is capped at 3 either way and is integrated into the inherited angle. A
 * non-negative maxAngle stops the tilt that many degrees either side and plays a stop sound on
 * reaching it.
 */
using UnityEngine;

public class GirderSeesaw : FPBaseObject
{
    public float maxAngle = -1.0f;
    public float sensitivity = -0.0001f;
    public AudioClip sfxStop;

    private Collider2D colliderSeesaw;
    private float rotationSpeed;
    private bool sound;

    public static int classID = -1;

    // Use this for initialization
    void Start()
    {
        colliderSeesaw = GetComponent<Collider2D>();
        base.Start();

        // The id returned by FPStage.RegisterObjectType is kept in the static classID, which
        // ResetStaticVars puts back to -1.
        classID = FPStage.RegisterObjectType(this, this.GetType());
        base.objectID = classID;
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
        FPBaseObject scan = null;
        FPPlayer play;
        float adjustment = 0;
        while (FPStage.ForEach(FPPlayer.classID, ref scan))
        {
            play = (FPPlayer)scan;
            if(play.colliderGround == colliderSeesaw)
            {
                // With the default sensitivity of -0.0001, a player standing 100 units right of
                // centre adds -0.01 to the speed every frame, so the tilt keeps accelerating while
                // they stay.
                adjustment += (play.position.x - position.x) * sensitivity;
                play.mustRotate = true;
            }
        }
        if(adjustment == 0)
        {
            // This decay is applied per frame and is not scaled by deltaTime.
            rotationSpeed *= 0.985f;
        }
        else
        {
            rotationSpeed += adjustment;
        }

        if(rotationSpeed < -3)
        {
            rotationSpeed = -3;
        }
        if(rotationSpeed > 3)
        {
            rotationSpeed = 3;
        }

        angle += rotationSpeed * FPStage.deltaTime;
        // Wrapping keeps the angle within 0 to 360, so the limit checks below can tell the two
        // sides apart by comparing against 180.
        if(angle > 360)
        {
            angle -= 360;
        }
        if(angle < 0)
        {
            angle += 360;
        }
        if(maxAngle >= 0)
        {
            // With maxAngle 20, an angle of 35 snaps to 20 and 330 snaps to 340, and the speed is
            // zeroed so the tilt holds at the limit.
            if(angle < 180 && angle > maxAngle)
            {
                angle = maxAngle;
                rotationSpeed = 0;
                if(!sound)
                {
                    sound = true;
                    FPAudio.PlaySfx(sfxStop);
                }
            }
            if (angle > 180 && angle < 360 - maxAngle)
            {
                angle = 360 - maxAngle;
                rotationSpeed = 0;
                if (!sound)
                {
                    sound = true;
                    FPAudio.PlaySfx(sfxStop);
                }
            }

            // The stop sound re-arms only after the speed magnitude has exceeded 0.2 again.
            if(sound && Mathf.Abs(rotationSpeed) > 0.2f)
            {
                sound = false;
            }
        }
    }
}
