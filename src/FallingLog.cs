/*
 * Log that tips over through a chain of state methods. State_Default waits for a trigger: a
 * grounded player on its touch box, a ProtoPincerBall touching it in scripted mode, or, in tree
 * mode, a missing or broken parent breakable. State_Fall speeds up the rotation toward endAngle,
 * then slams and hands over to the idle State_Ground. Tree mode first drops the log straight down
 * in State_TreeHit before it rotates. Apart from the state machine, Update marks players standing
 * on the log's collider so that they rotate with it.
 */
using UnityEngine;

public class FallingLog : FPBaseObject {

    public static int classID = -1;
    public FPObjectState state;

    [Header("Log Settings")]
    public bool scriptedFallOnly;
    public WireTree parentTree;
    public FPHitBox hbTouch;
    public float fallSpeed = 0.0375f;
    public float endAngle;
    private float rotationSpeed = 0;
    public AudioClip sfxFall;
    public AudioClip sfxSlam;

    [Header("Tree Mode")]
    public bool treeMode;
    public FPBreakable parentBreakable;
    public float fallDistance;
    private Collider2D logCollider;
    private float startY;

    private void OnDrawGizmosSelected() {
        Vector3 p1 = new Vector3();
        Vector3 p2 = new Vector3();
        p1.z = 0;
        p2.z = 0;

        // Draws the touch hitbox as four rectangle edges, offset from the object's position, in
        // the scene view.
        if (hbTouch.visible) {
            Gizmos.color = new Color(0, 1, 0, 1);
            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.bottom;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.left;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbTouch.right;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    // Use this for initialization
    void Start () {
        // Rest height that State_TreeHit measures fallDistance from.
        startY = transform.position.y;
        logCollider = GetComponent<Collider2D>();
        state = new FPObjectState(State_Default);
        base.Start();
        classID = FPStage.RegisterObjectType(this, this.GetType(), 0);
        objectID = classID;
        // Left inactive right after registration, so neither Update nor any state runs until the
        // object is enabled again.
        gameObject.SetActive(false);
    }

    public override void ResetStaticVars() {
        base.ResetStaticVars();
        classID = -1;
    }

    // Update is called once per frame
    void Update () {
        if (FPStage.objectsRegistered && state != null) state();

        // Skips the player scan when the player class isn't a registered pool type.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID)) {
            FPBaseObject obj = null;
            while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
                FPPlayer player = (FPPlayer)obj;

                if (player.colliderGround == logCollider) {
                    player.mustRotate = true;
                }

            }
        }
    }

    void State_Default() {
        FPBaseObject obj = null;
        if (!scriptedFallOnly) {
            while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
                FPPlayer player = (FPPlayer)obj;

                // On trigger, the collider shrinks to a 16-tall platform strip at offset 40 and
                // the log stays ALWAYS_ACTIVE so its fall finishes off-screen. ForEachBreak is
                // called before break to end the stage iteration cleanly.
                if (player.onGround && FPCollision.CheckOOBB(this, hbTouch, obj, player.hbTouch)) {
                    tag = "Terrain Platform";
                    BoxCollider2D col = GetComponent<BoxCollider2D>();
                    col.offset = new Vector2(col.offset.x, 40f);
                    col.size = new Vector2(col.size.x, 16f);
                    state = new FPObjectState(State_Fall);
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    FPAudio.PlaySfx(sfxFall);
                    FPStage.ForEachBreak();
                    break;
                }

            }
        }

