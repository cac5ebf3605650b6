/*
 * Runs a fireball that rides along with a parent object and bobs in a sine wave. It drifts on its
 * own once the parent is gone or is a player that has left State_Lilac_DragonBoostPt2. In Update
 * it advances the wave, decides whether it still has a parent, and moves and expires the detached
 * fireball. LateUpdate places it each frame relative to the parent, or, once detached, relative to
 * orphanedPosition. While attached, LateUpdate also keeps orphanedPosition on the wave's centre
 * line and copies the parent's velocity. That way a detached fireball carries on from where it
 * was, at the parent's last nonzero speed.
 */
using UnityEngine;

public class BoostFireball : FPBaseObject
{
    public static int classID = -1;
    [Header("Child Sprite Settings")]
    public FPBaseObject parentObject;
    public string faction;
    public float xOffset = 0;
    public float yOffset = 0;
    public float zOffset = 0;
    [Header("Projectile Settings")]
    public FPHitBox hbTouch;
    public float attackPower;
    public float waveHeight = 50;
    [HideInInspector] public float waveOffset;
    [HideInInspector] public bool collision;
    [HideInInspector] public float attackEnemyInvTime = 1;
    [HideInInspector] public bool enemyCollision;
    [HideInInspector] public bool animationFinished;

    private float decay;
    [Header("Sfx Settings")]
    public AudioClip sfxExplode;
    [HideInInspector] public Vector2 attackKnockback;
    [HideInInspector] public Vector2 orphanedPosition;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 64);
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
        enemyCollision = false;
        decay = 0;
        parentObject = null;
    }

    // Update is called once per frame
    void Update()
    {
        // The phase drops 10 degrees per unit of time and is wrapped back into 0 to 360. yOffset
        // therefore swings between +waveHeight and -waveHeight, which is ±50 by default.
        waveOffset -= FPStage.deltaTime * 10;
        if (waveOffset < 0)
        {
            waveOffset += 360;
        }
        yOffset = Mathf.Sin(Mathf.Deg2Rad * waveOffset) * waveHeight;

        bool hasParent = false;
        if (parentObject != null)
        {
            FPPlayer player = parentObject as FPPlayer;
            // A parent that is not a player is always kept. A player parent is dropped as soon as
            // it leaves the boost state.
            if (player != null && player.state != player.State_Lilac_DragonBoostPt2)
            {
                parentObject = null;
            }
            else
            {
                hasParent = true;
            }
        }

        if (!hasParent)
        {
            orphanedPosition.x += velocity.x * FPStage.deltaTime;
            orphanedPosition.y += velocity.y * FPStage.deltaTime;
            decay += FPStage.deltaTime;
            // A detached fireball that never picked up any velocity is removed immediately.
            if (velocity.x == 0 && velocity.y == 0)
            {
                FPStage.DestroyStageObject(this);
            }
            // A detached fireball bursts when a 12-unit circle touches terrain, counting
            // platforms, or when more than 60 units of time have passed since it detached.
            if (FPCollision.CheckTerrainCircleThroughPlatforms(this, 12) || decay > 60)
            {
                FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                FPStage.DestroyStageObject(this);
            }
        }
        // enemyCollision is not set in this class. When it becomes true, the fireball bursts even
        // while it is still attached.
        if (enemyCollision)
        {
            FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
        }
    }
    void LateUpdate()
    {

        if (direction == FPDirection.FACING_LEFT)
        {
            transform.localScale = new Vector3(-1, scale.y, scale.z);
        }
        else
        {
            transform.localScale = new Vector3(1, scale.y, scale.z);
        }

        Vector3 newPosition;
        if (parentObject != null)
        {
            if (parentObject.useRotation && parentObject.angle != 0)
            {
                Quaternion q = Quaternion.Euler(0, 0, parentObject.angle);
                Vector2 rotatedOffset = new Vector2(0, 0);
                rotatedOffset.x = xOffset;
                rotatedOffset.y = yOffset;
                // The offset is turned by the parent's angle. orphanedPosition uses only xOffset,
                // so it follows the wave's centre line. Example with no rotation: a parent at
                // (100,50) with xOffset 20 and yOffset 30 gives position (120,80) and
                // orphanedPosition (120,50).
                rotatedOffset = q * rotatedOffset;
                newPosition.x = Mathf.Floor(parentObject.position.x + rotatedOffset.x);
                newPosition.y = Mathf.Floor(parentObject.position.y + rotatedOffset.y);
                rotatedOffset.x = xOffset;
                rotatedOffset.y = 0;
                rotatedOffset = q * rotatedOffset;
                orphanedPosition.x = Mathf.Floor(parentObject.position.x + rotatedOffset.x);
                orphanedPosition.y = Mathf.Floor(parentObject.position.y + rotatedOffset.y);
            }
            else
            {
                newPosition.x = Mathf.Floor(parentObject.position.x + xOffset);
                newPosition.y = Mathf.Floor(parentObject.position.y + yOffset);
                orphanedPosition.x = Mathf.Floor(parentObject.position.x + xOffset);
                orphanedPosition.y = Mathf.Floor(parentObject.position.y);
            }
            newPosition.z = parentObject.transform.position.z + zOffset;
            transform.position = newPosition;
            position.x = newPosition.x;
            position.y = newPosition.y;
            gameObject.layer = parentObject.gameObject.layer;


            angle = parentObject.angle;

            transform.rotation = Quaternion.Euler(0, 0, angle);

            // Velocity is copied only while the parent is moving. A stopped parent leaves the last
            // moving velocity in place for the drift after detaching.
            if (parentObject.velocity.x != 0 || parentObject.velocity.y != 0)
            {
                velocity.x = parentObject.velocity.x;
                velocity.y = parentObject.velocity.y;
            }
            attackKnockback = new Vector2(
                parentObject.velocity.x * 0.5f,
                parentObject.velocity.y * 0.5f
            );
            // When the parent turns, xOffset is mirrored so the fireball stays on the same side
            // relative to the parent's facing.
            if (parentObject.direction != direction)
            {
                direction = parentObject.direction;
                xOffset = -xOffset;
            }
        }
        else
        {
            if (angle != 0)
            {
                // After detaching, the wave offset is turned by the fireball's own angle, so it
                // bobs across its direction of travel.
                Quaternion q = Quaternion.Euler(0, 0, angle);
                Vector2 rotatedOffset = new Vector2(0, 0);
                rotatedOffset.x = 0;
                rotatedOffset.y = yOffset;
                rotatedOffset = q * rotatedOffset;
                newPosition.x = Mathf.Floor(orphanedPosition.x + rotatedOffset.x);
                newPosition.y = Mathf.Floor(orphanedPosition.y + rotatedOffset.y);
            }
            else
            {
                newPosition.x = Mathf.Floor(orphanedPosition.x);
                newPosition.y = Mathf.Floor(orphanedPosition.y + yOffset);
            }
            newPosition.z = transform.position.z;
            transform.position = newPosition;
            position.x = newPosition.x;
            position.y = newPosition.y;
        }
    }
}
