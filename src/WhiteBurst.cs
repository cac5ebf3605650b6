/*
 * Each instance plays a burst animation from its creation point and is removed once
 * animationFinished is true. ObjectCreated records the spawn position as origin and clears the
 * parent. After SetParentObject, Update repositions the effect every frame at origin plus the x/y
 * offsets, floored, with the offset rotated by the angle the parent had when attached. SetType
 * chooses one of six element animations.
 */
using UnityEngine;

/*
 * The white burst effect that appears when an enemy is defeated.
 */

public class WhiteBurst : FPBaseObject {

    public static int classID = -1;

    public float yOffset;
    public float zOffset;
    [HideInInspector]
    public float relativeX;
    [HideInInspector]
    public bool animationFinished;

    public float xOffset;
    Animator animator;

    [HideInInspector]
    FPBaseObject parentObject;
    /// <summary>
    /// Spawn position captured in ObjectCreated; the effect stays anchored here and does not follow
    /// the parent's movement.
    /// </summary>
    Vector3 origin;
    /// <summary>
    /// Parent angle captured at attach time; later angle changes are not picked up.
    /// </summary>
    float originAngle = 0;

    // Use this for initialization
    void Start() {
        animator = GetComponent<Animator>();
        animationFinished = false;
        base.Start();
        classID = FPStage.RegisterObjectType(this, GetType(), 32 * 2);
        objectID = classID;
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    public override void ObjectCreated() {
        animationFinished = false;
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        animator.Play("WhiteBurst", -1, 0);
        GetComponent<SpriteRenderer>().color = Color.white;
        origin = position;
        scale = new Vector3(1, 1, 1);
        parentObject = null;
    }

    //
    // Returns the entity the effect is attached to.
    //
    public FPBaseObject GetParentObject() {
        return parentObject;
    }

    //
    // Attaches to an entity the effect goes with as a child. 
    //
    public void SetParentObject(FPBaseObject parent) {
        // Passing null detaches the effect, and originAngle keeps its last value.
        parentObject = parent;
        if (parentObject != null) {
            originAngle = parentObject.angle;
        }
    }

    //
    // Places the effect at its origin plus the offset, rotated when the parent uses rotation.
    //
    void setPos() {
        // Rotation applies only while the parent uses rotation and its current angle is nonzero,
        // but the stored originAngle is what gets used. An offset of (10, 0) with originAngle 90
        // becomes about (0, 10) before flooring.
        if (parentObject.useRotation && parentObject.angle != 0) {
            Quaternion rotation = Quaternion.Euler(0, 0, originAngle);
            Vector2 pos = new Vector2();
            pos.x = xOffset;
            pos.y = yOffset;
            pos = (Vector2)(rotation * pos);
            Vector3 p;
            // Flooring snaps x and y to whole units; z just adds zOffset.
            p.x = Mathf.Floor(origin.x + pos.x);
            p.y = Mathf.Floor(origin.y + pos.y);
            p.z = origin.z + zOffset;
            position = p;
        } else {
            Vector3 p;
            p.x = Mathf.Floor(origin.x + xOffset);
            p.y = Mathf.Floor(origin.y + yOffset);
            p.z = origin.z + zOffset;
            position = p;
        }
    }

    // Update is called once per frame
    void Update() {
        // Without a parent, the position set at creation is left as it is.
        if (parentObject != null) {
            setPos();
        }

        if (animationFinished) {
            FPStage.DestroyStageObject(this);
        }
    }

    /// <summary>
    /// Resets scale to 1. A type outside the six cases leaves the current animation playing.
    /// </summary>
    public void SetType(FPExplodeType type) {
        scale.x = 1;
        scale.y = 1;
        switch (type) {
            case FPExplodeType.WHITEBURST:
                animator.Play("WhiteBurst", -1, 0);
                break;
            case FPExplodeType.WOODBURST:
                animator.Play("Wood", -1, 0);
                break;
            case FPExplodeType.EARTHBURST:
                animator.Play("Earth", -1, 0);
                break;
            case FPExplodeType.WATERBURST:
                animator.Play("Water", -1, 0);
                break;
            case FPExplodeType.FIREBURST:
                animator.Play("Fire", -1, 0);
                break;
            case FPExplodeType.METALBURST:
                animator.Play("Metal", -1, 0);
                break;
        }
    }
}
