/*
 * Spawns a temporary ice patch whose width follows parentSpeed, which overlapping conveyors carry
 * along, and which flattens and removes itself after 30 time units. genericTimer drives both the
 * shrink and the lifetime and restarts at zero in ObjectCreated.
 */
using UnityEngine;

public class IceFloor : FPBaseObject {
    public static int classID = -1;

    [HideInInspector] public float genericTimer;

    [HideInInspector] public float parentSpeed;

    void Start() {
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
        activationMode = FPActivationMode.ALWAYS_ACTIVE;

        genericTimer = 0f;

        scale = new Vector3(parentSpeed * 0.07f, 1f, 1f);
        transform.localScale = new Vector3(0f, 0f, 1f);
    }

    void Update() {
        genericTimer += FPStage.deltaTime;

        // Width is parentSpeed * 0.07, so speed 10 gives 0.7; height stays 1 until genericTimer
        // reaches 20, then falls linearly, 0.5 at 25 and 0 at 30.
        scale = new Vector3(parentSpeed * 0.07f, 1f - Mathf.Max(0, Mathf.Min((-2 + genericTimer * 0.1f), 1f)), 1f);

        // Push nearby items along the conveyor
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPConveyor), FPConveyor.classID) == true) {
            FPBaseObject colGeneric = null;
            FPConveyor colConveyor;

            // The hitbox spans the object's own half extents around its position.
            FPHitBox hitbox = new FPHitBox();
            hitbox.top = halfHeight;
            hitbox.bottom = -halfHeight;
            hitbox.right = halfWidth;
            hitbox.left = -halfWidth;
            hitbox.enabled = true;

            // Each overlapping conveyor adds its own push along its angle, so a patch touching two
            // conveyors moves by both.
            while (FPStage.ForEach(FPConveyor.classID, ref colGeneric) == true) {
                colConveyor = (FPConveyor)colGeneric;
                if (FPCollision.CheckOOBB(this, hitbox, colGeneric, colConveyor.hbTouch, false, false, false) == true) {
                    position.x += Mathf.Cos(Mathf.Deg2Rad * colConveyor.angle) * colConveyor.pushSpeed * FPStage.deltaTime;
                    position.y += Mathf.Sin(Mathf.Deg2Rad * colConveyor.angle) * colConveyor.pushSpeed * FPStage.deltaTime;
                }
            }
        }

        if (genericTimer > 30f) {
            // Angle, rotation and scale are zeroed before the destroy call.
            angle = 0f;
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);

            scale = new Vector3(0f, 0f, 0f);

            FPStage.DestroyStageObject(this);
        }
    }
}
