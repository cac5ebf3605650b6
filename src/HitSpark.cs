/*
 * Shows a short hit-spark effect held at a fixed offset from where it spawned, then removes it
 * once animationFinished is set. The spawn position and, when a player parent is assigned in time,
 * that player's angle are captured in ObjectCreated. Each Update with a parent recomputes the
 * position from them, so the spark does not track the parent's later motion.
 */
using UnityEngine;

public class HitSpark : FPBaseObject {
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

        animator.Play("HitSpark", -1, 0f);

        // Rounding a 0 to 40 random value and multiplying by 90 lands on a quarter turn; 3 gives
        // 270°.
        transform.rotation = Quaternion.Euler(0f, 0f, (Mathf.RoundToInt(Random.Range(0f, 40f)) * 90f));

        origin = position;
        if (parentObject != null) {
            originAngle = parentObject.angle;
        }
    }



    void setPos() {
        Vector3 newPos;
        // A rotated offset is used only if the parent uses rotation and is tilted now, yet it
        // turns by the angle stored at creation; origin.y 20.9 with yOffset -4 floors to 16.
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
        // setPos reads the parent's fields, so it only runs when a parent is assigned.
        if (parentObject != null) {
            setPos();
        }

        if (animationFinished == true) {
            FPStage.DestroyStageObject(this);
        }
    }
}
