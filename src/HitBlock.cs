/*
 * Shows a short hit-block effect pinned at a fixed offset from the point where it was created, and
 * removes it once animationFinished is set. ObjectCreated stores the creation position and, if a
 * player parent is already assigned, that player's angle. While a parent is set, Update rebuilds
 * the position from those stored values each frame, so later parent movement does not carry the
 * effect along.
 */
using UnityEngine;

public class HitBlock : FPBaseObject {
    public static int classID = -1;

    public float xOffset;
    public float yOffset;
    public float zOffset;
    [HideInInspector] public float relativeX;
    [HideInInspector] public bool animationFinished;
    [HideInInspector] public FPPlayer parentObject;
    [HideInInspector] private Vector3 origin;
    [HideInInspector] private float originAngle;

    private Animator animator;

    void Start() {
        animator = GetComponent<Animator>();

        animationFinished = false;

        base.Start();

        classID = FPStage.RegisterObjectType(this, this.GetType(), 64);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();

        classID = -1;
    }



    // Called when object is created
    public override void ObjectCreated() {
        animationFinished = false;

        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        animator.Play("HitBlock", -1, 0f);

        // A random value from 0 to 40, rounded and times 90, always gives a quarter turn; 7 gives
        // 630°, the same as 270°.
        transform.rotation = Quaternion.Euler(0f, 0f, (Mathf.RoundToInt(Random.Range(0f, 40f)) * 90f));

        origin = position;
        if (parentObject != null) {
            // Without a parent at this point, originAngle keeps whatever value it held before.
            originAngle = parentObject.angle;
        }
    }



    void setPos() {
        Vector3 newPos;
        // The offset is turned by the creation angle only when the parent uses rotation and its
        // current angle is not zero. Results are floored, so origin.x 100.6 with xOffset 3 gives
        // 103.
        if (parentObject.useRotation == true && parentObject.angle != 0) {
            Quaternion qAngle = Quaternion.Euler(0f, 0f, originAngle);
            Vector2 newOffset;
            newOffset.x = xOffset;
            newOffset.y = yOffset;
            newOffset = qAngle * newOffset;
            newPos.x = Mathf.Floor(origin.x + newOffset.x);
            newPos.y = Mathf.Floor(origin.y + newOffset.y);
        }
        else {
            newPos.x = Mathf.Floor(origin.x + xOffset);
            newPos.y = Mathf.Floor(origin.y + yOffset);
        }

        newPos.z = origin.z + zOffset;

        position = newPos;
    }

    void Update() {
        if (parentObject != null) {
            setPos();
        }

        if (animationFinished == true) {
            FPStage.DestroyStageObject(this);
        }
    }
}
