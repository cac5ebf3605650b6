/*
 * Releases objects from a list one at a time. Each time an accumulating timer passes spawnDelay,
 * the first entry in objectList still set to NEVER_ACTIVE is switched to ALWAYS_ACTIVE and its
 * GameObject is enabled. Start deactivates the spawner's own GameObject, so Update runs only after
 * it is enabled again.
 */
using UnityEngine;

public class ObjectSpawner : FPBaseObject
{
    [Header("Spawner Settings")]
    public float startOffset;
    public float spawnDelay;
    public FPBaseObject[] objectList;

    public FPObjectState state;

    private float spawnTimer;

    public static int classID = -1;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 0, 0);
        // The black square marks the spawner, and the four lines outline the inherited
        // activationRange, treated as half-widths around its position.
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

        Vector3 pointA;
        Vector3 pointB;

        pointA.z = 0;
        pointB.z = 0;

        Gizmos.color = new Color(0.5f, 0.5f, 1f, 1.0f);
        pointA.x = transform.position.x - activationRange.x;
        pointB.x = transform.position.x + activationRange.x;
        pointA.y = transform.position.y + activationRange.y;
        pointB.y = transform.position.y + activationRange.y;

        Gizmos.DrawLine(pointA, pointB);

        pointA.x = transform.position.x - activationRange.x;
        pointB.x = transform.position.x + activationRange.x;
        pointA.y = transform.position.y - activationRange.y;
        pointB.y = transform.position.y - activationRange.y;

        Gizmos.DrawLine(pointA, pointB);

        pointA.x = transform.position.x - activationRange.x;
        pointB.x = transform.position.x - activationRange.x;
        pointA.y = transform.position.y + activationRange.y;
        pointB.y = transform.position.y - activationRange.y;

        Gizmos.DrawLine(pointA, pointB);

        pointA.x = transform.position.x + activationRange.x;
        pointB.x = transform.position.x + activationRange.x;
        pointA.y = transform.position.y + activationRange.y;
        pointB.y = transform.position.y - activationRange.y;

        Gizmos.DrawLine(pointA, pointB);
    }

    // Use this for initialization
    void Start()
    {
        // startOffset is the timer's starting value. With spawnDelay 3 and startOffset 2, the
        // first release comes after 1 more unit of accumulated deltaTime.
        spawnTimer = startOffset;
        base.Start();
        classID = FPStage.RegisterObjectType(this, this.GetType());
        base.objectID = classID;

        this.gameObject.SetActive(false);
    }

    public override void ResetStaticVars()
    {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            spawnTimer += FPStage.deltaTime;
            if (spawnTimer >= spawnDelay)
            {
                for (int i = 0; i < objectList.Length; i++)
                {
                    if (objectList[i].activationMode == FPActivationMode.NEVER_ACTIVE)
                    {
                        objectList[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
                        objectList[i].gameObject.SetActive(true);
                        // Only one object is released per tick. Entries already switched are
                        // skipped, and once none remain the timer keeps cycling without effect.
                        break;
                    }
                }
                // Subtracting spawnDelay keeps any overshoot, so the releases don't drift later
                // over time.
                spawnTimer -= spawnDelay;
            }
        }
    }
}
