/*
 * Swings a platform like a pendulum around its starting position. Each frame the shared
 * FPStage.platformTimer sets a phase, and the sine of that phase gives a swing angle. The floored
 * point at distance amplitude below the pivot, rotated by that angle, becomes the platform's
 * position. Players standing on it are carried by the frame's displacement, the chain sprites are
 * spread between platform and pivot, and a tick sound plays once each time the swing enters its
 * short half.
 */
using UnityEngine;

public class MetronomePlatform : FPBaseObject
{
    [Header("Platform Movement Settings")]
    public MetronomeTypes type;
    public float amplitude;
    public float angleOffset;
    public AudioClip sfxMetronome;

    [Header("Metronome Settings")]
    public FPChildSprite[] chainSprites;
    public float swingAngle = 45;
    public float platformSpeed = 1;

    private bool pivotReceived;
    private Vector2 pivotPos;
    private float platformAngle;
    private Collider2D colliderPlatform;
    private bool playSound;
    private bool hasSoundPlayed;
    public static int classID = -1;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 0.75f);

        Vector3 pointA;
        Vector3 pointB;
        float angle;
        Sprite sprite = GetComponent<SpriteRenderer>().sprite;
        Vector3 pivot;

        if (pivotReceived == true)
        {
            pivot = pivotPos;   
        }
        else
        {
            pivot = this.transform.position;
        }
        // 270 degrees points straight down, so the drawn path runs from 270 - swingAngle to 270 +
        // swingAngle in eight steps of a quarter swingAngle. Sprite-sized boxes are drawn at both
        // ends and at the bottom.
        angle = 270 - swingAngle;

        pointA.z = 0;
        pointB.x = 0;
        pointB.y = 0;
        pointB.z = 0;

        pointA.x = Mathf.Cos(angle * Mathf.Deg2Rad) * amplitude + pivot.x;
        pointA.y = Mathf.Sin(angle * Mathf.Deg2Rad) * amplitude + pivot.y;

        if (sprite != null)
        {
            Gizmos.DrawWireCube(pointA, new Vector3(sprite.rect.width, sprite.rect.height, 0));
        }

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                pointA.x = Mathf.Cos(angle * Mathf.Deg2Rad) * amplitude + pivot.x;
                pointA.y = Mathf.Sin(angle * Mathf.Deg2Rad) * amplitude + pivot.y;
                angle += (swingAngle * 0.25f);
                pointB.x = Mathf.Cos(angle * Mathf.Deg2Rad) * amplitude + pivot.x;
                pointB.y = Mathf.Sin(angle * Mathf.Deg2Rad) * amplitude + pivot.y;
                Gizmos.DrawLine(pointA, pointB);
            }
            if (sprite != null)
            {
                Gizmos.DrawWireCube(pointB, new Vector3(sprite.rect.width, sprite.rect.height, 0));
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < chainSprites.Length; i++)
        {
            // Each entry is replaced by its own copy parented to this platform, so a prefab
            // reference becomes a sprite owned by this platform.
            chainSprites[i] = Instantiate(chainSprites[i]);
            chainSprites[i].parentObject = this;
        }
        // The pivot is captured before the first Update moves the platform; pivotReceived then
        // makes the gizmo draw around it instead of around the moving transform.
        pivotPos.x = transform.position.x;
        pivotPos.y = transform.position.y;
        pivotReceived = true;
        colliderPlatform = GetComponent<Collider2D>();
        base.Start();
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
        Vector2 prevPos = base.position;
        platformAngle = FPStage.platformTimer * platformSpeed + angleOffset;
        float relAngle = 0;
        // During one half of each 360-degree cycle the swing is cut to a quarter. For LEFT that is
        // the half where platformAngle % 360 is below 180, and for RIGHT the half above it. As a
        // result the platform swings fully to one side and only slightly to the other.
        if ((type == MetronomeTypes.LEFT && platformAngle % 360 < 180) || (type == MetronomeTypes.RIGHT && platformAngle % 360 > 180))
        {
            relAngle = Mathf.Sin(platformAngle * Mathf.Deg2Rad) * swingAngle * 0.25f;
            playSound = true;
        }
        else
        {
            relAngle = Mathf.Sin(platformAngle * Mathf.Deg2Rad) * swingAngle;
            playSound = false;
            hasSoundPlayed = false;
        }

        float left = FPCamera.stageCamera.left;
        float right = FPCamera.stageCamera.right;
        float top = FPCamera.stageCamera.top;
        float bottom = FPCamera.stageCamera.bottom;

        if(playSound && !hasSoundPlayed)
        {
            // hasSoundPlayed is set even when the platform is more than 100 units outside the
            // camera, so the tick is skipped for that half rather than played late.
            if (position.x > left - 100 && position.x < right + 100 &&
                position.y < top + 100 && position.y > bottom - 100)
            {
                FPAudio.PlaySfx(sfxMetronome);
            }
            hasSoundPlayed = true;
        }

        position.x = Mathf.Floor(Mathf.Sin(relAngle * Mathf.Deg2Rad) * amplitude);
        position.x += pivotPos.x;

        // With amplitude 100 and relAngle 30, x = floor(50) = 50 and y = floor(-86.6) = -87, so
        // the platform hangs below the pivot and 50 units to the right.
        position.y = Mathf.Floor(Mathf.Cos(relAngle * Mathf.Deg2Rad) * -amplitude);
        position.y += pivotPos.y;
        
        // prevPos now holds the old position minus the new one. The subtraction below moves riders
        // by the same step, and platformVelocity gets half of it.
        prevPos.x -= position.x;
        prevPos.y -= position.y;

        FPBaseObject scan = null;
        while (FPStage.ForEach(FPPlayer.classID, ref scan))
        {
            FPPlayer play = (FPPlayer)scan;
            if (play.colliderGround == colliderPlatform)
            {
                play.position.x -= prevPos.x;
                play.position.y -= prevPos.y;
                play.platformVelocity = prevPos * -0.5f;
            }
        }

        for(int i = 0; i < chainSprites.Length; i++)
        {
            // Entry i gets the fraction i / (n - 1) of the platform-to-pivot vector. With 5
            // sprites that is 0, 0.25, 0.5, 0.75 and 1, placing the first on the platform and the
            // last at the pivot.
            chainSprites[i].xOffset = (pivotPos.x - position.x) * ((float)i / (float)(chainSprites.Length - 1));
            chainSprites[i].yOffset = (pivotPos.y - position.y) * ((float)i / (float)(chainSprites.Length - 1));
        }
    }
}