        // Reset so the second ForEach starts from the first ball rather than the last player.
        obj = null;
        if (scriptedFallOnly) {
            while (FPStage.ForEach(ProtoPincerBall.classID, ref obj)) {
                ProtoPincerBall ball = (ProtoPincerBall)obj;

                if (FPCollision.CheckOOBB(this, hbTouch, obj, ball.hbTouch)) {
                    ball.hitStun = 5f;
                    tag = "Terrain Platform";
                    BoxCollider2D col = GetComponent<BoxCollider2D>();
                    if (col != null) {
                        col.offset = new Vector2(col.offset.x, 40f);
                        col.size = new Vector2(col.size.x, 16f);
                    }
                    state = new FPObjectState(State_Fall);
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;

                    // Decides if the fall sound should play, using margins that are wide (1080 +
                    // 840) on one side and 160 on the other, swapped by facing. When a parent tree
                    // exists, its hitbox plus detach offsets replace the log's own bounds.
                    bool onScreen = false;
                    if (parentTree != null) {
                        onScreen = parentTree.OnScreen(parentTree.hbTouch.bottom + parentTree.detachPointOffsetBottom + 320, -(parentTree.hbTouch.top + parentTree.detachPointOffsetTop) - 320, -parentTree.hbTouch.left + (direction == FPDirection.FACING_RIGHT ? 160 : 1080 + 840), -parentTree.hbTouch.right - (direction == FPDirection.FACING_RIGHT ? 1080 + 840 : 160));
                    }
                    else {
                        onScreen = OnScreen(320, -320, direction == FPDirection.FACING_RIGHT ? 160 : (1080 + 840), direction == FPDirection.FACING_RIGHT ? -160 : -(1080 + 840));
                    }

                    if (onScreen) {
                        FPAudio.PlaySfx(sfxFall);
                    }
                    
                    // Detaching from the tree happens whether or not the sound played.
                    if (parentTree != null) parentTree.Action_KnockOff();
                    FPStage.ForEachBreak();
                    break;
                }

            }
        }

        // Checked after both scans, so in tree mode a broken or missing breakable replaces any
        // State_Fall set earlier in this frame with State_TreeHit.
        if (treeMode) {
            if (parentBreakable == null || parentBreakable.broken) {
                state = new FPObjectState(State_TreeHit);
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
            }
        }
    }

    public void State_TreeHit() {
        // rotationSpeed doubles as vertical velocity here, gaining 0.3 downward per frame unit.
        // The drop ends once y reaches startY + fallDistance, so a downward drop needs a negative
        // fallDistance.
        rotationSpeed -= 0.3f * FPStage.deltaTime;
        position.y += (rotationSpeed) * FPStage.deltaTime;
        if (position.y <= startY + fallDistance) {
            // Zeroed so the rotation in State_Fall starts from rest instead of inheriting the drop
            // speed.
            rotationSpeed = 0f;
            position.y = startY + fallDistance;
            state = new FPObjectState(State_Fall);
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
            FPAudio.PlaySfx(sfxSlam);
            FPAudio.PlaySfx(sfxFall);
            for (int i = 0; i < 3; i++) {
                // Three smoke puffs spaced 48 apart, extending left from the landing point.
                FPStage.CreateStageObject(SmokeBlast.classID, position.x - (i * 48), position.y);
            }
            FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 7f);
        }
    }

    void State_Fall() {
        // Facing right rotates clockwise (negative) and facing left counter-clockwise, with speed
        // capped at magnitude 3. At the default 0.0375 it takes 80 frame units to reach the cap.
        if (direction == FPDirection.FACING_RIGHT) {
            rotationSpeed -= fallSpeed * FPStage.deltaTime;

            if (rotationSpeed < -3f) {
                rotationSpeed = -3f;
            }
        }
        else {
            rotationSpeed += fallSpeed * FPStage.deltaTime;

            if (rotationSpeed > 3f) {
                rotationSpeed = 3f;
            }
        }

        // Passing endAngle in the rotation direction snaps the log to it and returns to
        // range-based activation.
        if ((direction == FPDirection.FACING_RIGHT && angle <= endAngle) || (direction != FPDirection.FACING_RIGHT && angle >= endAngle)) {
            angle = endAngle;
            state = new FPObjectState(State_Ground);
            activationMode = FPActivationMode.XY_RANGE;
            FPAudio.PlaySfx(sfxSlam);
            FPCamera.stageCamera.screenShake = Mathf.Max(FPCamera.stageCamera.screenShake, 7f);

            // A tree log that doesn't end upright becomes a platform, with its collider strip at
            // offset 88.
            if (treeMode && endAngle != 90) {
                tag = "Terrain Platform";
                BoxCollider2D col = GetComponent<BoxCollider2D>();
                col.offset = new Vector2(col.offset.x, 88f);
                col.size = new Vector2(col.size.x, 16f);
            }
        }

        angle += rotationSpeed * FPStage.deltaTime;
    }

    /// <summary>
    /// Final resting state; the log does nothing more on its own.
    /// </summary>
    void State_Ground() {
    }
}
